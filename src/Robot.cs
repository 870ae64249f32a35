/*
 * Runs the robot's show and hide cycle. Show starts a robotTimeout timer that plays the hide
 * animation. OnEndHideAnimation deactivates the object and starts a RobotFrequency timer that
 * calls Show again. Interactable becomes true only in OnEndShowAnimation.
 */
using UnityEngine;

public class Robot : MonoBehaviour
{
	public const string TAG = "Robot";

	[SerializeField]
	private Animator animator;
	[SerializeField]
	private GameObject bodyGO;

	private Timer timer;
	private int showHash = Animator.StringToHash("ShowAnimation");
	private int hideHash = Animator.StringToHash("HideAnimation");
	private int idleHash = Animator.StringToHash("IdleAnimation");

	public bool Interactable { get; private set; }


	void OnDestroy()
	{
		if (timer != null)
		{
			timer.Stop();
		}
		timer = null;
	}

	void Start()
	{
		// Before the tutorial reaches the robot step, the robot is only deactivated and no timer
		// is started, so it returns only when Show is called.
		if (!TutorialController.IsComplete && TutorialController.Step < TutorialController.ROBOT_SHOW_STEP)
		{
			gameObject.SetActive(false);
			return;
		}

		// Hiding without animation goes straight to OnEndHideAnimation, which starts the first
		// hidden-period timer.
		Hide(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);

		if (timer != null)
		{
			timer.Stop();
		}
		// Any earlier timer is stopped first, so only one callback is pending.
		timer = new Timer(SingletonScriptableObject<GameConfig>.Instance.robotTimeout, OnShowingTimerComplete);

		animator.enabled = true;
		animator.Play(showHash, -1, 0f);
		// Update(0f) applies the start of the state right away instead of on the next frame.
		animator.Update(0f);

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/ShowRobot");
	}

	public void Hide(bool animation = true)
	{
		Interactable = false;
		if (timer != null)
		{
			timer.Stop();
			timer = null;
		}

		if (animation)
		{
			animator.enabled = true;
			animator.Play(hideHash, -1, 0f);
			animator.Update(0f);
		}
		else
		{
			OnEndHideAnimation();
		}
	}

	/// <summary>
	/// Stops the cycle and leaves no timer running, so the robot stays as it is until Show or Hide
	/// is called.
	/// </summary>
	public void Idle()
	{
		Interactable = false;
		if (timer != null)
		{
			timer.Stop();
			timer = null;
		}

		animator.enabled = true;
		animator.Play(idleHash, -1, 0f);
		animator.Update(0f);
	}

	public Vector3 GetPosition()
	{
		return bodyGO.transform.position;
	}

	void OnShowingTimerComplete()
	{
		Hide(true);
	}

	void OnHidingTimerComplete()
	{
		Show();
	}

	public void OnEndShowAnimation()
	{
		Interactable = true;
	}

	public void OnEndHideAnimation()
	{
		animator.enabled = false;
		gameObject.SetActive(false);
		timer = new Timer(SingletonResources<DataCenter>.Instance.RobotFrequency, OnHidingTimerComplete);
	}
}
