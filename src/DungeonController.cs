/*
 * Runs a dungeon scene. On start it switches data to dungeon mode, spawns the first enemy and
 * shows stage progress. Each frame it turns input into drop collection and tap, weak-point or drag
 * attacks on the current enemy. Enemy callbacks then drive the flow: a dead enemy leads to the
 * next enemy or stage, while a boss kill on the last stage, a lost boss timer or the exit button
 * ends the run. Ending pays crystals in proportion to the stages cleared and returns to the clan
 * scene.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

public class DungeonController : SingletonMonoBehaviour<DungeonController> {
  [SerializeField]
  private InputTrail inputTrail;
  [SerializeField]
  private InputController inputController;
  [SerializeField]
  private WeakPointGenerator weakPointGenerator;

  [Space]

  [SerializeField]
  private UiChatTabs uiChatTabs;
  [SerializeField]
  private UiStageInfoView uiStageInfoView;
  [SerializeField]
  private UiEnemyInfoView uiEnemyInfoView;
  [SerializeField]
  private Text totalDPSText;

  [Space]

  [SerializeField]
  private GameObject bossInscriptionPrefab;
  [SerializeField]
  private GameObject victoryInscriptionPrefab;
  [SerializeField]
  private GameObject fallInscriptionPrefab;
  [SerializeField]
  private GameObject digitFlyPrefab;

  /// <summary>
  /// Seconds since the last drag-attack tick; Update resets it each time it passes the tick
  /// interval.
  /// </summary>
  private float attackFactor;
  /// <summary>
  /// Damage summed from Normal, Critical and WeakPoint hits since the last one-second tick;
  /// UpdateEverySecond displays it and sets it back to zero.
  /// </summary>
  private double totalDPS;

  /// <summary>
  /// Subscribing here and unsubscribing in OnDisable stops the static TimeManager event from
  /// calling a disabled or destroyed controller.
  /// </summary>
  private void OnEnable() {
    TimeManager.onEverySecondUpdate += UpdateEverySecond;
  }

  private void OnDisable() {
    TimeManager.onEverySecondUpdate -= UpdateEverySecond;
  }

  private void UpdateEverySecond() {
    totalDPSText.text = totalDPS.ToDecimalDisplay();
    totalDPS = 0;
  }

  protected override void Awake() {
    base.Awake();

    if (SceneController.Instance == null) {
      CryptoController.ApplyPrefsCryptoKey();
    }
  }

  private void Start() {
    // Dungeon mode is set before anything reads StageManager; GenerateEnemy casts it to
    // DungeonStageManager, and that cast throws if it is another type.
    SingletonResources<DataCenter>.Instance.UpdateData(E_GameMode.Dungeon);
    SingletonMonoBehaviour<ObjectManager>.Instance.Init(E_GameMode.Dungeon);

    inputTrail.SetStage(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage);

    uiChatTabs.Init();
    SingletonMonoBehaviour<ChatController>.Instance.Init();

    GenerateEnemy();
    // Shows progress as current over total, e.g. "3/10".
    uiStageInfoView.SetStage(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage + "/" + SingletonScriptableObject<GameConfig>.Instance.dungeonStageCount);

    SingletonMonoBehaviour<AudioManager>.Instance.PlayMusic("Music/Main", true, 0.0f);
  }

  private void Update() {
    if (inputController.IsPress) {
      // A zero direction makes RaycastAll return every 2D collider that overlaps the press point.
      RaycastHit2D[] hits = Physics2D.RaycastAll(inputController.WorldPosition, Vector2.zero);
      for (int i = 0; i < hits.Length; i++) {
        // Drops are collected on any press, not only taps; a floating number appears only when
        // Collect returns true.
        if (hits[i].collider.CompareTag("Drop")) {
          Drop drop = hits[i].collider.GetComponent<Drop>();
          if (drop.Collect()) {
            ShowDigitFly(drop.Value.ToDecimalDisplay(), drop.transform.position, SingletonScriptableObject<GameConfig>.Instance.GetDropColor(drop.Currency));
          }
        }
      }

      // Only the first hit decides the tap: a weak point gives a weak-point attack, while anything
      // else (including a drop) or no hit gives a normal tap attack.
      if (inputController.IsTap) {
        if (hits.Length > 0) {
          if (hits[0].collider.CompareTag("WeakPoint")) {
            WeakPointAttack();
          } else {
            TapAttack();
          }
        } else {
          TapAttack();
        }
      }
    }

    // Drag attacks are rate-limited: with slashAttackMax 10 the interval is 0.1 s, so a held drag
    // gives about ten TapAttacks a second. The timer also runs when not dragging, so the first
    // drag hit can land anywhere within one interval.
    attackFactor += Time.deltaTime;
    if (attackFactor > 1.0f / (int)SingletonScriptableObject<GameConfig>.Instance.slashAttackMax) {
      attackFactor = 0.0f;
      if (inputController.IsDrag) {
        TapAttack();
      }
    }
  }

  private void TapAttack() {
    E_AttackType attackType = E_AttackType.Normal;

    // The random modifier is both the crit test and the multiplier: 2.5 on 100 hero damage deals
    // 250 as Critical, while exactly 1.0 stays Normal.
    float criticalDamageModifierRandom = SingletonResources<DataCenter>.Instance.CriticalDamageModifierRandom;
    if (criticalDamageModifierRandom > 1.0f) {
      attackType = E_AttackType.Critical;
    }

    SingletonResources<DataCenter>.Instance.CurrentEnemy.Attacked(SingletonResources<DataCenter>.Instance.CurrentHeroDamage * criticalDamageModifierRandom, attackType);
    SingletonMonoBehaviour<ObjectManager>.Instance.Hero.PlayAttack();
  }

  /// <summary>
  /// Uses the hero's weak-point damage instead of tap damage, scales it by a fresh random modifier,
  /// and always reports WeakPoint whatever that modifier is.
  /// </summary>
  private void WeakPointAttack() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/WeakPointAttack");

    weakPointGenerator.HideWeakPoint();
    SingletonResources<DataCenter>.Instance.CurrentEnemy.Attacked(SingletonResources<DataCenter>.Instance.HeroData.WeakPointDamage * SingletonResources<DataCenter>.Instance.CriticalDamageModifierRandom, E_AttackType.WeakPoint);
  }

  private void EndDungeon() {
    // Input is turned off first, so no further attacks land while the reward window or the scene
    // load is pending.
    inputController.IsEnabled = false;

    Dungeon currentDungeon = SingletonResources<DataCenter>.Instance.DungeonManager.CurrentDungeon;

    // CurrentStage is the stage being fought, so one less is the number cleared. On a final boss
    // kill NextStage runs first: with 10 stages, clearing all of them gives stage 10.
    int stage = SingletonResources<DataCenter>.Instance.StageManager.CurrentStage - 1;
    if (stage > 0) {
      // Division comes before the multiply: reward 1000 over 10 stages with 4 cleared gives
      // 1000/10*4 = 400. A reward smaller than the stage count makes each stage's share 0.
      int reward = (int)currentDungeon.reward / (int)SingletonScriptableObject<GameConfig>.Instance.dungeonStageCount * stage;
      SingletonResources<DataCenter>.Instance.Crystals += reward;
      PlayerPrefs.Save();

      DungeonRewardWindow dungeonRewardWindow = WindowManager.Instance.GetWindow<DungeonRewardWindow>();
      // The scene changes only when the player presses the window's get button.
      dungeonRewardWindow.onClickGetButton = () => {
        SceneController.Instance.LoadScene("Scenes/ClanScene");
      };
      dungeonRewardWindow.Show(stage, reward, true);
    } else {
      SceneController.Instance.LoadScene("Scenes/ClanScene");
    }
  }

  private void GenerateEnemy() {
    // The dungeon stage is turned into an enemy stage inside the current dungeon's min–max range.
    Enemy enemy = SingletonResources<DataCenter>.Instance.GenerateEnemy(((DungeonStageManager)SingletonResources<DataCenter>.Instance.StageManager).GetEnemyStage());
    // All callbacks are set before Show, so no event that Show raises is missed.
    enemy.onShow = OnEnemyShow;
    enemy.onAttacked = OnEnemyAttacked;
    enemy.onBossTimerUpdate = OnBossTimerUpdate;
    enemy.onBossTimerComplete = OnBossTimerComplete;
    enemy.onDead = OnEnemyDead;
    enemy.onHide = OnEnemyHide;
    enemy.Show();

    // Bosses get an inscription and the pause button; regular enemies hide the boss button.
    if (enemy.EnemyType == E_EnemyType.Boss) {
      ObjectPool.Spawn(bossInscriptionPrefab, SingletonScriptableObject<GameConfig>.Instance.inscriptionPosition);
      uiStageInfoView.ShowPauseBossButton();
    } else {
      uiStageInfoView.HideBossButton();
    }

    uiStageInfoView.SetEnemy(SingletonResources<DataCenter>.Instance.StageManager.CurrentEnemyNumber, SingletonResources<DataCenter>.Instance.StageManager.EnemyCountInStage);
    uiEnemyInfoView.SetName(enemy.Name);
    uiEnemyInfoView.SetHp(enemy.Hp, enemy.TotalHp);
    uiEnemyInfoView.HideTimer();
  }

  private void OnEnemyShow() {
    // Bosses also get the show sound, weak-point spawning and the timer display.
    if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyType == E_EnemyType.Boss) {
      SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/BossShow");
      weakPointGenerator.StartGenerate();
      uiEnemyInfoView.ShowTimer();
    }

    uiEnemyInfoView.Show();
  }

  private void OnEnemyAttacked(double damage, E_AttackType attackType) {
    // Numbers fly from the hero position: Normal hits use the damage color, Critical and WeakPoint
    // the critical color. Any other attack type adds nothing to totalDPS and shows no number, but
    // the HP bar below still updates.
    if (attackType == E_AttackType.Normal) {
      totalDPS += damage;
      ShowDigitFly(damage.ToDecimalDisplay(), SingletonScriptableObject<GameConfig>.Instance.digitHeroPosition, SingletonScriptableObject<GameConfig>.Instance.digitDamageColor, true);
    } else if (attackType == E_AttackType.Critical || attackType == E_AttackType.WeakPoint) {
      totalDPS += damage;
      ShowDigitFly(damage.ToDecimalDisplay(), SingletonScriptableObject<GameConfig>.Instance.digitHeroPosition, SingletonScriptableObject<GameConfig>.Instance.digitCriticalColor, true);
    }

    uiEnemyInfoView.SetHp(SingletonResources<DataCenter>.Instance.CurrentEnemy.Hp, SingletonResources<DataCenter>.Instance.CurrentEnemy.TotalHp);
  }

  private void OnBossTimerUpdate(float time, float duration) {
    uiEnemyInfoView.SetTime(time, duration);
    uiStageInfoView.SetBossTime(time);
  }

  /// <summary>
  /// When the boss timer runs out, the boss counts as not killed.
  /// </summary>
  private void OnBossTimerComplete() {
    FailToKillBoss();
  }

  private void OnEnemyDead() {
    // Weak points stop as soon as the enemy dies; moving on waits for OnEnemyHide.
    weakPointGenerator.StopGenerate();

    Enemy enemy = SingletonResources<DataCenter>.Instance.CurrentEnemy;
    uiEnemyInfoView.Hide();

    if (enemy.EnemyType == E_EnemyType.Boss) {
      SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/BossDead");
    }
  }

  private void OnEnemyHide() {
    // Decides what follows once an enemy leaves the screen. A dead boss advances the stage, then
    // ends the run on the last stage or spawns the next enemy. A dead regular enemy increases the
    // enemy number. An enemy hidden while alive is replaced. With 10 stages, killing the stage-10
    // boss moves CurrentStage to 11 and calls EndDungeon, which pays for 10 stages.
    weakPointGenerator.StopGenerate();

    if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyStatus == E_EnemyStatus.Dead) {
      if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyType == E_EnemyType.Boss) {
        if (SingletonResources<DataCenter>.Instance.StageManager.CurrentStage >= SingletonScriptableObject<GameConfig>.Instance.dungeonStageCount) {
          NextStage();
          EndDungeon();
        } else {
          NextStage();
          GenerateEnemy();
        }
      } else {
        // DungeonStageManager reads this value back capped at EnemyCountInStage + 1.
        SingletonResources<DataCenter>.Instance.StageManager.CurrentEnemyNumber++;
        GenerateEnemy();
      }
    } else {
      GenerateEnemy();
    }
  }

  private void FailToKillBoss() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/BossFail");
    ObjectPool.Spawn(fallInscriptionPrefab, SingletonScriptableObject<GameConfig>.Instance.inscriptionPosition);

    // A continue by ad is offered only while used continues are below dungeonAdsMax and an ad is
    // ready; otherwise the run ends at once. AdsUsedCount is static, so loading this scene does
    // not reset it.
    if (DungeonManager.AdsUsedCount < SingletonScriptableObject<GameConfig>.Instance.dungeonAdsMax && SingletonMonoBehaviour<AdsController>.Instance.IsReady()) {
      MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
      // The game pauses only after the prompt finishes appearing. Cancel restores timeScale at
      // once; OK leaves it at 0 until the ad callback runs.
      messageWindow.onEndShowAnimation = () => {
        Time.timeScale = 0.0f;
      };
      messageWindow.onClickCancelButton = () => {
        Time.timeScale = 1.0f;
        messageWindow.Hide(true);
        EndDungeon();
      };
      messageWindow.onClickOkButton = () => {
        messageWindow.Hide(true);

        // A completed ad uses one continue and restarts the same boss's timer; a failed ad ends
        // the run.
        Action<bool> onComplete = delegate(bool value) {
          if (value) {
            Time.timeScale = 1.0f;
            DungeonManager.AdsUsedCount++;
            SingletonResources<DataCenter>.Instance.CurrentEnemy.BossTimerRestart();
          } else {
            Time.timeScale = 1.0f;
            EndDungeon();
          }
        };
        SingletonMonoBehaviour<AdsController>.Instance.ShowVideo(onComplete);
      };
      // Shows the continues left, e.g. dungeonAdsMax 3 with 1 used shows 2.
      messageWindow.Show(string.Format(Localization.Instance.Get("msg_dungeon_ads"), (int)SingletonScriptableObject<GameConfig>.Instance.dungeonAdsMax - DungeonManager.AdsUsedCount), true);
    } else {
      EndDungeon();
    }
  }

  private void NextStage() {
    SingletonResources<DataCenter>.Instance.StageManager.NextStage();
    uiStageInfoView.SetStage(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage + "/" + SingletonScriptableObject<GameConfig>.Instance.dungeonStageCount);
  }

  /// <summary>
  /// Takes a pooled text object and plays it from fromPosition; isScatter is passed straight to
  /// TextFly.Play.
  /// </summary>
  public void ShowDigitFly(string text, Vector3 fromPosition, Color color, bool isScatter = false) {
    TextFly textFly = ObjectPool.Spawn(digitFlyPrefab).GetComponent<TextFly>();
    textFly.Play(text, fromPosition, color, isScatter);
  }

  /// <summary>
  /// Asks for confirmation; OK ends the run early and still pays for the stages already cleared.
  /// </summary>
  public void OnClickExitButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");

    MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>(); 
    messageWindow.onClickOkButton = () => {
      messageWindow.Hide(true);
      EndDungeon();
    };
    messageWindow.onClickCancelButton = () => {
      messageWindow.Hide(true);
    };
    messageWindow.Show(Localization.Instance.Get("msg_dungeon_exit"), true);
  }
}
