/*
 * Runs a saved, step-by-step guided tutorial over the game. Each step waits for a game condition,
 * shows a talking character with a localized line and voice clip, highlights one spot with a
 * clickable overlay button and pointer, then performs the matching game action itself. The step
 * index lives in PlayerPrefs, so a restart resumes at the saved step, and -1 marks the tutorial as
 * done. Init starts the Tutorial coroutine, and each finished step saves the next index and starts
 * a new coroutine for it. The coroutine polls two flags: the animation-end callbacks clear
 * isAnimation, and OnClickButton sets isClickedButton.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TutorialController : SingletonMonoBehaviour<TutorialController>
{
	/// <summary>
	/// Raised with the new saved step value after each step finishes; it may be null, so every call
	/// site checks it first.
	/// </summary>
	public static System.Action<int> onStepChanged;
	/// <summary>
	/// These match the Step values written when a case ends: case 3 ends at 4, case 6 at 7 and case
	/// 7 at 10. Init also uses ROBOT_SHOW_STEP as the cutoff for resuming.
	/// </summary>
	public const int WEAK_POINT_SHOW_STEP = 4;
	public const int ROBOT_SHOW_STEP = 7;
	public const int BUTTONS_SHOW_STEP = 10;
	[SerializeField] Animator animator;
	[SerializeField] Animator mouthAnimator;
	[SerializeField] GameObject blackoutGO;
	[SerializeField] GameObject cloudTextGO;
	[SerializeField] GameObject heroGO;
	[SerializeField] Sprite squareSprite;
	[SerializeField] Sprite circleSprite;
	[SerializeField] Image buttonImage;
	[SerializeField] RectTransform buttonRT;
	[SerializeField] UiPoint uiPoint;
	[SerializeField] Text text;
	/// <summary>
	/// State hashes are computed once so that each Play call avoids a string lookup.
	/// </summary>
	int showHash = Animator.StringToHash("ShowAnimation");
	int hideHash = Animator.StringToHash("HideAnimation");
	/// <summary>
	/// Set by OnClickButton and cleared just before each wait, so a click that came earlier cannot
	/// skip the next prompt.
	/// </summary>
	bool isClickedButton;
	/// <summary>
	/// Set to true before each show or hide clip plays. The animation-end callbacks clear it, which
	/// releases the coroutine's wait loop.
	/// </summary>
	bool isAnimation;
	/// <summary>
	/// Every assignment writes straight to PlayerPrefs. The double and triple increments therefore
	/// briefly store values with no matching case, such as 2, 5, 8 and 9. No case is waiting at
	/// that moment, so nothing runs for them.
	/// </summary>
	public static int Step
	{
		get
		{
			return PlayerPrefs.GetInt("tutorial_step", 0);
		}
		set
		{
			PlayerPrefs.SetInt("tutorial_step", value);
		}
	}
	/// <summary>
	/// Assigning false does nothing, so this property cannot reopen a finished tutorial. Only the
	/// Step setter can.
	/// </summary>
	public static bool IsComplete
	{
		get
		{
			return Step == -1;
		}
		set
		{
			if(value) Step = -1;
		}
	}
	/// <summary>
	/// Everything starts hidden and the object is deactivated, so nothing shows until Init runs the
	/// first step.
	/// </summary>
	void Start()
	{
		gameObject.SetActive(false);
		blackoutGO.SetActive(false);
		cloudTextGO.SetActive(false);
		heroGO.SetActive(false);
		buttonRT.gameObject.SetActive(false);
		uiPoint.Hide();
		animator.enabled = false;
	}
	/// <summary>
	/// A session only resumes at saved steps below 7 (0 to 6). A saved 7 or 10 is treated as done,
	/// so the skill and artifact steps only run when the chain reaches them within the same
	/// session. Example: a saved 4 resumes, but a saved 10 marks complete and destroys the
	/// tutorial.
	/// </summary>
	public void Init()
	{
		if(!IsComplete && Step < ROBOT_SHOW_STEP)
		{
			gameObject.SetActive(true);
			StartCoroutine(Tutorial(Step));
		}
		else
		{
			IsComplete = true;
			DestroyTutorial();
		}
	}
	/// <summary>
	/// Coroutines are stopped first so the chained Tutorial call cannot start another step on an
	/// object that is being destroyed.
	/// </summary>
	public void DestroyTutorial()
	{
		StopAllCoroutines();
		Destroy(gameObject);
		Destroy(this);
	}
	/// <summary>
	/// Runs one step and then starts itself again for the next saved step. That is why each run
	/// begins by resetting every visual to hidden.
	/// </summary>
	IEnumerator Tutorial(int step)
	{
		// Waits until the preloader is gone so the overlay does not appear beneath it. If
		// SceneController has no instance, the wait is skipped.
		yield return new WaitForEndOfFrame();
		if(SceneController.Instance != null)
		{
			while(SceneController.Instance.Preloader.IsActive())
			{
				yield return null;
			}
		}
		animator.enabled = false;
		mouthAnimator.enabled = false;
		blackoutGO.SetActive(false);
		cloudTextGO.SetActive(false);
		heroGO.SetActive(false);
		buttonRT.gameObject.SetActive(false);
		uiPoint.Hide();
		// The cases follow the chain 0→1→3→4→6→7→10→11. Any value with no case, including the
		// final 11, falls to default and finishes the tutorial.
		switch(step)
		{
		case 0:
			WindowManager.Instance.HideAllWindows();
			text.text = Localization.Instance.Get("tutorial_0");
			isAnimation = true;
			animator.enabled = true;
			// A normalized time of 0 restarts the clip from the beginning. Update(0f) applies its
			// first frame right away, so the character does not flash in a stale pose for one
			// frame.
			animator.Play(showHash, -1, 0f);
			animator.Update(0f);
			while(isAnimation)
			{
				yield return null;
			}
			AudioManager.Instance.PlayVoice("Voice/Tutorials/Tutorial_0");
			mouthAnimator.enabled = true;
			while(AudioManager.Instance.IsPlayVoice())
			{
				yield return null;
			}
			mouthAnimator.enabled = false;
			isAnimation = true;
			animator.enabled = true;
			animator.Play(hideHash, -1, 0f);
			animator.Update(0f);
			while(isAnimation)
			{
				yield return null;
			}
			// The swipe hint is anchored at the screen centre. This step has no click wait and
			// ends once gold covers the hero upgrade price.
			uiPoint.SetAnchor(new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
			uiPoint.ShowSwipe(new Vector2(353f, -168f));
			while(DataCenter.Instance.Gold < DataCenter.Instance.HeroData.BaseUpgradePrice)
			{
				yield return null;
			}
			Step++;
			if(onStepChanged != null)
				onStepChanged(Step);
			break;
		case 1:
			// The gold check repeats because a restart can resume directly at step 1, without case
			// 0's wait having run in that session.
			while(DataCenter.Instance.Gold < DataCenter.Instance.HeroData.BaseUpgradePrice)
			{
				yield return null;
			}
			// Normal input is turned off for the whole step and turned back on only after the hide
			// animation finishes.
			GameController.Instance.InputController.IsEnabled = false;
			WindowManager.Instance.HideAllWindows();
			text.text = Localization.Instance.Get("tutorial_1");
			isAnimation = true;
			animator.enabled = true;
			animator.Play(showHash, -1, 0f);
			animator.Update(0f);
			while(isAnimation)
			{
				yield return null;
			}
			// The highlight button is anchored top-left with fixed pixel offsets. These only line
			// up with the tab button while the menu layout matches them.
			buttonRT.gameObject.SetActive(true);
			buttonRT.anchorMin = new Vector2(0f, 1f);
			buttonRT.anchorMax = new Vector2(0f, 1f);
			buttonRT.anchoredPosition = new Vector2(196.5f, -79f);
			buttonRT.sizeDelta = new Vector2(160f, 170f);
			buttonImage.sprite = squareSprite;
			AudioManager.Instance.PlayVoice("Voice/Tutorials/Tutorial_1");
			mouthAnimator.enabled = true;
			while(AudioManager.Instance.IsPlayVoice())
			{
				yield return null;
			}
			mouthAnimator.enabled = false;
			uiPoint.SetAnchor(new Vector2(0f, 1f), new Vector2(0f, 1f));
			uiPoint.ShowClick(new Vector2(288f, -202f));
			isClickedButton = false;
			while(!isClickedButton)
			{
				yield return null;
			}
			// The time-travel cell is hidden so that the target cell sits where the hard-coded
			// highlight expects it. It is shown again at the end of the step. Scrolling to the top
			// (normalized 1) gives the same fixed layout.
			InterfaceController.Instance.MenuTabs.SetActiveTabIndex(1);
			UiTimeTravelCell uiTimeTravelCell = InterfaceController.Instance.MenuTabs.ActiveTabContent.GetComponentInChildren<UiTimeTravelCell>();
			uiTimeTravelCell.gameObject.SetActive(false);
			uiPoint.Hide();
			ScrollRect scrollRect = InterfaceController.Instance.MenuTabs.ActiveTabContent.GetComponent<ScrollRect>();
			scrollRect.verticalNormalizedPosition = 1f;
			text.text = Localization.Instance.Get("tutorial_2");
			buttonRT.gameObject.SetActive(true);
			buttonRT.anchorMin = new Vector2(0f, 1f);
			buttonRT.anchorMax = new Vector2(0f, 1f);
			buttonRT.anchoredPosition = new Vector2(260f, -320f);
			buttonRT.sizeDelta = new Vector2(497f, 305f);
			buttonImage.sprite = squareSprite;
			AudioManager.Instance.PlayVoice("Voice/Tutorials/Tutorial_2");
			mouthAnimator.enabled = true;
			while(AudioManager.Instance.IsPlayVoice())
			{
				yield return null;
			}
			mouthAnimator.enabled = false;
			uiPoint.SetAnchor(new Vector2(0f, 1f), new Vector2(0f, 1f));
			uiPoint.ShowClick(new Vector2(498f, -520f));
			isClickedButton = false;
			while(!isClickedButton)
			{
				yield return null;
			}
			// Once the highlight is clicked, the hero upgrade is issued from here, so the upgrade
			// happens as part of the tutorial.
			GameController.Instance.UpgradeHeroLevel(1);
			buttonRT.gameObject.SetActive(false);
			uiPoint.Hide();
			isAnimation = true;
			animator.enabled = true;
			animator.Play(hideHash, -1, 0f);
			animator.Update(0f);
			while(isAnimation)
			{
				yield return null;
			}
			uiTimeTravelCell.gameObject.SetActive(true);
			GameController.Instance.InputController.IsEnabled = true;
			// Increments twice, from 1 to 3, because no step 2 exists.
			Step++;
			Step++;
			if(onStepChanged != null)
				onStepChanged(Step);
			break;
		case 3:
			// Waits until the current enemy is a Normal type before the weak-point step starts.
			while(DataCenter.Instance.CurrentEnemy.EnemyType != E_EnemyType.Normal)
			{
				yield return null;
			}
			GameController.Instance.InputController.IsEnabled = false;
			WindowManager.Instance.HideAllWindows();
			text.text = Localization.Instance.Get("tutorial_3");
			isAnimation = true;
			animator.enabled = true;
			animator.Play(showHash, -1, 0f);
			animator.Update(0f);
			while(isAnimation)
			{
				yield return null;
			}
			// Pausing time freezes the battle while the weak point is explained. The coroutine's
			// frame waits use yield return null, which timeScale does not affect. The show
			// animation has already finished before this point.
			Time.timeScale = 0f;
			GameController.Instance.WeakPointGenerator.StartGenerate();
			GameController.Instance.WeakPointGenerator.GenerateWeakPoint();
			WeakPoint weakPoint = GameController.Instance.WeakPointGenerator.GetWeakPoint();
			// Viewport coordinates run from 0 to 1, like anchor fractions. Using the point as both
			// anchors with a zero offset centres the button on the weak point. Example: a point at
			// viewport (0.25, 0.6) puts the button 25% across and 60% up its parent.
			Vector2 viewportPoint = CameraController.Instance.currCamera.WorldToViewportPoint(weakPoint.transform.position);
			buttonRT.gameObject.SetActive(true);
			buttonRT.anchorMin = viewportPoint;
			buttonRT.anchorMax = viewportPoint;
			buttonRT.anchoredPosition = new Vector2(0f, 0f);
			buttonRT.sizeDelta = new Vector2(210f, 210f);
			buttonImage.sprite = circleSprite;
			AudioManager.Instance.PlayVoice("Voice/Tutorials/Tutorial_3");
			mouthAnimator.enabled = true;
			while(AudioManager.Instance.IsPlayVoice())
			{
				yield return null;
			}
			mouthAnimator.enabled = false;
			uiPoint.SetAnchor(viewportPoint, viewportPoint);
			uiPoint.ShowClick(new Vector2(82f, -154f));
			isClickedButton = false;
			while(!isClickedButton)
			{
				yield return null;
			}
			// Time must be restored before the attack and the hide animation, or both would stay
			// frozen.
			Time.timeScale = 1f;
			GameController.Instance.WeakPointAttack();
			// Generation is started only for this demonstration and is stopped again after the
			// single attack.
			GameController.Instance.WeakPointGenerator.StopGenerate();
			buttonRT.gameObject.SetActive(false);
			uiPoint.Hide();
			isAnimation = true;
			animator.enabled = true;
			animator.Play(hideHash, -1, 0f);
			animator.Update(0f);
			while(isAnimation)
			{
				yield return null;
			}
			GameController.Instance.InputController.IsEnabled = true;
			Step++;
			if(onStepChanged != null)
				onStepChanged(Step);
			break;
		case 4:
			// The step starts when gold covers the first supporter's base upgrade price.
			while(DataCenter.Instance.Gold < DataCenter.Instance.SupporterManager.SupporterData[0].BaseUpgradePrice)
			{
				yield return null;
			}
			GameController.Instance.InputController.IsEnabled = false;
			WindowManager.Instance.HideAllWindows();
			text.text = Localization.Instance.Get("tutorial_4");
			isAnimation = true;
			animator.enabled = true;
			animator.Play(showHash, -1, 0f);
			animator.Update(0f);
			while(isAnimation)
			{
				yield return null;
			}
			buttonRT.gameObject.SetActive(true);
			buttonRT.anchorMin = new Vector2(0f, 1f);
			buttonRT.anchorMax = new Vector2(0f, 1f);
			buttonRT.anchoredPosition = new Vector2(75f, -79f);
			buttonRT.sizeDelta = new Vector2(160f, 170f);
			buttonImage.sprite = squareSprite;
			AudioManager.Instance.PlayVoice("Voice/Tutorials/Tutorial_4");
			mouthAnimator.enabled = true;
			while(AudioManager.Instance.IsPlayVoice())
			{
				yield return null;
			}
			mouthAnimator.enabled = false;
			uiPoint.SetAnchor(new Vector2(0f, 1f), new Vector2(0f, 1f));
			uiPoint.ShowClick(new Vector2(156f, -202f));
			isClickedButton = false;
			while(!isClickedButton)
			{
				yield return null;
			}
			// Tab 0 is opened, and the highlight drops to the first list cell at the same fixed
			// position used in step 1.
			InterfaceController.Instance.MenuTabs.SetActiveTabIndex(0);
			uiPoint.Hide();
			scrollRect = InterfaceController.Instance.MenuTabs.ActiveTabContent.GetComponent<ScrollRect>();
			scrollRect.verticalNormalizedPosition = 1f;
			text.text = Localization.Instance.Get("tutorial_5");
			buttonRT.gameObject.SetActive(true);
			buttonRT.anchorMin = new Vector2(0f, 1f);
			buttonRT.anchorMax = new Vector2(0f, 1f);
			buttonRT.anchoredPosition = new Vector2(260f, -320f);
			buttonRT.sizeDelta = new Vector2(497f, 305f);
			buttonImage.sprite = squareSprite;
			AudioManager.Instance.PlayVoice("Voice/Tutorials/Tutorial_5");
			mouthAnimator.enabled = true;
			while(AudioManager.Instance.IsPlayVoice())
			{
				yield return null;
			}
			mouthAnimator.enabled = false;
			uiPoint.SetAnchor(new Vector2(0f, 1f), new Vector2(0f, 1f));
			uiPoint.ShowClick(new Vector2(498f, -527f));
			isClickedButton = false;
			while(!isClickedButton)
			{
				yield return null;
			}
			GameController.Instance.UpgradeSupporterLevel(0, 1);
			buttonRT.gameObject.SetActive(false);
			uiPoint.Hide();
			isAnimation = true;
			animator.enabled = true;
			animator.Play(hideHash, -1, 0f);
			animator.Update(0f);
			while(isAnimation)
			{
				yield return null;
			}
			GameController.Instance.InputController.IsEnabled = true;
			// Increments twice, from 4 to 6, skipping the unused value 5.
			Step++;
			Step++;
			if(onStepChanged != null)
				onStepChanged(Step);
			break;
		case 6:
			// WaitForSeconds uses scaled time, so a paused game delays this step.
			yield return new WaitForSeconds(5f);
			GameController.Instance.InputController.IsEnabled = false;
			ObjectManager.Instance.Robot.Show();
			// Polls the robot's Interactable flag after calling Show, so the robot can be clicked
			// before it is highlighted.
			while(!ObjectManager.Instance.Robot.Interactable)
			{
				yield return null;
			}
			WindowManager.Instance.HideAllWindows();
			text.text = Localization.Instance.Get("tutorial_6");
			isAnimation = true;
			animator.enabled = true;
			animator.Play(showHash, -1, 0f);
			animator.Update(0f);
			while(isAnimation)
			{
				yield return null;
			}
			Time.timeScale = 0f;
			// The robot is pinned with the same viewport-to-anchor mapping as the weak point. Time
			// is paused here in the same way and restored after the click.
			viewportPoint = CameraController.Instance.currCamera.WorldToViewportPoint(ObjectManager.Instance.Robot.GetPosition());
			buttonRT.gameObject.SetActive(true);
			buttonRT.anchorMin = viewportPoint;
			buttonRT.anchorMax = viewportPoint;
			buttonRT.anchoredPosition = new Vector2(0f, 0f);
			buttonRT.sizeDelta = new Vector2(210f, 210f);
			buttonImage.sprite = circleSprite;
			AudioManager.Instance.PlayVoice("Voice/Tutorials/Tutorial_6");
			mouthAnimator.enabled = true;
			while(AudioManager.Instance.IsPlayVoice())
			{
				yield return null;
			}
			mouthAnimator.enabled = false;
			uiPoint.SetAnchor(viewportPoint, viewportPoint);
			uiPoint.ShowClick(new Vector2(82f, -154f));
			isClickedButton = false;
			while(!isClickedButton)
			{
				yield return null;
			}
			Time.timeScale = 1f;
			// The robot is hidden and bonus 0 is collected here, so the tutorial gives the reward
			// itself.
			ObjectManager.Instance.Robot.Hide(true);
			GameController.Instance.CollectRobotBonus(0);
			buttonRT.gameObject.SetActive(false);
			uiPoint.Hide();
			isAnimation = true;
			animator.enabled = true;
			animator.Play(hideHash, -1, 0f);
			animator.Update(0f);
			while(isAnimation)
			{
				yield return null;
			}
			GameController.Instance.InputController.IsEnabled = true;
			Step++;
			if(onStepChanged != null)
				onStepChanged(Step);
			break;
		case 7:
			// The step starts when gold covers the price of the first active skill.
			while(DataCenter.Instance.Gold < DataCenter.Instance.ActiveSkillManager.ActiveSkills[0].Price)
			{
				yield return null;
			}
			GameController.Instance.InputController.IsEnabled = false;
			WindowManager.Instance.HideAllWindows();
			text.text = Localization.Instance.Get("tutorial_7");
			isAnimation = true;
			animator.enabled = true;
			animator.Play(showHash, -1, 0f);
			animator.Update(0f);
			while(isAnimation)
			{
				yield return null;
			}
			buttonRT.gameObject.SetActive(true);
			buttonRT.anchorMin = new Vector2(0f, 1f);
			buttonRT.anchorMax = new Vector2(0f, 1f);
			buttonRT.anchoredPosition = new Vector2(196.5f, -79f);
			buttonRT.sizeDelta = new Vector2(160f, 170f);
			buttonImage.sprite = squareSprite;
			AudioManager.Instance.PlayVoice("Voice/Tutorials/Tutorial_7");
			mouthAnimator.enabled = true;
			while(AudioManager.Instance.IsPlayVoice())
			{
				yield return null;
			}
			mouthAnimator.enabled = false;
			uiPoint.SetAnchor(new Vector2(0f, 1f), new Vector2(0f, 1f));
			uiPoint.ShowClick(new Vector2(288f, -202f));
			isClickedButton = false;
			while(!isClickedButton)
			{
				yield return null;
			}
			InterfaceController.Instance.MenuTabs.SetActiveTabIndex(1);
			// Uses the same tab and cell-hiding as step 1, but the highlight sits lower (-625)
			// over a different cell.
			uiTimeTravelCell = InterfaceController.Instance.MenuTabs.ActiveTabContent.GetComponentInChildren<UiTimeTravelCell>();
			uiTimeTravelCell.gameObject.SetActive(false);
			uiPoint.Hide();
			scrollRect = InterfaceController.Instance.MenuTabs.ActiveTabContent.GetComponent<ScrollRect>();
			scrollRect.verticalNormalizedPosition = 1f;
			text.text = Localization.Instance.Get("tutorial_8");
			buttonRT.gameObject.SetActive(true);
			buttonRT.anchorMin = new Vector2(0f, 1f);
			buttonRT.anchorMax = new Vector2(0f, 1f);
			buttonRT.anchoredPosition = new Vector2(260f, -625f);
			buttonRT.sizeDelta = new Vector2(497f, 305f);
			buttonImage.sprite = squareSprite;
			AudioManager.Instance.PlayVoice("Voice/Tutorials/Tutorial_8");
			mouthAnimator.enabled = true;
			while(AudioManager.Instance.IsPlayVoice())
			{
				yield return null;
			}
			mouthAnimator.enabled = false;
			uiPoint.SetAnchor(new Vector2(0f, 1f), new Vector2(0f, 1f));
			uiPoint.ShowClick(new Vector2(498f, -826f));
			isClickedButton = false;
			while(!isClickedButton)
			{
				yield return null;
			}
			GameController.Instance.UpgradeActiveSkill(0);
			uiPoint.Hide();
			text.text = Localization.Instance.Get("tutorial_9");
			buttonRT.gameObject.SetActive(true);
			// This highlight is anchored at the bottom centre, with offsets measured from that
			// point.
			buttonRT.anchorMin = new Vector2(0.5f, 0f);
			buttonRT.anchorMax = new Vector2(0.5f, 0f);
			buttonRT.anchoredPosition = new Vector2(-349f, 81f);
			buttonRT.sizeDelta = new Vector2(150f, 150f);
			buttonImage.sprite = circleSprite;
			AudioManager.Instance.PlayVoice("Voice/Tutorials/Tutorial_9");
			mouthAnimator.enabled = true;
			while(AudioManager.Instance.IsPlayVoice())
			{
				yield return null;
			}
			mouthAnimator.enabled = false;
			uiPoint.SetAnchor(new Vector2(0.5f, 0f), new Vector2(0.5f, 0f));
			uiPoint.ShowClick(new Vector2(-249f, -41f));
			isClickedButton = false;
			while(!isClickedButton)
			{
				yield return null;
			}
			// Fires skill 0 with both flags set to false once its highlighted button is clicked.
			GameController.Instance.UseActiveSkill(0, false, false);
			buttonRT.gameObject.SetActive(false);
			uiPoint.Hide();
			isAnimation = true;
			animator.enabled = true;
			animator.Play(hideHash, -1, 0f);
			animator.Update(0f);
			while(isAnimation)
			{
				yield return null;
			}
			uiTimeTravelCell.gameObject.SetActive(true);
			GameController.Instance.InputController.IsEnabled = true;
			// Increments three times, from 7 to 10, skipping 8 and 9.
			Step++;
			Step++;
			Step++;
			if(onStepChanged != null)
				onStepChanged(Step);
			break;
		case 10:
			// The step starts when fragments cover the next artifact price, looked up by the
			// number of artifacts already owned.
			while(DataCenter.Instance.Fragments < GameConfig.Instance.GetNextArtifactPrice((int)DataCenter.Instance.ArtifactManager.OwnedArtifactCount))
			{
				yield return null;
			}
			GameController.Instance.InputController.IsEnabled = false;
			WindowManager.Instance.HideAllWindows();
			text.text = Localization.Instance.Get("tutorial_10");
			isAnimation = true;
			animator.enabled = true;
			animator.Play(showHash, -1, 0f);
			animator.Update(0f);
			while(isAnimation)
			{
				yield return null;
			}
			buttonRT.gameObject.SetActive(true);
			buttonRT.anchorMin = new Vector2(0f, 1f);
			buttonRT.anchorMax = new Vector2(0f, 1f);
			buttonRT.anchoredPosition = new Vector2(322f, -79f);
			buttonRT.sizeDelta = new Vector2(160f, 170f);
			buttonImage.sprite = squareSprite;
			AudioManager.Instance.PlayVoice("Voice/Tutorials/Tutorial_10");
			mouthAnimator.enabled = true;
			while(AudioManager.Instance.IsPlayVoice())
			{
				yield return null;
			}
			mouthAnimator.enabled = false;
			uiPoint.SetAnchor(new Vector2(0f, 1f), new Vector2(0f, 1f));
			uiPoint.ShowClick(new Vector2(416f, -202f));
			isClickedButton = false;
			while(!isClickedButton)
			{
				yield return null;
			}
			InterfaceController.Instance.MenuTabs.SetActiveTabIndex(2);
			uiPoint.Hide();
			scrollRect = InterfaceController.Instance.MenuTabs.ActiveTabContent.GetComponent<ScrollRect>();
			scrollRect.verticalNormalizedPosition = 1f;
			text.text = Localization.Instance.Get("tutorial_11");
			buttonRT.gameObject.SetActive(true);
			buttonRT.anchorMin = new Vector2(0f, 1f);
			buttonRT.anchorMax = new Vector2(0f, 1f);
			buttonRT.anchoredPosition = new Vector2(260f, -287f);
			buttonRT.sizeDelta = new Vector2(497f, 241f);
			buttonImage.sprite = squareSprite;
			AudioManager.Instance.PlayVoice("Voice/Tutorials/Tutorial_11");
			mouthAnimator.enabled = true;
			while(AudioManager.Instance.IsPlayVoice())
			{
				yield return null;
			}
			mouthAnimator.enabled = false;
			uiPoint.SetAnchor(new Vector2(0f, 1f), new Vector2(0f, 1f));
			uiPoint.ShowClick(new Vector2(498f, -457f));
			isClickedButton = false;
			while(!isClickedButton)
			{
				yield return null;
			}
			// Opens the gacha window. The large centred highlight then covers it while the last
			// voice line plays. No click is awaited here; the step ends once the voice finishes.
			InterfaceController.Instance.ShowGachaWindow();
			uiPoint.Hide();
			text.text = Localization.Instance.Get("tutorial_12");
			buttonRT.gameObject.SetActive(true);
			buttonRT.anchorMin = new Vector2(0.5f, 0.5f);
			buttonRT.anchorMax = new Vector2(0.5f, 0.5f);
			buttonRT.anchoredPosition = new Vector2(0f, 0f);
			buttonRT.sizeDelta = new Vector2(820f, 740f);
			buttonImage.sprite = squareSprite;
			AudioManager.Instance.PlayVoice("Voice/Tutorials/Tutorial_12");
			mouthAnimator.enabled = true;
			while(AudioManager.Instance.IsPlayVoice())
			{
				yield return null;
			}
			mouthAnimator.enabled = false;
			uiPoint.Hide();
			isAnimation = true;
			animator.enabled = true;
			animator.Play(hideHash, -1, 0f);
			animator.Update(0f);
			while(isAnimation)
			{
				yield return null;
			}
			buttonRT.gameObject.SetActive(false);
			GameController.Instance.InputController.IsEnabled = true;
			// This moves to 11, which has no case, so the chained run reaches default and marks
			// the tutorial complete.
			Step++;
			if(onStepChanged != null)
				onStepChanged(Step);
			break;
		default:
			// Also handles any unexpected saved value. The yield break stops the chain, and
			// DestroyTutorial stops any other coroutines.
			IsComplete = true;
			DestroyTutorial();
			yield break;
		}
		// A new coroutine is started instead of looping, so each step begins from a fresh reset.
		StartCoroutine(Tutorial(Step));
	}
	public void OnClickButton()
	{
		AudioManager.Instance.PlaySound("Sounds/Click");
		isClickedButton = true;
	}
	/// <summary>
	/// Clears isAnimation when the show clip ends. The animator stays enabled, holding the visible
	/// pose.
	/// </summary>
	public void OnEndShowAnimation()
	{
		isAnimation = false;
	}
	/// <summary>
	/// Disabling the animator after the hide clip matches the disabled state that the next step's
	/// reset expects.
	/// </summary>
	public void OnEndHideAnimation()
	{
		isAnimation = false;
		animator.enabled = false;
	}
}
