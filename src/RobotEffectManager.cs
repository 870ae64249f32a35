/*
 * Holds the robot effect assets assigned in the inspector and returns that array.
 */
using UnityEngine;

public class RobotEffectManager : MonoBehaviour
{
	[SerializeField]
	private RobotEffect[] robotEffects;

	public RobotEffect[] RobotEffects
	{
		get
		{
			return this.robotEffects;
		}
	}


	public void Init()
	{

	}
}
