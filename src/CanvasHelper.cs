/*
 * Points this canvas at the main camera once the scene starts.
 */
using UnityEngine;

public class CanvasHelper : MonoBehaviour
{
	private void Start()
	{
		Canvas canvas = GetComponent<Canvas>();
		canvas.worldCamera = Camera.main;
	}
}
