/*
 * Renders one achievement row: icon, goal text, star level and one of three states, which are
 * finished, reward ready or in progress. OnClickButton collects the reward through GameController
 * and redraws the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiAchievementCell : MonoBehaviour
{
	[SerializeField]
	Image iconImage;
	[SerializeField]
	Text nameText;
	[SerializeField]
	Text progressText;
	[SerializeField]
	Text rewardText;
	[SerializeField]
	Button button;
	[SerializeField]
	Text buttonText;
	[SerializeField]
	Image[] starImages;
	[SerializeField]
	GameObject noticeIcon;
	[SerializeField]
	Sprite onStarSprite;
	[SerializeField]
	Sprite offStarSprite;

	Achievement achievement;

	public void Init(Achievement achievement)
	{
		this.achievement = achievement;

		iconImage.sprite = Resources.Load<Sprite>("AchievementIcons/AchievementIcon_" + achievement.id);
	}

	public void UpdateCell()
	{
		// 업적 달성 조건을 표시합니다.
		var condition = achievement.conditions[Mathf.Min(achievement.RewardLevel, GameConfig.Instance.achievementMaxLevel - 1)];
		// The condition index is capped at the last level, e.g. with a max level of 5 and
		// RewardLevel 5 it reads condition 4, so a finished achievement still shows its final
		// goal.
		nameText.text = string.Format(Localization.Instance.Get("achievement_" + achievement.id), condition.ToDecimalDisplay());

		for (int i = 0; i < GameConfig.Instance.achievementMaxLevel; i++)
		{
			// Stars are lit for levels already rewarded, not for levels merely reached.
			starImages[i].sprite = (i < achievement.RewardLevel) ? onStarSprite : offStarSprite;
		}

		// Finished means the top level is reached and no reward is left to collect; a pending
		// reward takes the branch below even at the top level.
		if (achievement.Level == GameConfig.Instance.achievementMaxLevel && !achievement.IsReward())
		{
			rewardText.gameObject.SetActive(false);
			button.interactable = false;
			buttonText.gameObject.SetActive(true);
			buttonText.text = Localization.Instance.Get("achievement_complete");
			progressText.gameObject.SetActive(false);
		}
		// 보상을 받을 수 있으면
		else if (achievement.IsReward())
		{
			rewardText.gameObject.SetActive(true);
			rewardText.text = GameConfig.Instance.achievementRewards[achievement.RewardLevel].ToString();
			button.interactable = true;
			buttonText.gameObject.SetActive(false);
			progressText.gameObject.SetActive(false);
		}
		else
		{
			rewardText.gameObject.SetActive(true);
			rewardText.text = GameConfig.Instance.achievementRewards[achievement.RewardLevel].ToString();
			button.interactable = false;
			buttonText.gameObject.SetActive(false);
			progressText.gameObject.SetActive(true);
			progressText.text = string.Format("{0}/{1}", achievement.Progress.ToDecimalDisplay(), condition.ToDecimalDisplay());
		}

		// The notice badge appears exactly when the collect button is usable, which only the
		// reward-ready state allows.
		noticeIcon.SetActive(button.interactable);
	}

	public void OnClickButton()
	{
		GameController.Instance.CollectAchievementReward(achievement.id);
		UpdateCell();
	}
}
