/*
 * Shows the current siege's target building, the start or end countdown, the attack button and a
 * two-tab leaderboard. Show fills in the fixed building details once, then UpdateData refreshes
 * the timer and button every second while the window is enabled. The leaderboard request starts
 * from Show; until its response arrives UpdateLeaderboard shows a loading object, and the response
 * callback redraws both tabs and updates the clan's total damage on the shared Siege. Hide aborts
 * a pending request and clears the button callbacks set by the caller.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class SiegeInfoWindow : Window
{
	public Action onClickCloseButton;
	public Action onClickAttackButton;

	[SerializeField]
	Image iconImage;
	[SerializeField]
	GameObject[] starGOs;
	[SerializeField]
	Text nameText;
	[SerializeField]
	Text minDamageText;
	[SerializeField]
	Text effectsText;
	[SerializeField]
	Text timerText;
	[SerializeField]
	Button attackButton;
	[SerializeField]
	Text attackButtonText;

	[SerializeField]
	UiTabs rightUiTabs;
	[SerializeField]
	GameObject loadingGO;

	/// <summary>
	/// Taken from SiegeManager on each Show; other code reads the same object, so TotalClanDamage
	/// written here is visible to SiegeController.
	/// </summary>
	Siege siege;
	UnityWebRequest getLeaderboardRequest;
	/// <summary>
	/// Null until the first response arrives; it is not cleared on Hide, so a later Show displays
	/// the previous data until the new response replaces it.
	/// </summary>
	Response.SiegeLeaderboardData siegeLeaderboardData;

	void OnEnable()
	{
		TimeManager.onEverySecondUpdate += UpdateData;
	}

	void OnDisable()
	{
		TimeManager.onEverySecondUpdate -= UpdateData;
	}

	public override void Show(bool animation = true)
	{
		base.Show(animation);

		siege = DataCenter.Instance.SiegeManager.Siege;

		var building = DataCenter.Instance.BuildingManager.GetBuilding(siege.Building.id);

		nameText.text = Localization.Instance.Get("building_name_" + building.id);

		iconImage.sprite = Resources.Load<Sprite>("BuildingIcons/BuildingIcon_" + building.id);
		// Resizes the icon to the sprite's own pixel rect so each building icon keeps its native
		// size.
		iconImage.rectTransform.sizeDelta = iconImage.sprite.rect.size;

		// Lights the first stars-count objects, e.g. 2 stars with 3 objects activates indices 0
		// and 1.
		for (int i = 0; i < starGOs.Length; i++)
			starGOs[i].SetActive(i < building.buildingInfo.stars);

		minDamageText.text = string.Format(Localization.Instance.Get("building_min_damage"), siege.Building.hp.ToDecimalDisplay());

		// Cleared before appending, since each effect line is added with += and repeated Show
		// calls would otherwise stack them.
		effectsText.text = null;

		foreach (var effect in building.buildingInfo.effects)
		{
			// Effect values are fractions shown as percentages with the sign dropped, e.g. -0.15
			// displays as 15.
			effectsText.text += string.Format(Localization.Instance.Get("building_effect_" + effect.type), Mathf.Abs(effect.value) * 100);
		}

		UpdateData();
		UpdateLeaderboard();

		StartCoroutine(ReceivingLeaderboard());
	}

	void UpdateData()
	{
		switch (siege.Status)
		{
			case E_SiegeStatus.PREPARE:
			case E_SiegeStatus.Wait:
				// PREPARE, Wait and End keep the button disabled; only Start can enable it.
				timerText.text = string.Format(Localization.Instance.Get("siege_timer_to_start"), siege.StartTime.Subtract(DateTime.UtcNow).TotalSeconds.ToTimeFormat());
				attackButton.interactable = false;
				attackButtonText.text = string.Format(Localization.Instance.Get("siege_attack"), (int)GameConfig.Instance.siegeAttakLimit - (int)siege.RemainsAttack, GameConfig.Instance.siegeAttakLimit);
				break;
			case E_SiegeStatus.Start:
				timerText.text = string.Format(Localization.Instance.Get("siege_timer_to_end"), siege.EndTime.Subtract(DateTime.UtcNow).TotalSeconds.ToTimeFormat());

				// 남은 도전 횟수가 없으면 도전할 수 없음.
				if ((int)siege.RemainsAttack <= 0)
                {
					attackButton.interactable = false;
					attackButtonText.text = string.Format(Localization.Instance.Get("siege_attack"), (int)GameConfig.Instance.siegeAttakLimit - (int)siege.RemainsAttack, GameConfig.Instance.siegeAttakLimit);
				}
				// 쿨타임 중일때 도전할 수 없음
				else if (DateTime.UtcNow.Ticks > siege.RollbackSiegeAttackDateTime)
				{
					// RollbackSiegeAttackDateTime holds a tick count, so it is compared with
					// UtcNow.Ticks; once that moment has passed the button is enabled.
					attackButton.interactable = true;
					attackButtonText.text = string.Format(Localization.Instance.Get("siege_attack"), (int)GameConfig.Instance.siegeAttakLimit - (int)siege.RemainsAttack, GameConfig.Instance.siegeAttakLimit);
				}
				else
                {
					attackButton.interactable = false;
					// ToDateTime turns the stored ticks back into a time, so the button shows the
					// remaining cooldown in place of the attack count.
					attackButtonText.text = SystemExtensions.ToTimeFormat(siege.RollbackSiegeAttackDateTime.ToDateTime().Subtract(DateTime.UtcNow).TotalSeconds);
				}
				
				break;
			case E_SiegeStatus.End:
				timerText.text = Localization.Instance.Get("siege_end");
				attackButton.interactable = false;
				attackButtonText.text = string.Format(Localization.Instance.Get("siege_attack"), (int)GameConfig.Instance.siegeAttakLimit - (int)siege.RemainsAttack, GameConfig.Instance.siegeAttakLimit);
				break;
		}
	}

	void UpdateLeaderboard()
	{
		if (siegeLeaderboardData == null)
		{
			loadingGO.SetActive(true);
			rightUiTabs.gameObject.SetActive(false);

			return;
		}

		loadingGO.SetActive(false);
		rightUiTabs.gameObject.SetActive(true);

		// The entry whose id equals ClanManager.Instance.ClanMember.id supplies the total damage;
		// if none matches, TotalClanDamage keeps its previous value.
		for (int i = 0; i < siegeLeaderboardData.clans.Length; i++)
		{
			// 클랜별 토탈 대미지를 셋팅
			if (siegeLeaderboardData.clans[i].id == ClanManager.Instance.ClanMember.id)
				siege.TotalClanDamage = siegeLeaderboardData.clans[i].damage;
		}

		// Tabs are initialised only once, because this method runs again each time leaderboard
		// data arrives.
		if (!rightUiTabs.IsInit)
		{
			rightUiTabs.Init();
		}

		// First tab: members in list order, numbered from 1, with damage to one decimal.
		UiTextCell.Data[] datas = new UiTextCell.Data[siegeLeaderboardData.members.Length];

		for (int i = 0; i < datas.Length; i++)
		{
			datas[i].text = string.Format(Localization.Instance.Get("siege_clan_member"),
				i + 1,
				siegeLeaderboardData.members[i].damage.ToString("F1"),
				siegeLeaderboardData.members[i].name);

			datas[i].color = Color.white;
		}
		(rightUiTabs.TabContents[0] as UiTextTableTabContnent).SetData(datas);

		datas = new UiTextCell.Data[siegeLeaderboardData.clans.Length];

		for (int i = 0; i < datas.Length; i++)
		{
			// Other clans' damage is shown only while the siege is running; otherwise only rank
			// and name appear.
			if (siege.Status == E_SiegeStatus.Start)
			{
				datas[i].text = string.Format(Localization.Instance.Get("siege_other_clan"),
					i + 1,
					siegeLeaderboardData.clans[i].damage.ToString("F1"),
					siegeLeaderboardData.clans[i].name);
			}
			else
			{
				datas[i].text = string.Format("{0}. {1}",
					i + 1,
					siegeLeaderboardData.clans[i].name);
			}
			

			// color_id indexes the configured clan colour table directly.
			datas[i].color = GameConfig.Instance.clanColors[siegeLeaderboardData.clans[i].color_id];
		}
		(rightUiTabs.TabContents[1] as UiTextTableTabContnent).SetData(datas);
	}

	public override void Hide(bool animation = true)
	{
		base.Hide(animation);

		// Aborting keeps a late response from redrawing a hidden window.
		if (getLeaderboardRequest != null && !getLeaderboardRequest.isDone)
			getLeaderboardRequest.Abort();

		onClickCloseButton = null;
		onClickAttackButton = null;
	}

	IEnumerator ReceivingLeaderboard()
	{
		// The request handle is kept so Hide can abort it; no error handler is passed.
		getLeaderboardRequest = NetworkController.Instance.ClansMembersSiegeGetLeaderboard(siege.Id, siege.Building.id,
		(value) =>
		{
			siegeLeaderboardData = value;
			UpdateLeaderboard();
		}, null);

		// The coroutine ends at once; the work happens in the network callback.
		yield break;
	}

	public override void OnClickCloseButton()
	{
		AudioManager.Instance.PlaySound("Sounds/Click");

		// Nothing happens if the opener set no callback.
		if (onClickCloseButton != null)
			onClickCloseButton();
	}

	public void OnClickAttackButton()
	{
		AudioManager.Instance.PlaySound("Sounds/Click");

		if (onClickAttackButton != null)
			onClickAttackButton();
	}
}
