/*
 * Shows a frame rate that is recalculated at most every 0.4 seconds of real time and drawn with
 * OnGUI.
 */
using UnityEngine;

public class FpsCounter : MonoBehaviour
{
	private const float UPDATE_INTERVAL = 0.4f;

	[SerializeField]
	private GUIStyle guiStyle;

	private double lastInterval;
	private int frames;
	private float timeNow;
	private float fps;

	private void Start()
	{
		lastInterval = Time.realtimeSinceStartup;
		frames = 0;
	}

	void Update()
	{
		++frames;
		timeNow = Time.realtimeSinceStartup;

		if(timeNow > lastInterval + UPDATE_INTERVAL)
		{
			// For example, 24 frames over 0.4 seconds gives 60. Real time is used, so time scaling
			// does not affect the result.
			fps = (float)(frames / (timeNow - lastInterval));
			frames = 0;
			lastInterval = timeNow;
		}
	}

	private void OnGUI()
	{
		GUILayout.Label(fps.ToString("f2"), guiStyle);
	}
}
