/*
 * Each frame, places this object at the main camera's world point under the mouse, with z forced
 * to 0 so it stays on the 2D plane.
 */
using UnityEngine;

public class MoveTheMouse : MonoBehaviour
{
	private Transform transform;
	/// <summary>
	/// Cached once in Start, so a later change of main camera is not followed.
	/// </summary>
	private Camera camera;
	
	private Vector3 worldPosition;
	
	private void Start()
	{
		transform = GetComponent<Transform>();
		camera = Camera.main;
	}
	
	private void Update()
	{
		worldPosition = camera.ScreenToWorldPoint(Input.mousePosition);
		worldPosition.z = 0;
		transform.localPosition = worldPosition;
	}
}
