/*
 * Runs one timed siege attack: Start loads siege-mode data, spawns the first enemy and starts a
 * countdown whose expiry, or a confirmed abort, calls EndAttak. While the attack runs, Update
 * turns presses, taps and drags into drop collection and hero attacks, and each counted enemy hit
 * feeds totalDPS through OnEnemyAttacked. Once per second UpdateEverySecond folds that second's
 * damage, plus supporter damage, into totalDamage and shows it as a compact score from
 * CalculateSiegeAttack. EndAttak stops input and the timer, then sends that score to the server,
 * retrying on most errors before returning to the game scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class SiegeController : SingletonMonoBehaviour<SiegeController>
{
	[SerializeField]
	InputTrail inputTrail;
	[SerializeField]
	InputController inputController;

	[Space]
	[SerializeField]
	UiChatTabs uiChatTabs;
	[SerializeField]
	UiEnemyInfoView uiEnemyInfoView;
	[SerializeField]
	Text totalDPSText;
	[SerializeField]
	Text totalDamageText;
	[SerializeField]
	Text timerText;
	[SerializeField]
	Text attackText;

	[Space]
	[SerializeField]
	GameObject digitFlyPrefab;

	/// <summary>
	/// Created in Start and set to null by EndAttak and OnDisable; UpdateEverySecond reads its
	/// remaining time.
	/// </summary>
	Timer timer;
	float supporterFactor = 0;
    float supporterSoundFactor = 0;
    float attackFactor = 0;
	/// <summary>
	/// Damage gathered during the current second: tap hits add to it as they land, then
	/// UpdateEverySecond adds supporter damage, displays it, moves it into totalDamage and resets
	/// it to 0.
	/// </summary>
	double totalDPS = 0;
	/// <summary>
	/// Raw running damage for the whole attack; it is shown and submitted only after conversion by
	/// CalculateSiegeAttack.
	/// </summary>
	double totalDamage = 0;

	protected override void Awake()
	{
		base.Awake();

		if (SceneController.Instance == null)
		{
			// SceneController.Instance가 존재하지 않으면 CryptoKey는 SiegeController.Awake()에서 변조해주어야 합니다.
			CryptoController.ApplyPrefsCryptoKey();
		}
	}

	void Start()
	{
		// Data and objects are prepared for siege mode before anything reads the current stage or
		// spawns an enemy.
		DataCenter.Instance.UpdateData(E_GameMode.Siege);
		ObjectManager.Instance.Init(E_GameMode.Siege);

		inputTrail.SetStage(DataCenter.Instance.StageManager.CurrentStage);

		// UI
		uiChatTabs.Init();
		ChatController.Instance.Init();

		// Shows attacks used out of the limit, e.g. a limit of 3 with 1 remaining reads as 2 of 3.
		attackText.text = string.Format(Localization.Instance.Get("siege_attack"), (int)GameConfig.Instance.siegeAttakLimit - (int)DataCenter.Instance.SiegeManager.Siege.RemainsAttack, GameConfig.Instance.siegeAttakLimit);

		GenerateEnemy();

		// The timer must exist before the call below, because UpdateEverySecond reads
		// timer.RemainedTime for the countdown text.
		timer = new Timer(GameConfig.Instance.siegeAttakTime, EndAttak);

		// Called once here so the labels are filled immediately instead of after the first tick.
		UpdateEverySecond();

		AudioManager.Instance.PlayMusic("Music/Main", true);
	}

	void OnEnable()
	{
		TimeManager.onEverySecondUpdate += UpdateEverySecond;
	}

	void OnDisable()
	{
		// Stopping the countdown here keeps EndAttak from firing after this object is disabled.
		if (timer != null)
		{
			timer.Stop();
			timer = null;
		}

		TimeManager.onEverySecondUpdate -= UpdateEverySecond;
	}

	void UpdateEverySecond()
	{
		// Supporter hits arrive as E_AttackType.Supporters, which OnEnemyAttacked does not count,
		// so supporter damage enters the totals only through this per-second add.
		totalDPS += DataCenter.Instance.CurrentSupportsDamage;

		totalDPSText.text = totalDPS.ToDecimalDisplay();

		totalDamage += totalDPS;
		totalDamageText.text = CalculateSiegeAttack(totalDamage).ToString();

		totalDPS = 0;

		timerText.text = string.Format(Localization.Instance.Get("siege_timer"), (int)timer.RemainedTime);
	}

	void Update()
	{
		// Accumulates time since the last supporter sound; SupporterAttack checks it and resets
		// it.
		supporterSoundFactor += Time.deltaTime;


		// 드롭 아이템 드래그 처리
		if (inputController.IsPress)
		{
			// A zero-length cast at the pointer returns every collider under it, so all drops
			// stacked at that spot are tried in the same frame.
			var results = Physics2D.RaycastAll(inputController.WorldPosition, Vector2.zero);
			foreach (var result in results)
			{
				if (result.collider.CompareTag("Drop"))
				{
					var drop = result.collider.GetComponent<Drop>();
					// The value text appears only when Collect returns true, coloured by the
					// drop's currency.
					if (drop.Collect())
					{
						ShowDigitFly(drop.Value.ToDecimalDisplay(), drop.transform.position, GameConfig.Instance.GetDropColor(drop.Currency));
					}
				}
			}

			// 터치할때만 공격합니다.
			if (inputController.IsTap)
			{
				TapAttack();
			}
		}

		// 화면을 드래그 할때 지정된 초당 회수만큼 공격합니다.
		attackFactor += Time.deltaTime;
		// The interval is one over slashAttackMax, e.g. 10 gives a hit once more than 0.1 s has
		// passed; resetting to 0 drops the leftover time, so drags hit at most that many times a
		// second. The counter runs and resets whether or not a drag is happening, and if the value
		// casts to 0 the threshold is infinite and drag hits never fire.
		if (attackFactor > (1.0f / (int)GameConfig.Instance.slashAttackMax))
		{
			attackFactor = 0;

			if (inputController.IsDrag)
			{
				TapAttack();
			}
		}
	}


	// 공격을 중단합니다.
	void EndAttak()
	{
		// Unsubscribing first keeps the per-second update from reading the timer that is nulled
		// just below.
		TimeManager.onEverySecondUpdate -= UpdateEverySecond;

		timer.Stop();
		timer = null;

		// 활성화 창들을 모두 제거
		WindowManager.Instance.HideAllWindows();

		// 서포터 Idle
		foreach (var data in DataCenter.Instance.SupporterManager.SupporterData)
		{
			if (data.IsAvaliable)
			{
				ObjectManager.Instance.Supporters[data.id].Idle();
			}
		}

		// 현재 몬스터 데이터를 지웁니다.
		DataCenter.Instance.CurrentEnemy = null;

		// Input is turned off so no further taps or drags land while the result is being sent.
		inputController.IsEnabled = false;

		// The raw total is passed; the server call and the result message convert it with
		// CalculateSiegeAttack.
		QuerySetBuildingAttack(totalDamage);
	}

	/// <summary>
	/// Shows a loading window, submits the converted score for the current siege, then reports the
	/// result. On success the message lists attacks used, raw damage, the score and the clan total
	/// with this score added, and OK returns to the game scene. On failure, code 425 returns to the
	/// game scene, while any other code re-runs this method with the same value when OK is pressed,
	/// so it keeps retrying until the call succeeds or 425 arrives.
	/// </summary>
	void QuerySetBuildingAttack(double value)
	{
		// Loading UI
		var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
		loadingWindow.Show(false);

		// Call API
		NetworkController.Instance.ClansMembersSiegeAttack(DataCenter.Instance.SiegeManager.Siege.Id, CalculateSiegeAttack(value),
		() =>
		{
			// Loading UI
			loadingWindow.Hide(false);

			var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
			messageWindow.onClickOkButton = () =>
			{
				messageWindow.Hide();
				SceneController.Instance.LoadScene("Scenes/GameScene");
			};
			// TotalClanDamage is filled by SiegeInfoWindow.UpdateLeaderboard, so the total shown
			// is that stored value plus this attack's score.
			messageWindow.Show(string.Format(Localization.Instance.Get("msg_siege_end_attack"), (int)GameConfig.Instance.siegeAttakLimit - (int)DataCenter.Instance.SiegeManager.Siege.RemainsAttack, value.ToDecimalDisplay(), CalculateSiegeAttack(value).ToString("F1"), (DataCenter.Instance.SiegeManager.Siege.TotalClanDamage + CalculateSiegeAttack(value)).ToString("F1")));
		},
		(code, message) =>
		{
			// Loading UI
			loadingWindow.Hide(false);

			var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
			messageWindow.onClickOkButton = () =>
			{
				messageWindow.Hide(false);

				if (code == 425)
					SceneController.Instance.LoadScene("Scenes/GameScene");
				else
					QuerySetBuildingAttack(value);
			};
			messageWindow.Show(Localization.Instance.Get("error_" + code));
		});
	}

	public void SupporterAttack(int supporterId, double damage)
	{
        // The sound plays at most once per 0.2 s across all supporters, since they share one
        // accumulator; the damage itself is applied on every call.
        if (supporterSoundFactor > 0.2f)
        {
            AudioManager.Instance.PlaySound("Sounds/SupporterAttack_" + supporterId);
            supporterSoundFactor = 0;
        }

        DataCenter.Instance.CurrentEnemy.Attacked(damage, E_AttackType.Supporters);
    }

	void TapAttack()
	{
		var damageType = E_AttackType.Normal;
		// A modifier above 1 marks the hit as critical and also scales the hero damage, e.g. 2
		// doubles it.
		float criticalDamageModifier = DataCenter.Instance.CriticalDamageModifierRandom;
		if (criticalDamageModifier > 1)
		{
			damageType = E_AttackType.Critical;
		}

		if (DataCenter.Instance.CurrentEnemy != null)
		{
			DataCenter.Instance.CurrentEnemy.Attacked(DataCenter.Instance.CurrentHeroDamage * criticalDamageModifier, damageType);
		}

		// The attack animation plays even when no enemy is present.
		ObjectManager.Instance.Hero.PlayAttack();
	}

	void GenerateEnemy()
	{
		var enemy = DataCenter.Instance.GenerateEnemy(DataCenter.Instance.StageManager.CurrentStage);

		// Callbacks are attached before Show so onShow reaches this controller; OnEnemyHide calls
		// back into this method, so enemies keep respawning for the whole attack.
		enemy.onShow = OnEnemyShow;
		enemy.onAttacked = OnEnemyAttacked;
		enemy.onDead = OnEnemyDead;
		enemy.onHide = OnEnemyHide;
		enemy.Show();

		// 몬스터가 변경되었으니 관련 정보를 업데이트합니다.
		uiEnemyInfoView.SetName(enemy.Name);
		uiEnemyInfoView.SetHp(enemy.Hp, enemy.TotalHp);
		uiEnemyInfoView.HideTimer();
	}

	// 스테이지가 시작되었습니다.
	void OnEnemyShow()
	{
		uiEnemyInfoView.Show();
	}

	// 몬스터가 공격받았습니다.
	void OnEnemyAttacked(double damage, E_AttackType attackType)
	{
		// Normal and critical hits add to totalDPS and differ only in digit colour; Supporters
		// hits skip both and only refresh the HP bar.
		if (attackType == E_AttackType.Normal)
		{
			totalDPS += damage;
			ShowDigitFly(damage.ToDecimalDisplay(), GameConfig.Instance.digitHeroPosition, GameConfig.Instance.digitDamageColor, true);
		}
		else if (attackType == E_AttackType.Critical)
		{
			totalDPS += damage;
			ShowDigitFly(damage.ToDecimalDisplay(), GameConfig.Instance.digitHeroPosition, GameConfig.Instance.digitCriticalColor, true);
		}

		uiEnemyInfoView.SetHp(DataCenter.Instance.CurrentEnemy.Hp, DataCenter.Instance.CurrentEnemy.TotalHp);
	}

	// 몬스터가 사망했습니다.
	void OnEnemyDead()
	{
		uiEnemyInfoView.Hide();
	}

	// 몬스터가 감춰졌습니다. (사망 후 감춰짐)
	void OnEnemyHide()
	{
		// 다음 몬스터를 생성합니다.
		GenerateEnemy();
	}

	public void RecoverSupporter(int id, float discount = 0)
	{
		// The price depends on how long the supporter has been dead and on the discount; with too
		// few crystals nothing happens.
		var price = GameConfig.Instance.GetRecoverPrice(DataCenter.Instance.SupporterManager.SupporterData[id].DeadTime, discount);

		// 재화가 충분한지 체크합니다.
		if (DataCenter.Instance.Crystals >= price)
		{
			DataCenter.Instance.Crystals -= price;
			ObjectManager.Instance.Supporters[id].Recover();
			DataCenter.Instance.UpdateSupporterRelatedData(id);

			// 통계
			Statistics.RecoveredSupporters++;
		}
	}

	public void ShowDigitFly(string text, Vector3 fromPosition, Color color, bool isScatter = false)
	{
		// Digits come from an object pool rather than a fresh instantiate.
		var digit = ObjectPool.Spawn(digitFlyPrefab).GetComponent<TextFly>();
		digit.Play(text, fromPosition, color, isScatter);
	}

	public void OnClickAbortButton()
	{
		AudioManager.Instance.PlaySound("Sounds/Click");

		var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();

		messageWindow.onClickOkButton = () =>
		{
			messageWindow.Hide(false);

			// Confirming runs the same ending path as the timer expiring.
			EndAttak();
		};

		messageWindow.onClickCancelButton = () =>
		{
			messageWindow.Hide();
		};

		messageWindow.Show(Localization.Instance.Get("msg_siege_abort"));
	}

	/// <summary>
	/// Condenses damage into an order-of-magnitude score: the integer part of log10 gives the whole
	/// part, and the rounded leading digit gives the tenths. Example 34567: exponent 4, 3.4567
	/// rounds to 3, result 4.3. A leading part of 9.5 or more rounds to 10 and carries, e.g. 96000
	/// gives 4 + 1.0 = 5.0. Zero or negative input gives 0.
	/// </summary>
	private float CalculateSiegeAttack(double number)
    {
		if (number > 0)
        {
			int exponent = (int)System.Math.Log10(number);
			int leadingDigit = Mathf.RoundToInt((float)(number / System.Math.Pow(10, exponent)));

			return exponent + (leadingDigit / 10.0f);
        }

		return 0;
	}
}
