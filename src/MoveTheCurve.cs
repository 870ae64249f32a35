/*
 * Moves an object around its starting local position using three per-axis curves, evaluated at a
 * running time on each frame. Start replaces the curves with a preset shape unless Custom is
 * chosen; in that case the inspector curves are used as set. Update adds each curve's value,
 * scaled by distanceMultiplier, to the start position.
 */
using UnityEngine;

public class MoveTheCurve : MonoBehaviour
{
	private enum AnimationType
	{
		Circle, Square, Horizontal, Vertical, Diagonal, Custom
	}
	
	[SerializeField]
	private AnimationType animationType;
	
	[SerializeField]
	private float timeMultiplier = 1.0f;
	
	[SerializeField]
	private Vector3 distanceMultiplier = Vector3.one;
	
	[SerializeField]
	private WrapMode wrapMode;
	
	[SerializeField]
	private AnimationCurve curveX;
	
	[SerializeField]
	private AnimationCurve curveY;
	
	[SerializeField]
	private AnimationCurve curveZ;
	
	/// <summary>
	/// Filled in Start; Update relies on Start having run first.
	/// </summary>
	private Transform transform;
	private Vector3 startPosition;
	private Vector3 currPosition;
	
	private float time = 0.0f;
	
	private void Start()
	{
		transform = GetComponent<Transform>();
		
		startPosition = transform.localPosition;
		
		// Preset curves run over one time unit with values in 0..1 (Circle's Y in -0.5..0.5);
		// wrapMode decides what happens after time 1, so Loop repeats the path and Clamp holds the
		// last point.
		switch (animationType)
		{
			case AnimationType.Circle:
				// X goes out and back while Y rises, dips below zero and returns, tracing a closed
				// loop 1 unit wide and 1 tall. The end tangents of 2 keep Y smooth where the loop
				// meets itself.
				curveX = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(0.5f, 1.0f), new Keyframe(1.0f, 0.0f));
				curveX.postWrapMode = wrapMode;
				curveY = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 2.0f), new Keyframe(0.25f, 0.5f), new Keyframe(0.75f, -0.5f), new Keyframe(1.0f, 0.0f, 2.0f, 0.0f));
				curveY.postWrapMode = wrapMode;
				// An empty curve evaluates to 0, so this axis stays at its start value.
				curveZ = new AnimationCurve();
				break;
				
			case AnimationType.Square:
				// X and Y change in different quarters, visiting (0,0), (1,0), (1,1), (0,1) and
				// back, so the object walks the four sides of a unit square.
				curveX = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 0.0f), new Keyframe(0.25f, 1.0f, 0.0f, 0.0f), new Keyframe(0.5f, 1.0f, 0.0f, 0.0f), new Keyframe(0.75f, 0.0f, 0.0f, 0.0f), new Keyframe(1.0f, 0.0f, 0.0f, 0.0f));
				curveX.postWrapMode = wrapMode;
				curveY = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 0.0f), new Keyframe(0.25f, 0.0f, 0.0f, 0.0f), new Keyframe(0.5f, 1.0f, 0.0f, 0.0f), new Keyframe(0.75f, 1.0f, 0.0f, 0.0f), new Keyframe(1.0f, 0.0f, 0.0f, 0.0f));
				curveY.postWrapMode = wrapMode;
				curveZ = new AnimationCurve();
				break;
			
			case AnimationType.Horizontal:
				curveX = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 0.0f), new Keyframe(1.0f, 1.0f, 0.0f, 0.0f));
				curveX.postWrapMode = wrapMode;
				curveY = new AnimationCurve();
				curveZ = new AnimationCurve();
				break;
				
			case AnimationType.Vertical:
				curveX = new AnimationCurve();
				curveY = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 0.0f), new Keyframe(1.0f, 1.0f, 0.0f, 0.0f));
				curveY.postWrapMode = wrapMode;
				curveZ = new AnimationCurve();
				break;
				
			case AnimationType.Diagonal:
				curveX = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 0.0f), new Keyframe(1.0f, 1.0f, 0.0f, 0.0f));
				curveX.postWrapMode = wrapMode;
				curveY = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 0.0f), new Keyframe(1.0f, 1.0f, 0.0f, 0.0f));
				curveY.postWrapMode = wrapMode;
				curveZ = new AnimationCurve();
				break;
				
			case AnimationType.Custom:
				break;
		}
	}
	
	private void Update()
	{
		// timeMultiplier sets the speed: at 2, a preset shape completes in half a second.
		time += Time.deltaTime * timeMultiplier;
		
		currPosition = startPosition;
		// Example: Circle with distanceMultiplier.x of 3 at time 0.5 puts the object 3 units right
		// of its start.
		currPosition.x += curveX.Evaluate(time) * distanceMultiplier.x;
		currPosition.y += curveY.Evaluate(time) * distanceMultiplier.y;
		currPosition.z += curveZ.Evaluate(time) * distanceMultiplier.z;
		
		transform.localPosition = currPosition;
	}
}
