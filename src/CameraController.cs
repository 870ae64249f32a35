/*
 * Sets up a layout with a fixed width of 1920 pixels and derives the orthographic size from the
 * screen aspect ratio.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	public static CameraController Instance { get; private set; }

	public Camera currCamera;

	[HideInInspector]
	public float screenAspect;
	[HideInInspector]
	public int screenWidth;
	[HideInInspector]
	public int screenHeight;

	private void Awake()
	{
		Instance = this;
		UpdateSize();
	}

	private void UpdateSize()
	{
		screenAspect = (float)Screen.width / Screen.height;
		screenWidth = 1920;
		// On a 16:9 screen the aspect is about 1.778, so the height is 1080 and the orthographic
		// size is 1080/200 = 5.4.
		screenHeight = Mathf.FloorToInt(1920 / screenAspect);
		currCamera.orthographicSize = screenHeight / 200.0f;
	}
}
