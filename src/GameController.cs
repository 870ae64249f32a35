using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour {
  public static event Action<double> onTotalDPSUpdated;
  public static event Action<double> onGoldChanged;
  public static event Action<long> onCrystalsChanged;
  public static event Action<long> onFragmentsChanged;
  public static event Action<int> onEventPointChanged;
  public static event Action<int> onStageChanged;
  public static event Action<int> onSupporterDead;
  public static event Action<int> onSupporterRecover;
  public static event Action<int> onUseActiveSkill;
  public static event Action<int> onBuyArtifact;
  public static event Action<int> onSellArtifact;
  public static event Action<int> onCollectAchievementReward;
  public static event Action<int> onCollectStoreItem;
  public static event Action onFailToKillBoss;

  public static GameController Instance { get; private set; }

  public WeakPointGenerator WeakPointGenerator {
    get {
      return weakPointGenerator;
    }
  }

  public InputController InputController {
    get {
      return inputController;
    }
  }

  public InputTrail InputTrail {
    get {
      return inputTrail;
    }
  }

  [SerializeField]
	InputTrail inputTrail;
  [SerializeField]
	InputController inputController;
  [SerializeField]
	WeakPointGenerator weakPointGenerator;
	[SerializeField]
	GameObject bulletPrefab;
  [SerializeField]
	GameObject bossInscriptionPrefab;
  [SerializeField]
	GameObject victoryInscriptionPrefab;
  [SerializeField]
	GameObject fallInscriptionPrefab;

  Coroutine networkProcessCoroutine;

	void OnEnable () {
    Instance = this;
    TimeManager.onEverySecondUpdate += UpdateEverySecond;

    PurchaseHandler.onPurchaseFailed += OnPurchaseFailed;
    PurchaseHandler.onPurchaseComplete += OnPurchaseComplete;
    PurchaseHandler.onTransactionsRestored += OnTransactionsRestored;

    EventManager.onEventStatusChanged += OnEventStatusChanged;

    SiegeManager.onSiegeStatusChanged += OnSiegeStatusChanged;

    CheatController.onCheatDetection += OnCheatDetection;

    TutorialController.onStepChanged += OnTutorialStepComplete;

    ActiveSkillsSubscribe ();
	}

	void OnDisable () {
    // The static instance is cleared on disable so no other code calls a controller that is no
    // longer active.
    Instance = null;

    TimeManager.onEverySecondUpdate -= UpdateEverySecond;

    PurchaseHandler.onPurchaseFailed -= OnPurchaseFailed;
    PurchaseHandler.onPurchaseComplete -= OnPurchaseComplete;
    PurchaseHandler.onTransactionsRestored -= OnTransactionsRestored;

    EventManager.onEventStatusChanged -= OnEventStatusChanged;

    SiegeManager.onSiegeStatusChanged -= OnSiegeStatusChanged;

    CheatController.onCheatDetection -= OnCheatDetection;

    TutorialController.onStepChanged -= OnTutorialStepComplete;

    ActiveSkillsUnsubscribe ();
  }

  void OnTutorialStepComplete (int value) {
    // At tutorial step 10 the network loop is restarted to do the work it skipped during the
    // tutorial.
    if (TutorialController.Step == TutorialController.BUTTONS_SHOW_STEP) {
      // Сброс корутины запросов к серверу
      if (networkProcessCoroutine != null) {
        StopCoroutine (networkProcessCoroutine);
      }

      networkProcessCoroutine = StartCoroutine (NetworkProcess ());
    }
  }

  void OnPurchaseFailed (Product product, PurchaseFailureReason purchaseFailureReason) {
    WindowManager.Instance.GetWindow<LoadingWindow> ().Hide (false);
  }

  void OnPurchaseComplete (PurchaseEventArgs args) {
    StoreItem storeItem = SingletonResources<DataCenter>.Instance.StoreItemManager.GetByPoductId (args.purchasedProduct.definition.id);  
   
    // The reward is given only after the server accepts the transaction.
    NetworkController.Instance.SetTransaction (
      Config.STORE_TYPE, args.purchasedProduct.transactionID, storeItem.productId, (int)storeItem.price, args.purchasedProduct.receipt,
    delegate {
      Debug.Log ("Purchasing OK!!! " + storeItem.productId);

      // Скрыть окно загрузки
      WindowManager.Instance.GetWindow<LoadingWindow> ().Hide (false);
      
      // Выдача награды
      CollectStoreItem (storeItem.id);

      // GameAnalytics, отправка информации о покупке в социальную сеть
      GameAnalyticsSDK.GameAnalytics.NewBusinessEventGooglePlay(
        args.purchasedProduct.metadata.isoCurrencyCode,
        decimal.ToInt32(args.purchasedProduct.metadata.localizedPrice * 100),
        "product",
        args.purchasedProduct.definition.id,
        "Store",
        args.purchasedProduct.receipt,
        null);
    }, 
    delegate (int code, string message) {
      Debug.Log ("Error: " + message + " code: " + code);

      WindowManager.Instance.GetWindow<LoadingWindow> ().Hide (false);
      
      // Отображение окна ошибки
      MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
      messageWindow.onClickOkButton = () => {
        messageWindow.Hide (true);
      };

      messageWindow.Show (Localization.Instance.Get("error_" + code), true);
    });
  }

  void OnTransactionsRestored (bool value) {
    WindowManager.Instance.GetWindow<LoadingWindow> ().Hide (false);
  }

  void OnEventStatusChanged (E_EventStatus eventStatus) {
    if (eventStatus == E_EventStatus.End) {
      StartCoroutine (EndEventProcess ());
    }

    InterfaceController.Instance.EventButton.ApplyStatus (eventStatus);
  }

  void OnSiegeStatusChanged (E_SiegeStatus siegeStatus) {
    Debug.Log ("OnSiegeStatusChanged " + siegeStatus);

    if (siegeStatus == E_SiegeStatus.End) {
      StartCoroutine (EndSiegeProcess ());
    }

    InterfaceController.Instance.SiegeButton.ApplyStatus (siegeStatus);
  }

  void OnCheatDetection () {
    // Отменить эвент
    SingletonResources<DataCenter>.Instance.EventManager.SetEvent (null);

    // Сброс всех окон
    WindowManager.Instance.HideAllWindows ();

    // Скрыть кнопку эвента
    InterfaceController.Instance.EventButton.Hide ();
  }

  void OnApplicationPause (bool isPause) {
    if (!isPause) {
      // Проверка награды авторизованного игрока
      if (DataCenter.OfflineBonusGold == 0) {
        DataCenter.IsCheckOfflineBonus = false;
      }

      // Если реклама загрузилась
      if (AdsController.IsShowAds && onApplicationPauseCount % 2 == 0 && AdsController.Instance.IsAvailablePauseAds) {
        // Покасать pause акцию
        AdsController.Instance.ShowInterstitial ();
      }
      else {
        // Увеличить счетчик запусков
        onApplicationPauseCount++;

        AdsController.Instance.IsAvailablePauseAds = true;
      }
    }
    else {
      // Сохранить кэш
      PlayerPrefs.Save ();
    }
  }

	// Объявление переменных и компонент
  private int onApplicationPauseCount;

  private float supporterFactor;
  private float supporterSoundFactor;
  private float attackFactor;

  private double goldChangedValue;
  private long crystalsChangedValue;
  private long fragmentsChangedValue;

  private double totalDPS;

  private int locationID;
	
	// Инициализация переменных и компонент
	void Awake () {
    Instance = this;

    // Инициализация ключа шифрования при старте игры
    if (SceneController.Instance == null) {
      CryptoController.ApplyPrefsCryptoKey ();
    }

    // Таймер времени
    TimeManager.Instance.Init ();
	}

	// Первоначальная загрузка данных
	void Start () {
		// Обновление данных
    DataCenter.Instance.UpdateData (E_GameMode.Normal);

		// Инициализация пула объектов
		ObjectManager.Instance.Init (E_GameMode.Normal);

    // Инициализация начального положения локации
    inputTrail.SetStage (SingletonResources<DataCenter>.Instance.StageManager.CurrentStage);	

    // Инициализация Chat контроллера
    ChatController.Instance.Init ();

    // Начислить награду за время в офлаине
    if (SingletonResources<DataCenter>.Instance.CachedGold > 0) {
      ChangeGold (SingletonResources<DataCenter>.Instance.CachedGold);
    }

    // Начислить кристаллы
    if (SingletonResources<DataCenter>.Instance.CachedCrystals > 0) {
      ChangeCrystals (SingletonResources<DataCenter>.Instance.CachedCrystals);
    }

    // Начислить фрагменты
    if (SingletonResources<DataCenter>.Instance.CachedFragments > 0) {
      ChangeFragments (SingletonResources<DataCenter>.Instance.CachedFragments);
    }

    // Начислить лайки
    if (SingletonResources<DataCenter>.Instance.CachedLikes > 0) {
      ChangeLike (SingletonResources<DataCenter>.Instance.CachedLikes);
    }

    // Если игрок вернулся из режима TimeTravelling
    if (SingletonResources<DataCenter>.Instance.IsTimeTravelling) {
      // Обнулить голду
      SingletonResources<DataCenter>.Instance.Gold = 0;

      // Если есть potion, то использовать его
      if (SingletonResources<DataCenter>.Instance.TimeTravelPotion > 0) {
        // A potion is used if there is one. The time-travel reward is paid either way.
        SingletonResources<DataCenter>.Instance.TimeTravelPotion--;
      }

      // Начислить время путешествие во времени
      DropFragments (SingletonResources<DataCenter>.Instance.TimeTravelBonus);

      // The flag is cleared straight after the payout so a second Start does not give the reward
      // again.
      SingletonResources<DataCenter>.Instance.IsTimeTravelling = false;

      // Дополнительная награда за TimeTravelling, награда рассчитывается на стадию найденную в артефактах Future.
      // Если в артефактах не указан стадия, то бонуса не будет.
      int modifierStage = Mathf.CeilToInt ((float)SingletonResources<DataCenter>.Instance.ArtifactManager.GoldTimeTravelModifier);
      // Values below 1 round to no stage, which means no extra gold.
      if (modifierStage >= 1) {
        // Получить голду для выбранной стадии
        double gold = SingletonResources<DataCenter>.Instance.TotalStageMonsterGold (modifierStage);

		    DropGold (gold, UnityEngine.Random.Range (8, 14));
      }
      
      // Запись статистики
      Statistics.TimeTravelCount++;
      
      // Проверка достижения
      SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress (9, Statistics.TimeTravelCount);
      
      // Сохранить кэш
      PlayerPrefs.Save ();

      // GameAnalytics, отправка ивента об использовании активного скила
      GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("useTimeTravel");
    }

    // Инициализация уведомлений
    NoticeController.Instance.Init ();

    // Инициализация UI
		InterfaceController.Instance.Init ();

    // Инициализировать объекты с учетом полученных эффектов из ранее используемых активных скилов
    foreach (ActiveSkill activeSkill in SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills) {
      // Skills still running from before are put back with resume = true. This keeps their stored
      // power and does not count them as new uses.
      if (activeSkill.Status == E_ActiveSkillStatus.Executing) {
        UseActiveSkill (activeSkill.id, activeSkill.IsUseRobot, true);
      }
    }

		// Генерация первого противника
		GenerateEnemy ();

    // Отображение информации о стадии
    InterfaceController.Instance.StageInfoView.SetStage (SingletonResources<DataCenter>.Instance.StageManager.CurrentStage);

    // Иницализировать покупки
    if (!PurchaseHandler.Instance.IsInitialized ()) {
      PurchaseHandler.Instance.InitializePurchasing ();
    }

    // Инициализация рекламы
    AdsController.Instance.Init ("YOUR_ADS_APP_KEY");

    // Play Music
    AudioManager.Instance.PlayMusic ("Music/Main", true, 0);

    // Сброс корутины запросов к серверу
    if (networkProcessCoroutine != null) {
      StopCoroutine (networkProcessCoroutine);
    }

    // Старт корутины запросов к серверу
    networkProcessCoroutine = StartCoroutine (NetworkProcess ());

    // Запуск первого цикла сообщения
    UpdateEverySecond ();
	}

  // Обработка ввода и атак
  void Update () {
    // This timer only grows here and is reset in SupporterAttack, which limits supporter attack
    // sounds to one every 0.2 s.
    supporterSoundFactor += Time.deltaTime;

    if (inputController.IsPress) {
      // A ray of zero length at the press point returns every 2D collider under the finger, so
      // drops and targets are hit-tested together.
      RaycastHit2D[] hits = Physics2D.RaycastAll (inputController.WorldPosition, Vector2.zero);

      // Сбор выпавших предметов
      for (int i = 0; i < hits.Length; i++) {
        if (hits[i].collider.CompareTag ("Drop")) {
          Drop drop = hits[i].collider.GetComponent<Drop> ();
          // Collect reports whether this call actually picked the drop up. The floating number
          // appears only then, so a held press does not repeat it.
          if (drop.Collect ()) {
            InterfaceController.Instance.ShowDigitFly (SystemExtensions.ToDecimalDisplay (drop.Value), drop.transform.position, SingletonScriptableObject<GameConfig>.Instance.GetDropColor (drop.Currency), false);
          }
        }
      }

      // Обработка тапа
      if (inputController.IsTap) {
        // Only the first hit decides what a tap does. A weak point or robot under another collider
        // is missed if that collider comes first in the results.
        if (hits.Length > 0) {
          if (hits[0].collider.CompareTag ("WeakPoint")) {
            WeakPointAttack ();
          }
          else if (hits[0].collider.CompareTag ("Robot")) {
            ClickRobot ();
          }
          else {
            TapAttack ();
          }
        }
        else {
          TapAttack ();
        }
      }
    }

    attackFactor += Time.deltaTime;
    // Slash and turret attacks share one timer, limited to slashAttackMax per second. With a value
    // of 10, at most one of each happens every 0.1 s, whatever the frame rate.
    if (attackFactor > 1f / (int)SingletonScriptableObject<GameConfig>.Instance.slashAttackMax) {
      // The timer is reset to zero rather than reduced by the interval, so leftover time is
      // dropped and the real rate can be a little lower than slashAttackMax.
      attackFactor = 0f;

      // Атака при скольжении
      if (inputController.IsDrag) {
        TapAttack ();
      }

      // Атака турели
      if (ObjectManager.Instance.Turret.IsAttak) {
        TurretAttack ();
      }
    }
  }

  // Сообщить об изменении валют раз в 30 кадров
  void LateUpdate () {
    // The events fire on frames whose number is a multiple of 30, so up to 29 frames of currency
    // changes are added together first.
    if (Time.frameCount % 30 != 0) {
      return;
    }

    // The accumulated amount is cleared only when someone listens. With no subscriber it keeps
    // growing until one subscribes and then gets the whole sum at once.
    if (goldChangedValue != 0 && onGoldChanged != null) {
      // The pickup sound plays only for gains. Negative amounts never reach the batch, because the
      // Change methods report them directly.
      if (goldChangedValue > 0) {
        AudioManager.Instance.PlaySound ("Sounds/GoldCollect");
      }

      onGoldChanged (goldChangedValue);
      goldChangedValue = 0;
    }

    if (crystalsChangedValue != 0 && onCrystalsChanged != null) {
      if (crystalsChangedValue > 0) {
        AudioManager.Instance.PlaySound ("Sounds/CrystalsCollect");
      }

      onCrystalsChanged (crystalsChangedValue);
      crystalsChangedValue = 0;
    }

    if (fragmentsChangedValue != 0 && onFragmentsChanged != null) {
      if (fragmentsChangedValue > 0) {
        AudioManager.Instance.PlaySound ("Sounds/FragmentsCollect");
      }

      onFragmentsChanged (fragmentsChangedValue);
      fragmentsChangedValue = 0;
    }
  }

  // Процесс по передачи запросов на сервер
  IEnumerator NetworkProcess () {
    // Проверить наличие времени
    yield return CheatController.Instance.CheckTime ();

    // Первые запуск игры
    // Not when the loop restarts at step 10: the tutorial's last step is still running.
    if (!TutorialController.IsComplete && TutorialController.Step < TutorialController.BUTTONS_SHOW_STEP) {
      // Инициализировать туториал
      TutorialController.Instance.Init ();

      // A tutorial saved past its last resumable step is marked complete by Init, and the sync
      // goes on; otherwise it restarts when the tutorial reaches step 10.
      if (!TutorialController.IsComplete) {
        yield break;
      }
    }

    // Найдено кристаллов больше допустимого, а значит точно скрыта накрутка кристаллов
    if (SingletonResources<DataCenter>.Instance.Crystals > (int)SingletonScriptableObject<GameConfig>.Instance.crystalsAmount && !CheatController.IsCheat) {
      // Присвоить статус вирус
      CheatController.IsCheat = true;
      CheatController.ObscuredCheatCount = 1;

      Debug.Log ("HAHAHA CHEATER");

      // Записать на сервер статус virus
      yield return QuerySetCheatUser ();
    }

    // Проверить был ли он помечен кем то как накрученый
    yield return QueryGetCheatUser ();

    // Если не накрученый тогда начислить бонус если получена
    if (!CheatController.IsCheat) {
      // Получить игровые подарки
      yield return ReceivingLimitedRewards ();

      // Если игрок авторизован в ВК или Facebook
      if (!string.IsNullOrEmpty (User.SocialToken)) {
        // Сохранить прогресс
        yield return RequestSaveProgress ();

        // Получить активную осаду
        yield return ReceivingCurrentSiege ();

        // Получить информацию касательно клана
        yield return ReceivingClanMember ();

        // Если игрок состоит в клане
        if (ClanManager.Instance.ClanMember != null) {
          // Получить подарок от лидера клана
          yield return ReceivingClanGift ();

          // Получить награду за осаду
          yield return ReceivingSiegeReward ();
        }

        // Получить подарки игрового уровня
        yield return ReceivingNetworkGifts ();

        // Получить награду за эвенты
        yield return ReceivingEventRewards ();

        // Начислить Gain Points для поддержек
        if (SingletonResources<DataCenter>.Instance.CachedGainPoint > 0) {
          yield return DistributeGainPoint ();
        }
      }

      // Получить активный эвент
      yield return ReceivingCurrentEvent ();
    }

    while (true) {
      // Проверить пользователя на обман
      if (CheatController.IsCheat && !CheatController.IsSync) {
        // Записать на сервер статус virus
        yield return QuerySetCheatUser ();
      }
      // Проверка синхронизации очков эвента
      else if (SingletonResources<DataCenter>.Instance.EventManager.CheckSyncScore ()) {
        // Установить новое количество Score для текущего эвента         
        yield return QuerySetEventScore (SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Id, SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Score);
      }
      // Проверка синхронизации максимально пройденной стадии
      else if (Statistics.IsSyncHighestStage == false) {
        // Установить новую наибольшую пройденую стадию
        yield return QuerySetHighStage (Statistics.HighestStage);
      }

      // Ждать секунд до следущего запроса
      yield return new WaitForSeconds (SingletonScriptableObject<GameConfig>.Instance.networkUpdateTime);
    }
  }

  IEnumerator RequestSaveProgress () {
    UnityWebRequest request = NetworkController.Instance.SetProgress (DataCenter.Instance.GetProgress ());

    // These coroutines wait for the request to finish, then one more frame so the callbacks have
    // run before the result is read.
    while (!request.isDone) {
      yield return null;
    }

    yield return null;
  }

  IEnumerator EndSiegeProcess () {
    while (true) {
      Response.Siege responseSiege = null;

      // Отправка запроса на получение текущей осады(UnityRequest не подходит для этого запроса, т.к. потребуется нативный плагин для тоже самое делать и в браузерной версии)
      UnityWebRequest query = NetworkController.Instance.ClansMembersSiegeGetCurrent (delegate (Response.Siege value) {
        if (value != null && value.id > 0) {
          responseSiege = value;
        }
      });

      while (!query.isDone) {
        yield return null;
      }

      yield return null;

      // This polls every 30 s until the server's current siege differs from the one that ended.
      // Then the network loop restarts to pick up the new siege.
      if (responseSiege == null || responseSiege.id != SingletonResources<DataCenter>.Instance.SiegeManager.Siege.Id) {
        break;
      }

      // Ждать 30 секунд до следущего запроса
      yield return new WaitForSeconds (30f);
    }

    // Сброс корутины запросов к серверу
    if (networkProcessCoroutine != null) {
      StopCoroutine (networkProcessCoroutine);
    }

    // Старт корутины запросов к серверу
    networkProcessCoroutine = StartCoroutine (NetworkProcess ());
  }

  IEnumerator EndEventProcess () {
    // Get current event update
    while (true) {
      Response.Event responseEvent = null;

      UnityWebRequest getCurrentEvent = NetworkController.Instance.GetCurrentEvent (delegate (Response.Event value) {
        if (value != null && value.event_id > 0) {
          responseEvent = value;
        }
      });

      while (!getCurrentEvent.isDone) {
        yield return null;
      }

      yield return null;

      // This polls every 30 s until the server reports a different or missing event. Then the
      // network loop restarts.
      if (responseEvent == null || responseEvent.event_id != SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Id) {
        break;
      }
      else {
        yield return new WaitForSeconds (30f);
      }
    }

    // Сброс корутины запросов к серверу
    if (networkProcessCoroutine != null) {
      StopCoroutine (networkProcessCoroutine);
    }

    // Старт корутины запросов к серверу
    networkProcessCoroutine = StartCoroutine (NetworkProcess ());
  }

  IEnumerator ReceivingClanMember () {
    UnityWebRequest unityWebRequest = NetworkController.Instance.ClansMembersGetClan (delegate (Response.ClansMembersGetClanData value) {
      // Если игрок состоит в клане
      if (value.clan.id > 0) {
        ClanManager.Instance.IsOwner = value.is_owner;
        ClanManager.Instance.SetClanMember (value.clan);
        
        // Если у клана есть здание
        if (value.clan.building_id > 0) {
          // Обновить параметры
          SingletonResources<DataCenter>.Instance.BuildingManager.UpdateParams (value.clan.building_id);
            
          // Пройтись по эффектам
          foreach (Effect effect in SingletonResources<DataCenter>.Instance.BuildingManager.OwnedBuilding.buildingInfo.effects) {
            // Обновить данные связанные с этим эффектом
            SingletonResources<DataCenter>.Instance.UpdateData (effect.type);
          }
        }
      }
      else {
        ClanManager.Instance.IsOwner = false;
        ClanManager.Instance.SetClanMember (null);
      }
    });

    while (!unityWebRequest.isDone) {
      yield return null;
    }

    yield return null;
  }

  IEnumerator ReceivingCurrentSiege () {
    // Отправка запроса на получение текущей осады(UnityRequest не подходит для этого запроса, т.к. потребуется нативный плагин для тоже самое делать и в браузерной версии)
    UnityWebRequest unityWebRequest = NetworkController.Instance.ClansMembersSiegeGetCurrent (delegate (Response.Siege value) {
      // Получить конфиг осаду
      if (value != null && value.id > 0) {
        SingletonResources<DataCenter>.Instance.SiegeManager.SetSiege (new Siege (value));
      }
      else {
        SingletonResources<DataCenter>.Instance.SiegeManager.SetSiege (null);
      }
    });

    while (!unityWebRequest.isDone) {
      yield return null;
    }

    yield return null;

    Debug.Log (SingletonResources<DataCenter>.Instance.SiegeManager.Siege);

    // Если осада идет и игрок является членом клана,тогда отображаем кнопку осады
    if (SingletonResources<DataCenter>.Instance.SiegeManager.CheckIsJoin () && SingletonResources<DataCenter>.Instance.SiegeManager.Siege.Status != E_SiegeStatus.End) {
      InterfaceController.Instance.SiegeButton.Show ();
      InterfaceController.Instance.SiegeButton.ApplyStatus (SingletonResources<DataCenter>.Instance.SiegeManager.Siege.Status);
    }
    else {
      // Скрываем кнопку осада
      InterfaceController.Instance.SiegeButton.Hide ();
    }

    yield return null;
  }

  IEnumerator ReceivingSiegeReward () {
    // Отправка запроса на проверку выиграл ли клан в последнее осаде
    Response.SiegeResultData responseSiegeResultData = null;

    UnityWebRequest query = NetworkController.Instance.ClansMembersSiegeGetResult (delegate (Response.SiegeResultData value) {
      responseSiegeResultData = value;
    });

    while (!query.isDone) {
      yield return null;
    }

    yield return null;

    // Проверка на то, что есть запись о последней осаде
    if (responseSiegeResultData == null || responseSiegeResultData.siege_id == 0) {
      yield break;
    }

    Building building = SingletonResources<DataCenter>.Instance.BuildingManager.GetBuilding (responseSiegeResultData.building_id);
    // The reward type is used as an index into the siege rewards.
    Gift gift = SingletonResources<DataCenter>.Instance.SiegeManager.SiegeRewards[(int)responseSiegeResultData.reward_type];

    // Если это победитель, то показывается окно победы
    if (responseSiegeResultData.reward_type == E_SiegeRewardType.Winner) {
      // Показать окно о победе
      SiegeVictoryWindow siegeVictoryWindow = WindowManager.Instance.GetWindow<SiegeVictoryWindow>();
      siegeVictoryWindow.onClickOkButton = () => {
        siegeVictoryWindow.Hide (true);
      };

      siegeVictoryWindow.Show (building, true);

      while (siegeVictoryWindow.IsShow ()) {
        yield return null;
      }
    }

    // Окно о получении награды за осаду
    GiftChestWindow giftWindow = WindowManager.Instance.GetWindow<GiftChestWindow>();
    giftWindow.onClickGetButton = () => {
      // Показать окно загрузки
      LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
      loadingWindow.Show (false);

      // Вызываем функцию получения награды за клан
      NetworkController.Instance.ClansMembersSiegeGotReward (
        responseSiegeResultData.siege_id, 
        delegate {
          // Проверка на кристаллы больше прочего
          CollectGift (gift);
          
          // Скрыть окно загрузки
          loadingWindow.Hide (false);

          // Скрыть окно и удалить обьект
          giftWindow.Hide (true);
        }, 
        delegate (int code, string message) {
          loadingWindow.Hide (false);

          // Отображение окна ошибки
          MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
          messageWindow.onClickOkButton = () => {
            messageWindow.Hide (true);
          };

          messageWindow.Show (Localization.Instance.Get("error_" + code), true);
        });
    };

    // Показать награду за осаду
    giftWindow.Show (gift, Localization.Instance.Get("msg_siege_gift_" + responseSiegeResultData.reward_type.ToString()), true);

    // The coroutine waits while the window is open, so rewards are shown one after another.
    while (giftWindow.IsShow()) {
      yield return null;
    }

    yield return null;
  }

  IEnumerator ReceivingCurrentEvent () {
    UnityWebRequest getCurrentEvent = NetworkController.Instance.GetCurrentEvent (delegate (Response.Event value) {
      // Получить конфиг события
      if (value != null && value.event_id > 0) {
        SingletonResources<DataCenter>.Instance.EventManager.SetEvent (new MyEvent (value));
      }
      else {
        // Если события нет
        SingletonResources<DataCenter>.Instance.EventManager.SetEvent (null);
      }
    });

    while (!getCurrentEvent.isDone) {
      yield return null;
    }

    yield return null;

    MyEvent currEvent = SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent;
    if (currEvent != null && currEvent.EventStatus != E_EventStatus.End) {
      InterfaceController.Instance.EventButton.Show ();
      InterfaceController.Instance.EventButton.ApplyStatus (currEvent.EventStatus);
    }
    else {
      // Если событие не найдено
      InterfaceController.Instance.EventButton.Hide ();
    }
  }

  IEnumerator ReceivingEventRewards () {
    List<Response.Reward> responseRewards = null;

    UnityWebRequest getEventRewards = NetworkController.Instance.GetEventRewards (delegate (Response.Reward[] value) {
      foreach (Response.Reward reward in value) {
        Debug.LogFormat ("{0} {1}", reward.event_id, reward.rank);
      }
      responseRewards = new List<Response.Reward> (value);
    });

    while (!getEventRewards.isDone) {
      yield return null;
    }

    yield return null;

    if (responseRewards == null) {
      yield break;
    }

    // Пройтись по подаркам
    foreach (Response.Reward responseReward in responseRewards) {
      EventReward eventReward = SingletonResources<DataCenter>.Instance.EventManager.GetEventReward (responseReward.rank);

      // Окно о получении награды за ивент
      EventRewardWindow eventRewardWindow = WindowManager.Instance.GetWindow<EventRewardWindow>();
      eventRewardWindow.onClickGetButton = () => {
        // Показать окно загрузки
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show (false);

        // Вызываем функцию получения награды за ивент
        NetworkController.Instance.GotEventReward (
          responseReward.event_id, 
          delegate {
            // Проверка на добавление кристаллов в счетчик при получении награды за эвент
            CollectGift (eventReward.gifts);
            
            // Скрыть окно загрузки
            loadingWindow.Hide (false);

            // Скрыть окно и удалить обьект
            eventRewardWindow.Hide (true);
          }, 
          delegate (int code, string message) {
            loadingWindow.Hide (false);

            // Отображение окна ошибки
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
            messageWindow.onClickOkButton = () => {
              messageWindow.Hide (true);
            };

            messageWindow.Show (Localization.Instance.Get("error_" + code), true);
          });
      };

      // Показать награду за ивент
      eventRewardWindow.Show (responseReward.rank, eventReward, true);

      // Each reward waits for its window to close before the next one is shown.
      while (eventRewardWindow.IsShow ()) {
        yield return null;
      }
    }
  }

  IEnumerator ReceivingNetworkGifts () {
    // Запрос на получение игровых подарков
    List<Response.Gift> responseGifts = null;

    UnityWebRequest queryGetGifts = NetworkController.Instance.GetGifts (delegate (Response.Gift[] value) {
      foreach (Response.Gift gift in value) {
        Debug.LogFormat ("{0} {1} {2} {3}", gift.id, gift.gift_type, gift.currency, gift.value);
      }

      responseGifts = new List<Response.Gift> (value);
    }, delegate (int code, string message) {
      // Отображение окна ошибки
      MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
      messageWindow.onClickOkButton = () => {
        messageWindow.Hide (false);
      };

      messageWindow.Show (Localization.Instance.Get("error_" + code), false);
    });

    while (!queryGetGifts.isDone) {
      yield return null;
    }

    yield return null;

    if (responseGifts == null) {
      yield break;
    }

    // Пройтись по подаркам
    foreach (Response.Gift responseGift in responseGifts) {
      Gift gift = new Gift (responseGift.currency, responseGift.value);

      // Окно о получении игрового подарка
      GiftWindow giftWindow = WindowManager.Instance.GetWindow<GiftWindow>();
      giftWindow.onClickGetButton = () => {
        // Показать окно загрузки
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show (false);

        // Вызываем функцию получения подарка
        NetworkController.Instance.UseGift (
          responseGift.id, 
          delegate {
            // Проверка на добавление кристаллов в счетчик при получении врят подарка
            CollectGift (gift);
            
            // Скрыть окно загрузки
            loadingWindow.Hide (false);

            // Скрыть окно и удалить обьект
            giftWindow.Hide (true);
          }, 
          delegate (int code, string message) {
            loadingWindow.Hide (false);

            // Отображение окна ошибки
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
            messageWindow.onClickOkButton = () => {
              messageWindow.Hide (true);
            };

            messageWindow.Show (Localization.Instance.Get("error_" + code), true);
          });
      };

      // Показать игровой подарок
      giftWindow.Show (gift, Localization.Instance.Get("response_gift_type_" + (int)responseGift.gift_type), true);

      while (giftWindow.IsShow ()) {
        yield return null;
      }
    }
  }

  IEnumerator ReceivingLimitedRewards () {
    LimitedReward[] limitedRewards = SingletonResources<DataCenter>.Instance.LimitedRewardManager.LimitedRewards;

    List<LimitedReward> bufferLimitedRewards = new List<LimitedReward> ();
    for (int i = 0; i < limitedRewards.Length; i++) {
      // Если награда еще не была получена
      if (limitedRewards[i].IsCollected == false) {
        // Если время получения награды наступило
        if (DateTime.UtcNow.Ticks > limitedRewards[i].startTicks) {
          // Если награда устарела
          if (DateTime.UtcNow.Ticks < limitedRewards[i].endTicks) {
            bufferLimitedRewards.Add (limitedRewards[i]);
          }
        }
      }
    }

    while (bufferLimitedRewards.Count > 0) {
      LimitedReward limitedReward = bufferLimitedRewards[0];

      // Окно о получении награды
      GiftWindow giftWindow = WindowManager.Instance.GetWindow<GiftWindow>();
      giftWindow.onClickGetButton = () => {
        giftWindow.Hide (true);

        // Выдать награду
        CollectGift (limitedReward.gifts);

        // Пометить как собранное
        limitedReward.IsCollected = true;

        // Сохранить
        PlayerPrefs.Save ();
      };

      // Показать окно с наградой
      giftWindow.Show (limitedReward.gifts, Localization.Instance.Get("limited_reward_desc_" + limitedReward.id), true);

      while (giftWindow.IsShow()) {
        yield return null;
      }

      // The reward is removed from the buffer when its window closes, whether or not it was
      // collected.
      bufferLimitedRewards.RemoveAt (0);
    }
  }

  IEnumerator ReceivingClanGift () {
    ClanGift clanGift = null;

    // Отправка запроса на получение подарка от лидера клана(UnityRequest не подходит для этого запроса, т.к. потребуется нативный плагин для тоже самое делать и в браузерной версии)
    UnityWebRequest queryGetClanGift = NetworkController.Instance.ClansMembersGetClanGift (delegate (int value) {
      clanGift = SingletonResources<DataCenter>.Instance.ClanGiftManager.GetClanGift (value);
    });

    while (!queryGetClanGift.isDone) {
      yield return null;
    }

    yield return null;

    // Если есть конфиг для подарка клана
    if (clanGift == null) {
      yield break;
    }

    // Пройтись по подаркам
    foreach (Gift gift in clanGift.gifts) {
      // Окно о получении подарка клана
      GiftWindow giftWindow = WindowManager.Instance.GetWindow<GiftWindow>();
      giftWindow.onClickGetButton = () => {
        // Показать окно загрузки
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show (false);

        // Вызываем функцию проверки получения подарка лидера клана
        NetworkController.Instance.ClansMembersGotClanGift (
          delegate {
            // Проверка на добавление кристаллов в счетчик при получении врят подарка
            CollectGift (gift);

            // Скрыть окно загрузки
            loadingWindow.Hide (false);

            // Скрыть окно и удалить обьект
            giftWindow.Hide (true);
          }, 
          delegate (int code, string message) {
            loadingWindow.Hide (false);

            // Отображение окна ошибки
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
            messageWindow.onClickOkButton = () => {
              messageWindow.Hide (true);
            };

            messageWindow.Show (Localization.Instance.Get("error_" + code), true);
          });
      };

      // Показать игровой подарок
      giftWindow.Show (gift, Localization.Instance.Get("msg_clan_gift"), true);

      while (giftWindow.IsShow()) {
        yield return null;
      }
    }
  }

  IEnumerator DistributeGainPoint () {
    // Создать список id поддержек
    List<int> supporterIds = new List<int> ();

    // Создать список старых очков
    List<int> oldGainPoints = new List<int> ();
    List<int> newGainPoints = new List<int> ();

    // Each cached point goes to a random supporter, and the same one can be picked more than once.
    // With 3 points landing on ids 2, 5 and 2, the window shows ids [2, 5] with gains [2, 1].
    for (int i = 0; i < SingletonResources<DataCenter>.Instance.CachedGainPoint; i++) {
      // Случайно выбрать Id поддержки
      int id = UnityEngine.Random.Range (0, SingletonScriptableObject<GameConfig>.Instance.supporterCount);

      // Если id не найден в списока id
      if (supporterIds.Contains (id) == false) {
        supporterIds.Add (id);

        newGainPoints.Add (0);

        // The old value is taken before the first increase, so the window can show it next to the
        // gain.
        oldGainPoints.Add (SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].GainPoint);
      }

      // Увеличить Gain Point поддержки
      newGainPoints[supporterIds.IndexOf (id)]++;
      SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].GainPoint++;
    }

    // Сбросить кэш
    SingletonResources<DataCenter>.Instance.CachedGainPoint = 0;

    // Сохранить кэш
    PlayerPrefs.Save ();

    // Обновить данные связанные с эффектом Gain Point
    SingletonResources<DataCenter>.Instance.UpdateData (E_EffectType.SupportersDamage);

    // Окно о получении Gain Point
    GainPointWindow gainPointWindow = WindowManager.Instance.GetWindow<GainPointWindow>();
    gainPointWindow.onClickCloseButton = () => {
      gainPointWindow.Hide (true);
    };

    // Показать окно с наградой
    gainPointWindow.Show (supporterIds.ToArray (), oldGainPoints.ToArray (), newGainPoints.ToArray (), true);

    while (gainPointWindow.IsShow()) {
      yield return null;
    }

    yield break;
  }

  IEnumerator QuerySetEventScore (int eventId, int score) {
    UnityWebRequest setScoreEvent = NetworkController.Instance.SetScoreEvent (score, eventId, delegate {
      SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.IsSyncScore = true;
    });

    while (!setScoreEvent.isDone) {
      yield return null;
    }

    yield return null;
  }

  IEnumerator QuerySetHighStage (int stage) {
    // Установить новую наибольшую пройденую стадию
    UnityWebRequest setHighStage = NetworkController.Instance.SetHighStage (stage, delegate {
      // The flag is set only when the server confirms, so a failed request is tried again on a
      // later pass.
      Statistics.IsSyncHighestStage = true;
    });

    while (!setHighStage.isDone) {
      yield return null;
    }

    yield return null;
  }

  IEnumerator QueryGetCheatUser () {
    // Проверить пользователя на обман
    UnityWebRequest getCheatUser = NetworkController.Instance.GetCheatUser (delegate (bool value) {
      // The server's answer replaces the local cheat flag in both directions.
      CheatController.IsCheat = value;
      CheatController.IsSync = true;

      // Сохранить данные
      PlayerPrefs.Save ();
    });

    while (!getCheatUser.isDone) {
      yield return null;
    }

    yield return null;
  }

  IEnumerator QuerySetCheatUser () {
    UnityWebRequest setCheatUser = NetworkController.Instance.SetCheatUser (CheatController.ObscuredCheatCount, CheatController.InjectionCount, CheatController.SpeedHackCount, delegate {
      CheatController.IsSync = true;

      // Сохранить данные
      PlayerPrefs.Save ();
    });

    while (!setCheatUser.isDone) {
      yield return null;
    }

    yield return null;
  }

  // Обновление раз в секунду --------------------------------------------------
  void UpdateEverySecond () {
    // Сообщить общий DPS в игре за 1 секунду
    if (onTotalDPSUpdated != null) {
      // The reported DPS is the supporters' damage plus the hero damage summed since the last
      // tick.
      onTotalDPSUpdated (SingletonResources<DataCenter>.Instance.CurrentSupportsDamage + totalDPS);
    }

    // This is reset after each report so the next value covers only the coming second.
    totalDPS = 0;
    
    // Игровое время
    SingletonResources<DataCenter>.Instance.InGameTodayTime++;
    
    // Если еще идет обучение
    if (!TutorialController.IsComplete && TutorialController.Step < TutorialController.BUTTONS_SHOW_STEP) {
      return;
    }

    // Активировать кнопку награды в офлаине
    if (CheckOfflineBonus ()) {
      InterfaceController.Instance.ActiveOfflineBonusButton (true);
    }
  }
  
  // Доступная стадия ------------------------------------------------------------
  void NextStage () {
    SingletonResources<DataCenter>.Instance.StageManager.NextStage ();
    
    // Получить Id нового локаций после стадии
    locationID = SingletonResources<DataCenter>.Instance.StageManager.GetSwapLocationId (SingletonResources<DataCenter>.Instance.StageManager.CurrentStage);
	  
    // Загрузить новые локации
    if (locationID >= 0) {
      ObjectManager.Instance.SwapLocation (locationID);
    }

    // Отображение информации о стадии
    InterfaceController.Instance.StageInfoView.SetStage (SingletonResources<DataCenter>.Instance.StageManager.CurrentStage);

    // Если это геймплейная стадия
    if (Statistics.HighestStage < SingletonResources<DataCenter>.Instance.StageManager.CurrentStage) {
      Statistics.HighestStage = SingletonResources<DataCenter>.Instance.StageManager.CurrentStage;
      Statistics.IsSyncHighestStage = false;

      // GameAnalytics
      GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("highestStage", Statistics.HighestStage);
    }

    // Отправить данные на сервер при этом не забыть установить статус - не синхронизирован(IsSync = false)
    // но сначало проверить юзер eventId найден если да то проверить совпадает ли он с текущим event
    if (SingletonResources<DataCenter>.Instance.EventManager.CheckSetScore (E_EventType.Stage) && SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Score < SingletonResources<DataCenter>.Instance.StageManager.CurrentStage) {
      SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Score = SingletonResources<DataCenter>.Instance.StageManager.CurrentStage;
      SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.IsSyncScore = false;
    }

    // Проверка достижения
    SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress (2, Statistics.HighestStage);

    // Сообщить, что текущая стадия изменилась
    if (onStageChanged != null) {
      onStageChanged (SingletonResources<DataCenter>.Instance.StageManager.CurrentStage);
    }
  }
  
  // Атака поддержки
  public void SupporterAttack (int supporterId, double damage) {
    // Звук атаки поддержки
    if (supporterSoundFactor > 0.2f) {
      AudioManager.Instance.PlaySound ("Sounds/SupporterAttack_" + supporterId);
      supporterSoundFactor = 0.0f;
    }

    SingletonResources<DataCenter>.Instance.CurrentEnemy.Attacked (damage, E_AttackType.Supporters);
  }
  
  // Атака маленькой турели
  void TurretAttack () {
    // Turret damage follows hero damage scaled by the turret modifier, so tap upgrades also make
    // the turret stronger.
    SingletonResources<DataCenter>.Instance.CurrentEnemy.Attacked (SingletonResources<DataCenter>.Instance.CurrentHeroDamage * (float)ObjectManager.Instance.Turret.DamageModifier, E_AttackType.Turret);
  }
  
  // Атака героя
  void TapAttack () {
    // Добавить голду от активного скила goldTap
    if ((float)SingletonResources<DataCenter>.Instance.ActiveSkillManager.GoldTapModifier > 0) {   
      // While the gold-per-tap skill is active, each tap drops that fraction of the current
      // enemy's gold in 2 or 3 pieces. Random.Range with int arguments excludes the upper bound.
      DropGold (SingletonResources<DataCenter>.Instance.CurrentEnemy.Gold * (float)SingletonResources<DataCenter>.Instance.ActiveSkillManager.GoldTapModifier, UnityEngine.Random.Range (2, 4));
    }

    E_AttackType attackType = E_AttackType.Normal;
    // The modifier is 1 on a normal hit. Any value above 1 counts as a critical hit for statistics
    // and the damage colour.
    float criticalDamageModifier = SingletonResources<DataCenter>.Instance.CriticalDamageModifierRandom;

    // Если выпал критический урон
    if (criticalDamageModifier > 1) {
      attackType = E_AttackType.Critical;

      // Записать статистика
      Statistics.CriticalHit++;

      // Проверка достижение
      SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress (13, Statistics.CriticalHit);
    }

    // Tap damage is the hero's current damage multiplied by the critical modifier. With a damage
    // of 100 and a critical of 2.5, the attack does 250.
    SingletonResources<DataCenter>.Instance.CurrentEnemy.Attacked (SingletonResources<DataCenter>.Instance.CurrentHeroDamage * criticalDamageModifier, attackType);

    // Статистика
    Statistics.TapAllTimes++;

    // Проверка достижения
    SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress (8, Statistics.TapAllTimes);

    // Play attack animation
    ObjectManager.Instance.Hero.PlayAttack ();
  }
  
  // Атака в слабое место
  public void WeakPointAttack () {
    AudioManager.Instance.PlaySound ("Sounds/WeakPointAttack");
    // The weak point is hidden before the damage is dealt, so one weak point can only be hit once.
    weakPointGenerator.HideWeakPoint ();
    // Weak-point hits use a fixed WeakPointDamage, not the tap damage, but the critical multiplier
    // still applies.
    float criticalDamageModifier = SingletonResources<DataCenter>.Instance.CriticalDamageModifierRandom;

    // Атака
    SingletonResources<DataCenter>.Instance.CurrentEnemy.Attacked (SingletonResources<DataCenter>.Instance.HeroData.WeakPointDamage * criticalDamageModifier, E_AttackType.WeakPoint);

    // Записать статистика
    Statistics.WeakPointHit++;

    // Проверка достижение
    SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress (15, Statistics.WeakPointHit);
  }
  
  // Нажатие на попугая ------------------------------------------------------------
  void ClickRobot () {
    // Проверка, что робота можно нажать в этот момент
    if (ObjectManager.Instance.Robot.Interactable) {
      AudioManager.Instance.PlaySound ("Sounds/ClickRobot");

      // Случайный бонус, выпавший с робота
      RobotEffect robotEffect = SingletonResources<DataCenter>.Instance.GetRandomRobotEffect ();; 

      // Если награда завязана на рекламу
      if (robotEffect.isPerAds) {
        // Rewards that need an ad open a window and leave the robot idle, so it can still be
        // tapped. Other rewards are paid at once, and then the robot is hidden.
        InterfaceController.Instance.ShowRobotEffectAdsWindow (robotEffect.id);
        
        ObjectManager.Instance.Robot.Idle ();
      } 
      else {
        if (robotEffect.activeSkillId >= 0) {
          // Skill rewards also fire a projectile from the robot to that skill's button.
          Bullet bullet = ObjectPool.Spawn (bulletPrefab).GetComponent <Bullet> ();
          bullet.Init (ObjectManager.Instance.Robot.GetPosition (), InterfaceController.Instance.GetActiveSkillPosition (robotEffect.activeSkillId), 2f);
        }

        // Получить награду
        Instance.CollectRobotBonus (robotEffect.id); 
        
        // Скрыть робота
        ObjectManager.Instance.Robot.Hide (true);
      }
    }
  }
  
  // Разбросать голду
  public void DropGold (double value, int count, Vector3 position = new Vector3 ()) {
    // A zero vector means no position was given, so the drop starts at the configured enemy
    // position. A real drop at the world origin would also be moved there.
    if (position == new Vector3 ()) {
      position = SingletonScriptableObject<GameConfig>.Instance.enemyPosition;
    }

    // Увеличить value на процент от активного скила goldDrop
    value = Math.Ceiling (value * (1 + (float)SingletonResources<DataCenter>.Instance.ActiveSkillManager.GoldDropModifier));

    // Увеличить кешированные деньги
    SingletonResources<DataCenter>.Instance.CachedGold += value;

    // The piece count is capped at the value, so no piece is worth less than one unit. A value of
    // 3 with count 10 becomes three pieces of 1 and a remainder of 0.
    if (count > value) {
      count = (int)value;
    }
    // The drop is split into equal pieces plus a remainder. For example, value 100 and count 8
    // give first = 100 % 8 = 4 and pieceValue = (100 - 4) / 8 = 12, so eight pieces of 12 plus the
    // extra 4 add back up to exactly 100.
    double first = value % count;
    double pieceValue = (value - first) / count;

    // Разбросать деньги
    DropController.Instance.Drop (E_Currency.Gold, pieceValue, count, position, first);
  }
  
  // Разбросать кристалы
  public void DropCrystals (long value, int count = 10, Vector3 position = new Vector3 ()) {
    if (position == new Vector3 ()) {
      position = SingletonScriptableObject<GameConfig>.Instance.enemyPosition;
    }

    // Увеличить кешированные деньги
    SingletonResources<DataCenter>.Instance.CachedCrystals += value;

    if (count > value) {
      count = (int)value;
    }
    // Nothing to drop: no pieces, and no division by a count of 0.
    if (count == 0) {
      return;
    }
    // Crystals are split the same way as gold, as whole numbers. For example, 25 crystals in 10
    // pieces give first = 5 and pieceValue = 2.
    long first = value % count;
    long pieceValue = (value - first) / count;

    // Разбросать деньги
    DropController.Instance.Drop (E_Currency.Crystal, pieceValue, count, position, first);
  }
  
  // Разбросать фрагменты
  public void DropFragments (long value, int count = 10, Vector3 position = new Vector3 ()) {
    if (position == new Vector3 ()) {
      position = SingletonScriptableObject<GameConfig>.Instance.enemyPosition;
    }

    // Увеличить кешированные деньги
    SingletonResources<DataCenter>.Instance.CachedFragments += value;

    if (count > value) {
      count = (int)value;
    }
    if (count == 0) {
      return;
    }
    // Fragments are split with the same remainder rule as crystals. For example, 37 in 10 pieces
    // gives 3 each plus a remainder of 7.
    long first = value % count;
    long pieceValue = (value - first) / count;

    // Разбросать деньги
    DropController.Instance.Drop (E_Currency.Fragment, pieceValue, count, position, first);
  }

  // Разбросать лайки
  public void DropLike (int value, int count = 1, Vector3 position = new Vector3 ()) {
    if (position == new Vector3 ()) {
      position = SingletonScriptableObject<GameConfig>.Instance.enemyPosition;
    }

    // Увеличить кеширвоанные лайки
    SingletonResources<DataCenter>.Instance.CachedLikes += value;

    if (count > value) {
      count = value;
    }
    if (count == 0) {
      return;
    }
    // Likes default to one piece. For example, a value of 5 with count 1 gives first = 0 and
    // pieceValue = 5.
    int first = value % count;
    int pieceValue = (value - first) / count;

    // Разбросать лайки
    DropController.Instance.Drop (E_Currency.Like, pieceValue, count, position, first);
  }
  
  // Изменить голду
  public void ChangeGold (double value) {
    // The balance is always applied. Positive values are collected drops and are also taken off
    // the cache. Negative values are spending and are reported to listeners at once instead of
    // being batched.
    SingletonResources<DataCenter>.Instance.Gold += value;

    // Если продается стадийный фрагмент
    if (value > 0) {
      Statistics.CollectedGold += value;

      // Уменьшить кешированные деньги монеты
      SingletonResources<DataCenter>.Instance.CachedGold -= value;

      // Увеличить меняемую голду
      goldChangedValue += value;

      // Если кэш меньше 0, то присвоить 0
      if (SingletonResources<DataCenter>.Instance.CachedGold < 0) {
        SingletonResources<DataCenter>.Instance.CachedGold = 0;
      }
    } else if (onGoldChanged != null) {
      onGoldChanged (value);
    }

    // Проверка достижения
    SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress (1, Statistics.CollectedGold);
  }

  // Изменить кристалы
  public void ChangeCrystals (long value) {
    // Crystals follow the same cache and batch rules as ChangeGold. Negative values are spending
    // and are reported immediately.
    SingletonResources<DataCenter>.Instance.Crystals += value;

    // Если продается кристалл
    if (value > 0) {
      Statistics.CollectedCrystals += value;

      // Уменьшить кешированные деньги монеты
      SingletonResources<DataCenter>.Instance.CachedCrystals -= value;

      // Увеличить меняемую голду
      crystalsChangedValue += value;

      // Если кэш меньше 0, то присвоить 0
      if (SingletonResources<DataCenter>.Instance.CachedCrystals < 0) {
        SingletonResources<DataCenter>.Instance.CachedCrystals = 0;
      }
    } else if (onCrystalsChanged != null) {
      onCrystalsChanged (value);
    }
  }

  // Изменить фрагменты
  public void ChangeFragments (long value) {
    // Fragments follow the same cache and batch rules as ChangeGold.
    SingletonResources<DataCenter>.Instance.Fragments += value;

    // Если продается фрагмент
    if (value > 0) {
      Statistics.CollectedFragments += value;

      // Уменьшить кешированные деньги монеты
      SingletonResources<DataCenter>.Instance.CachedFragments -= value;

      // Увеличить меняемую голду
      fragmentsChangedValue += value;

      // Если кэш меньше 0, то присвоить 0
      if (SingletonResources<DataCenter>.Instance.CachedFragments < 0) {
        SingletonResources<DataCenter>.Instance.CachedFragments = 0;
      }
    } 
    else if (onFragmentsChanged != null) {
      onFragmentsChanged (value);
    }

    // Проверка достижения
    SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress (3, Statistics.CollectedFragments);
  }
  
  // Изменить ивент очки
  public void ChangeEventPoint (int value) {
    // Event points are applied and reported in a single step, with no cache or batching.
    SingletonResources<DataCenter>.Instance.EventPoint += value;

    if (onEventPointChanged != null) {
      onEventPointChanged (value);
    }
  }

  // Изменить лайки
  public void ChangeLike (int value) {
    // Если изменение не в плюс
    if (value > 0) {
      // Уменьшить кешированные лайки
      SingletonResources<DataCenter>.Instance.CachedLikes -= value;

      // Если эвент совпадает с эвентом у юзера
      if (SingletonResources<DataCenter>.Instance.EventManager.CheckSetScore (E_EventType.Likes)) {
        SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Score += value;
        // Marking the score as unsynced makes the NetworkProcess loop send it to the server on a
        // later pass.
        SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.IsSyncScore = false;
      }
    }
  }
  
  // -----------------------------------------------------------------------------
  
  // Генерация еврименнктов ------------------------------------------------------------
  void GenerateEnemy () {
    Enemy enemy = SingletonResources<DataCenter>.Instance.GenerateEnemy (SingletonResources<DataCenter>.Instance.StageManager.CurrentStage);
    // The handlers are set by assignment, so each new enemy has exactly one set of callbacks.
    enemy.onShow = OnEnemyShow;
    enemy.onAttacked = OnEnemyAttacked;
    enemy.onBossTimerUpdate = OnBossTimerUpdate;
    enemy.onBossTimerComplete = OnBossTimerComplete;
    enemy.onDead = OnEnemyDead;
    enemy.onHide = OnEnemyHide;
    enemy.Show ();
    
    // Если противник является боссом
    if (enemy.EnemyType == E_EnemyType.Boss) {
      // Создать надпись босса
      ObjectPool.Spawn (bossInscriptionPrefab, SingletonScriptableObject<GameConfig>.Instance.inscriptionPosition);

      // Показать кнопку пропуска босса
      InterfaceController.Instance.StageInfoView.ShowPauseBossButton ();
    }
    // Если имеется статус пропуска босса, тогда показать кнопку возврата к боссу
    else if (SingletonResources<DataCenter>.Instance.IsPauseBoss) {
      InterfaceController.Instance.StageInfoView.ShowResumeBossButton ();
    }
    else {
      // Скрыть кнопку пропуска босса
      InterfaceController.Instance.StageInfoView.HideBossButton ();
    }
    
    // Отображение номера противника в стадии
    InterfaceController.Instance.StageInfoView.SetEnemy (SingletonResources<DataCenter>.Instance.StageManager.CurrentEnemyNumber, SingletonResources<DataCenter>.Instance.StageManager.EnemyCountInStage);
    
    // Вывод информации о противнике
    InterfaceController.Instance.EnemyInfoView.SetName (enemy.Name);
    InterfaceController.Instance.EnemyInfoView.SetHp (enemy.Hp, enemy.TotalHp);
    InterfaceController.Instance.EnemyInfoView.HideTimer ();
  }
  
	void OnEnemyShow () {
    // Weak points and the timer start only for bosses, when the enemy appears.
    if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyType == E_EnemyType.Boss) {
			AudioManager.Instance.PlaySound ("Sounds/BossShow");
			weakPointGenerator.StartGenerate ();
      InterfaceController.Instance.EnemyInfoView.ShowTimer ();
    }
    
    InterfaceController.Instance.EnemyInfoView.Show ();
  }
	
	void OnEnemyAttacked (double damage, E_AttackType attackType) {
    switch (attackType) {
    case E_AttackType.Normal:
      // All hero-side damage is summed here. UpdateEverySecond adds the supporters' damage,
      // reports the total and then resets it, so the value covers about one second.
      totalDPS += damage;
      
      // Create fly color text
      InterfaceController.Instance.ShowDigitFly (damage.ToDecimalDisplay (), SingletonScriptableObject<GameConfig>.Instance.digitHeroPosition, SingletonScriptableObject<GameConfig>.Instance.digitDamageColor, true);
      break;
    case E_AttackType.Critical:
    case E_AttackType.WeakPoint:
    case E_AttackType.ActiveSkill:
      totalDPS += damage;
      
      // Create fly color text
      InterfaceController.Instance.ShowDigitFly (damage.ToDecimalDisplay (), SingletonScriptableObject<GameConfig>.Instance.digitHeroPosition, SingletonScriptableObject<GameConfig>.Instance.digitCriticalColor, true);
      break;
    case E_AttackType.Turret:
      totalDPS += damage;
      
      // The turret's damage is split over several floating numbers. With 300 damage and 3 effects,
      // three numbers of 100 are shown, but the full 300 is still added to totalDPS first.
      damage = damage / (float)ObjectManager.Instance.Turret.DamageEffectCount;
      for (int i = 0; i < (float)ObjectManager.Instance.Turret.DamageEffectCount; i++) {
        // Create fly color text
        InterfaceController.Instance.ShowDigitFly (damage.ToDecimalDisplay (), SingletonScriptableObject<GameConfig>.Instance.digitTurretPosition, SingletonScriptableObject<GameConfig>.Instance.digitTurretColor, true);
      }
      break;
    }
    
    InterfaceController.Instance.EnemyInfoView.SetHp (SingletonResources<DataCenter>.Instance.CurrentEnemy.Hp, SingletonResources<DataCenter>.Instance.CurrentEnemy.TotalHp);
	}
	
	void OnBossTimerUpdate (float time, float duration) {
		InterfaceController.Instance.EnemyInfoView.SetTime (time, duration);
		InterfaceController.Instance.StageInfoView.SetBossTime (time);
	}
	
	void OnBossTimerComplete () {
		FailToKillBoss ();
	}

	void OnEnemyDead () {
		// Weak points stop as soon as the enemy dies, before the rewards, so none can be hit
		// during the death.
		weakPointGenerator.StopGenerate ();

		Enemy enemy = SingletonResources<DataCenter>.Instance.CurrentEnemy;
		InterfaceController.Instance.EnemyInfoView.Hide ();

		// Попытка выдать кучу фрагментов
		if (enemy.EnemyType == E_EnemyType.Boss && SingletonResources<DataCenter>.Instance.StageManager.CurrentStage >= (int)SingletonScriptableObject<GameConfig>.Instance.dropFragmentsAfterStage && (SingletonResources<DataCenter>.Instance.StageManager.CurrentStage - (int)SingletonScriptableObject<GameConfig>.Instance.dropFragmentsAfterStage) % (int)SingletonScriptableObject<GameConfig>.Instance.dropFragmentsEvery_X_Stage == 0) {
			AudioManager.Instance.PlaySound ("Sounds/BossDead");

      long fragments = 0;
      // Если стадия не достигла разделяющий момент 501, тогда начислять статичное количество фрагментов
      if (SingletonResources<DataCenter>.Instance.StageManager.CurrentStage <= 500) {
        fragments = (int)SingletonScriptableObject<GameConfig>.Instance.dropFragmentsCount;
      }
      else {
        // Получить награду основанную на прошедшее TimeTravelling
        fragments = SingletonScriptableObject<GameConfig>.Instance.GetTimeTravelStageCompletionBonus ((SingletonResources<DataCenter>.Instance.StageManager.CurrentStage / 100 + 1) * 100) / 100;
      }

      // Разбросать фрагменты
			DropFragments ((long)(fragments * SingletonResources<DataCenter>.Instance.FragmentModifier));
		}
		else {
			// The pickup count depends on the enemy type: 2–4 for normal enemies, 5–7 for bosses
			// and 8–13 for chests. Other types use 1.
			int dropCount = 1;
			switch (enemy.EnemyType) {
				case E_EnemyType.Normal:
					dropCount = UnityEngine.Random.Range (2, 5);
					break;
				case E_EnemyType.Boss:
					AudioManager.Instance.PlaySound ("Sounds/BossDead");
					ObjectPool.Spawn (victoryInscriptionPrefab, SingletonScriptableObject<GameConfig>.Instance.inscriptionPosition);
					dropCount = UnityEngine.Random.Range (5, 8);
					break;
				case E_EnemyType.Chest:
					dropCount = UnityEngine.Random.Range (8, 14);
					break;
				}

			// An enemy worth little gold drops fewer pieces. For example, 3 gold gives at most 3
			// pieces.
			if (enemy.Gold < dropCount) {
				dropCount = (int)enemy.Gold;
			}

			DropGold (enemy.Gold, dropCount);
		}

		// Попытка выдать лайк
		if (SingletonResources<DataCenter>.Instance.IsPauseBoss == false && SingletonResources<DataCenter>.Instance.EventManager.CheckDropLike ()) {
			SingletonResources<DataCenter>.Instance.EventManager.StartLikeTimer ();

			DropLike (1);
		}

		// Записать статистика
		switch (enemy.EnemyType) {
			case E_EnemyType.Boss:
				Statistics.KilledBoss++;

				// Проверка достижения
        SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress (7, Statistics.KilledBoss);
				break;
			case E_EnemyType.Chest:
				Statistics.KilledChest++;

				// Проверка достижения
				SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress (11, Statistics.KilledChest);
				break;
			}

		Statistics.KilledEnemy++;

		// Проверка достижения
		SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress (0, Statistics.KilledEnemy);

    // Показать окно запроса рейтинга если выполнены условия
    if (Statistics.KilledEnemy >= 151 && User.RateApp == 0 && !DataCenter.IsRateAppShowed && WindowManager.Instance.TurnCount() == 0) {
      InterfaceController.Instance.ShowRateAppWindow ();
    }
	}
	
	void OnEnemyHide () {
    weakPointGenerator.StopGenerate ();
    
    // Если противник уничтожен тогда спавним нового
    if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyStatus == E_EnemyStatus.Dead) {
      // Если враг босс, тогда меняеться стадия
      if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyType == E_EnemyType.Boss) {
        // Если есть следущий этап, тогда запустить переход на следущий уровень
        if (SingletonResources<DataCenter>.Instance.StageManager.GetSwapLocationId (SingletonResources<DataCenter>.Instance.StageManager.CurrentStage + 1) >= 0) {
          StartCoroutine (TransitLocation ());
        } else {
          NextStage ();
          GenerateEnemy ();
        }
      } else {
        // Если противник является обычным врагом или сундуком
        SingletonResources<DataCenter>.Instance.StageManager.CurrentEnemyNumber++;
        GenerateEnemy ();
      }
    } else {
      // Если противник жив, то генерим нового противника такого же
      GenerateEnemy ();
    }
	}
	
	void FailToKillBoss () {
		AudioManager.Instance.PlaySound ("Sounds/BossFail");
		ObjectPool.Spawn (fallInscriptionPrefab, SingletonScriptableObject<GameConfig>.Instance.inscriptionPosition);
		
		// Изменить переменные
    SingletonResources<DataCenter>.Instance.IsPauseBoss = true;
    SingletonResources<DataCenter>.Instance.IsFailBoss = true;
    SingletonResources<DataCenter>.Instance.FailEnemyCount = SingletonScriptableObject<GameConfig>.Instance.failEnemyCount;
		
		// Скрыть противника
    SingletonResources<DataCenter>.Instance.CurrentEnemy.Hide ();
    
    // Скрыть информацию о противнике
		InterfaceController.Instance.EnemyInfoView.Hide ();
		
		if (onFailToKillBoss != null) {
			onFailToKillBoss ();
		}
	}
	
  // Пропуск босса
	public void PauseBoss () {
		// Pausing only works while a living boss is on screen. Hiding it sends the flow through
		// OnEnemyHide, which generates a new enemy because the boss is still alive.
		if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyType == E_EnemyType.Boss && SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyStatus == E_EnemyStatus.Alive) {
      SingletonResources<DataCenter>.Instance.IsPauseBoss = true;
      
			SingletonResources<DataCenter>.Instance.CurrentEnemy.Hide ();
			
			InterfaceController.Instance.EnemyInfoView.Hide ();
		}
	}
	
  // Возвращение к боссу
	public void ResumeBoss () {
    // Resuming clears the pause flag and hides the current enemy, so the next generated enemy
    // comes from the stage logic without the pause.
    SingletonResources<DataCenter>.Instance.IsPauseBoss = false;

    SingletonResources<DataCenter>.Instance.CurrentEnemy.Hide ();

    InterfaceController.Instance.EnemyInfoView.Hide ();
	}

  IEnumerator TransitLocation () {
    Debug.Log ("TransitLocation");

    // Отключить реакции на вводы
    InputController.IsEnabled = false;

    // Запускаем анимацию скольжения экрана в черный полигон
    InterfaceController.Instance.LocationTransit.InAnimation ();

    while (InterfaceController.Instance.LocationTransit.IsAnimation ()) {
      yield return null;
    }

    // Выгружаем противников
    ObjectManager.Instance.UnloadEnemis (SingletonResources<DataCenter>.Instance.StageManager.CurrentLocation.enemyIds);
    ObjectManager.Instance.UnloadEnemis (SingletonResources<DataCenter>.Instance.StageManager.CurrentLocation.bossEnemyIds);

    // Получение новую стадию
    NextStage ();

    // Установка нового имени
    InterfaceController.Instance.LocationTransit.SetLocationName (Localization.Instance.Get ("stage_name_" + SingletonResources<DataCenter>.Instance.StageManager.CurrentLocationId));

    // Выгрузка неиспользуемых assets
    AsyncOperation asyncOperation = Resources.UnloadUnusedAssets ();

    // This waits only one frame if the unload is not done yet. It does not wait for the unload to
    // finish.
    if (!asyncOperation.isDone) {
      yield return null;
    }

    // Сборщик мусора
    GC.Collect ();

    yield return new WaitForSeconds (0.2f);

    // Подгружаем противников
    ObjectManager.Instance.LoadEnemis (SingletonResources<DataCenter>.Instance.StageManager.CurrentLocation.enemyIds);
    ObjectManager.Instance.LoadEnemis (SingletonResources<DataCenter>.Instance.StageManager.CurrentLocation.bossEnemyIds);

    yield return new WaitForSeconds (0.2f);

    // Запускаем анимацию появления экрана
    InterfaceController.Instance.LocationTransit.OutAnimation ();

    // Ждать пока отработает анимация
    while (InterfaceController.Instance.LocationTransit.IsAnimation ()) {
      yield return null;
    }

    // Включить реакции на вводы
    InputController.IsEnabled = true;

    // Генерим нового босса
    GenerateEnemy ();
  }
  
// Изменить инвентарные данные --------------------------------------
  public bool UpgradeHeroLevel (int amount) {
    double price = SingletonResources<DataCenter>.Instance.HeroData.GetPrice (amount);

    if (SingletonResources<DataCenter>.Instance.Gold >= price) {
      AudioManager.Instance.PlaySound ("Sounds/Upgrade");

			SingletonResources<DataCenter>.Instance.HeroData.Level += amount;

      // Обновить данные связанные с эффектом TapDamage
      SingletonResources<DataCenter>.Instance.UpdateData (E_EffectType.TapDamage);

      ChangeGold (-price);

      return true;
    }

    return false;
  }
  
  public bool UpgradeActiveSkill (int id) {
    double price = (double)SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills[id].Price;
    
    if (SingletonResources<DataCenter>.Instance.Gold >= price) {
      AudioManager.Instance.PlaySound ("Sounds/Upgrade");

      ActiveSkill activeSkill = SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills [id];
      if (activeSkill.Level > 0) {
        activeSkill.Level++;
      } else {
        // Активировать скил
        activeSkill.Activate ();
      }

      // Обновить данные активных скилов
      SingletonResources<DataCenter>.Instance.UpdateData (E_EffectType.ActiveSkill, id);
      
      ChangeGold (-price);
      
      return true;
    }
    
    return false;
  }
  
  public bool UseActiveSkill (int id, bool isUseRobot = false, bool resume = false) {
    ActiveSkill activeSkill = SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills [id];
    
    float power = 0;
    // On resume, the stored power is reused so that a skill restarted after a reload keeps its
    // original strength.
    if (resume) {
      // Установить текущую силушку, в случае продолжения выполнения скила
      power = activeSkill.CurrentPower;
    } else {
      // Вычислить мощность скила
      power = ((isUseRobot ? (float)activeSkill.Power + (float)activeSkill.power : (float)activeSkill.Power) * (1 + (float)SingletonResources<DataCenter>.Instance.ActiveSkillManager.NextActiveSkillModifier));
    }

    switch (activeSkill.id) {
      // Поставить прокачаную турель ----------------------------------------------------
      case 0: {
        AudioManager.Instance.PlayVoice ("Voice/ActiveSkills/ActiveSkill_0_" + UnityEngine.Random.Range (0, 3));

        // Активировать маленькую турель
        ObjectManager.Instance.Turret.Show (power);
        
        break;
      }
      // Удар кулаком - наносит урон на текущую стадию -------------------------------
      case 1: {
        // Проверка вражины на босса
        if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyStatus != E_EnemyStatus.Alive) {
          // Создать текст активного скила
          InterfaceController.Instance.ShowActiveSkillTextFly (activeSkill.id);

          return false;
        }

        AudioManager.Instance.PlayVoice ("Voice/ActiveSkills/ActiveSkill_1_" + UnityEngine.Random.Range (0, 2));
        
        SingletonResources<DataCenter>.Instance.CurrentEnemy.Attacked (SingletonResources<DataCenter>.Instance.CurrentHeroDamage * power, E_AttackType.ActiveSkill);

        break;
      }
      // На период применения увеличивает урон в слабое место -----------------------
      case 2: {
        // Проверка вражины на босса
        if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyType != E_EnemyType.Boss) {
          // Создать текст активного скила
          InterfaceController.Instance.ShowActiveSkillTextFly (activeSkill.id);

          return false;
        }

        AudioManager.Instance.PlayVoice ("Voice/ActiveSkills/ActiveSkill_2_" + UnityEngine.Random.Range (0, 3));

        // Включить модификатор
        SingletonResources<DataCenter>.Instance.ActiveSkillManager.WeakPointDamageModifier = power;

        break;
      }
      // На период использования увеличивает дроп монет -----------------------------
      case 3: {
        AudioManager.Instance.PlayVoice ("Voice/ActiveSkills/ActiveSkill_3_" + UnityEngine.Random.Range (0, 3));

        // Включить модификатор
        SingletonResources<DataCenter>.Instance.ActiveSkillManager.GoldDropModifier = power;

        break;
      }
      // Увеличение силы клика -------------------------------------------------------
      case 4: {
        AudioManager.Instance.PlayVoice ("Voice/ActiveSkills/ActiveSkill_4_" + UnityEngine.Random.Range (0, 2));

        // Включить модификатор
        SingletonResources<DataCenter>.Instance.ActiveSkillManager.TapDamageModifier = power;

        break;
      }
      // Сброс перезарядки любого скила кроме RsetCooldown --------------------------
      case 5: {
        // A negative id means no skill has been used by hand yet, so there is nothing to reset.
        if (SingletonResources<DataCenter>.Instance.ActiveSkillManager.LastUseActiveSkillId < 0) {
          // Создать текст активного скила
          InterfaceController.Instance.ShowActiveSkillTextFly (activeSkill.id);

          return false;
        }

        // Получить последний скил, который был использован 
        ActiveSkill lastActiveSkill = SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills [SingletonResources<DataCenter>.Instance.ActiveSkillManager.LastUseActiveSkillId];

        // The reset is refused when the last skill has no cooldown left.
        if (lastActiveSkill.GetRollbackTime () <= 0) {
          // Создать текст активного скила
          InterfaceController.Instance.ShowActiveSkillTextFly (activeSkill.id);

          return false;
        }

        AudioManager.Instance.PlayVoice ("Voice/ActiveSkills/ActiveSkill_5_" + UnityEngine.Random.Range (0, 3));

        // Сбросить перезарядку последнего примененного скила
        lastActiveSkill.ReduceRollback (power);

        break;
      }
      // Увеличить бонус монет за клик -----------------------------------------------
      case 6: {
        AudioManager.Instance.PlayVoice ("Voice/ActiveSkills/ActiveSkill_6_" + UnityEngine.Random.Range (0, 2));

        // Включить модификатор
        SingletonResources<DataCenter>.Instance.ActiveSkillManager.GoldTapModifier = power;

        break;
      }
      // Увеличить бонус к урону следующего скила ------------------------------------
      case 7: {
        // Проверка можно ли высчитыввать потомственность скилов, при 0-м значении бонус к урону следующего скила
        if ((float)SingletonResources<DataCenter>.Instance.ActiveSkillManager.NextActiveSkillModifier > 0) {
          // Создать текст активного скила
          InterfaceController.Instance.ShowActiveSkillTextFly (activeSkill.id);

          return false;
        }

        AudioManager.Instance.PlayVoice ("Voice/ActiveSkills/ActiveSkill_7_" + UnityEngine.Random.Range (0, 2));

        // Включить модификатор
        SingletonResources<DataCenter>.Instance.ActiveSkillManager.NextActiveSkillModifier = Mathf.Min (power, 1e+10f);

        break;
      }
    }

    // Сбросить бонус от предыдущего скила
    if (activeSkill.id != 7) {

      SingletonResources<DataCenter>.Instance.ActiveSkillManager.NextActiveSkillModifier = 0;
    }

    // Обновить данные связанные с эффектом
    SingletonResources<DataCenter>.Instance.UpdateData (activeSkill.effectType);

    if (resume) {
      // Восстановить скил
      activeSkill.Resume ();
    } else {
      // Запустить скил
      activeSkill.Use (isUseRobot, power);
    }
		
    // Если скил был вызван не попугаем и не фоновым процессом
    if (!isUseRobot && !resume) {
      // Cохранить скил как последний запущенный
      SingletonResources<DataCenter>.Instance.ActiveSkillManager.LastUseActiveSkillId = activeSkill.id;

      // Запись статистика
      Statistics.UsedSkills++;

      // Проверка достижения
      SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress (14, Statistics.UsedSkills);
      
      // Запуск анимации игрока
      ObjectManager.Instance.Hero.PlaySkill ();
      
      // Сообщить, что акт. скил был использован
      if (onUseActiveSkill != null) {
        onUseActiveSkill (activeSkill.id);
      }
    }		

    return true;
  }

  // Конец действия активных скилов
  void EndActiveSkill (int id) {
    ActiveSkill activeSkill = SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills [id];
    switch (id) {
      // Конец атаки турели
      case 0: {
        ObjectManager.Instance.Turret.Hide ();

        break;
      }
      // Удар кулаком - наносит урон на текущую стадию -------------------------------
      case 1: {
        // The punch is instant and has no lasting effect to undo.
        break;
      }
      // Сброс бонуса к урону в слабое место
      case 2: {
        SingletonResources<DataCenter>.Instance.ActiveSkillManager.WeakPointDamageModifier = 0;

        break;
      }
      // Сброс модификатора дропа голды
      case 3: {
        SingletonResources<DataCenter>.Instance.ActiveSkillManager.GoldDropModifier = 0;

        break;
      }
      // Сброс модификатора силы тапа
      case 4: {
        SingletonResources<DataCenter>.Instance.ActiveSkillManager.TapDamageModifier = 0;

        break;
      }
      // Сброс перезарядки любого скила кроме RsetCooldown --------------------------
      case 5: {
        break;
      }
      // Сброс модификатора силы тапа за голду
      case 6: {
        SingletonResources<DataCenter>.Instance.ActiveSkillManager.GoldTapModifier = 0;

        break;
      }
      // Сброс модификатора бонуса к урону следующего скила
      case 7: {
        // The next-skill bonus is not cleared when this skill ends. It stays until another skill
        // uses it.
        break;
      }
    }

    // Обновить данные связанные с эффектом
    SingletonResources<DataCenter>.Instance.UpdateData (activeSkill.effectType);
  }

  // Подключиться к активным скилам
  void ActiveSkillsSubscribe () {
    for (int i = 0; i < SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills.Length; i++) {
      ActiveSkill activeSkill = SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills [i];
      // The handler is set by assignment, so repeated enables never call EndActiveSkill twice.
      activeSkill.onDurationTimerComplete = EndActiveSkill;
    }
  }

  // Отключиться от активных скилов
  void ActiveSkillsUnsubscribe () {
    for (int i = 0; i < SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills.Length; i++) {
      ActiveSkill activeSkill = SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills [i];
      
      // Если при выходе еще действует эффект завершить его
      if (activeSkill.Status == E_ActiveSkillStatus.Executing) {
        // Effects still running are ended when the controller is disabled, so their modifiers do
        // not remain set after the scene is left. Start brings them back through a resume.
        EndActiveSkill (i);
      }

      activeSkill.onDurationTimerComplete = null;
    }
  }

  public bool UpgradeSupporterLevel (int id, int amount) {
    double price = SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].GetPrice (amount);
    
    if (SingletonResources<DataCenter>.Instance.Gold >= price) {
      // Level 0 means the supporter is locked. Its first purchase also makes it appear.
      if (SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].Level == 0) {
        AudioManager.Instance.PlayVoice ("Voice/Supporters/UnlockSupporter_" + id);

        ObjectManager.Instance.Supporters [id].Show ();
      } else {
        AudioManager.Instance.PlaySound ("Sounds/Upgrade");
      }

      // Gold is checked before the level rises, but it is only deducted after the data update.
      // Nothing in between yields, so the check still holds.
      SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].Level += amount;

      // Обновить данные связанные с эффектом SupporterDamage
      SingletonResources<DataCenter>.Instance.UpdateData (E_EffectType.SupporterDamage, id);
      
      ChangeGold (-price);
      
      // Запись статистика
      Statistics.LevelUpSupporters += amount;

      // Проверка достижения
      SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress (10, Statistics.LevelUpSupporters);
        
      // Проверка для event score
      if (SingletonResources<DataCenter>.Instance.EventManager.CheckSetScore (E_EventType.LevelSupporters)) {
        // Подсчет поддержек 
        int supportersLevels = SingletonResources<DataCenter>.Instance.SupporterManager.GetSumSupporterLevel ();
        
        // Если сумма поддержек больше score, то записать сумму и сделать не синхронизированным score
        if (SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Score < supportersLevels) {
          SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Score = supportersLevels;
          SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.IsSyncScore = false;
        }
      }
      
      return true;
    }
    
    return false;
  }
  
  public bool UnlockSupporterPassiveSkill (int id) {
    double price = SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].GetPassiveSkillPrice ();
    
    if (SingletonResources<DataCenter>.Instance.Gold >= price) {
      AudioManager.Instance.PlaySound ("Sounds/UnlockSupporterPassiveSkill");

      // Gain point open count
      int count = SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].OpenPassiveSkillCount;

      // Open new passive skill
      SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].SetOpenPassiveSkill (count, true);
      
      // Add passive effect
      SingletonResources<DataCenter>.Instance.PassiveSkillManager.AddPassiveEffect (SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData [id].passiveSkillIds [count], (float)SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].passiveSkillValues [count], id);

      // Обновить данные связанные с эффектом
      SingletonResources<DataCenter>.Instance.UpdateData (SingletonResources<DataCenter>.Instance.PassiveSkillManager.PassiveSkills [SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].passiveSkillIds[count]].effectType, id);
      
      ChangeGold (-price);
      
      return true;
    }
    
    return false;
  }

	public bool EvolveSupporter (int id) {
		double price = SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].EvolvePrice;

		if (SingletonResources<DataCenter>.Instance.Gold >= price) {
			AudioManager.Instance.PlaySound ("Sounds/Evolution");

			SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].Evolve ();

      // Обновить данные связанные с эффектом
      SingletonResources<DataCenter>.Instance.UpdateData (E_EffectType.SupporterDamage, id);

			ChangeGold (-price);

			return true;
		}

		return false;
	}
  
  public void KillRandomSupporter (float modifier) {
    // Если есть статус защитного щита, то ничего не делать
    if (SingletonResources<DataCenter>.Instance.IsGuardianShield) {
      return;
    }

    KillSupporter (SingletonResources<DataCenter>.Instance.SupporterManager.GetRandomAliveSupporterId (), modifier);
  }
  
  public void KillSupporter (int id, float modifier) {
    // Если есть статус защитного щита, то ничего не делать
    if (SingletonResources<DataCenter>.Instance.IsGuardianShield) {
      return;
    }

    Debug.Log ("KillRandomSupporter id: " + id);
    
    // An id of -1 means no supporter could be chosen, and then nothing happens.
    if (id != -1) {
      AudioManager.Instance.PlayVoice ("Voice/Supporters/KillSupporter_" + UnityEngine.Random.Range (0, 3));
      
      // Мертвая поддержка
      Supporter supporter = ObjectManager.Instance.Supporters[id];
      
      // Подсчитать время смерти поддержки
      float deadTime = SingletonScriptableObject<GameConfig>.Instance.GetRecoverTime (id) * (1.0f - modifier) * (1 + (float)SingletonResources<DataCenter>.Instance.ArtifactManager.SupporterDeathTimeModifier);
      
      // Поддержка умирает
      supporter.Die (deadTime);
      
      // Сохранить данные до убийства поддержки
      double currentDPS = SingletonResources<DataCenter>.Instance.HeroData.Damage;
      float currentMoneyModifier = SingletonResources<DataCenter>.Instance.GoldModifier;
      float currentCriticalDamageModifier = SingletonResources<DataCenter>.Instance.CriticalDamageModifier;

      // Обновить данные эффектов
      SingletonResources<DataCenter>.Instance.UpdateSupporterRelatedData (id);

      // Сохранить разницу данных до и после мертвячка
      SingletonResources<DataCenter>.Instance.SupporterDeadData = new DeadData (currentDPS - SingletonResources<DataCenter>.Instance.HeroData.Damage, currentMoneyModifier - SingletonResources<DataCenter>.Instance.GoldModifier, currentCriticalDamageModifier - SingletonResources<DataCenter>.Instance.CriticalDamageModifier);

			// Okno in app purchase recovery supporter
      InterfaceController.Instance.ShowSupporterRecoverWindow (id);

			if (onSupporterDead != null) {
				onSupporterDead (id);
			}
		}
	}

	public void RecoverSupporter (int id, float discount = 0f) {
    long price = SingletonScriptableObject<GameConfig>.Instance.GetRecoverPrice (SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].DeadTime, discount);
    // A negative price is counted as free.
    long realPrice = price > 0 ? price : 0;

    if (SingletonResources<DataCenter>.Instance.Crystals >= realPrice) {
			// Воскрешение поддержки
			ObjectManager.Instance.Supporters[id].Recover ();

			// Обновить данные эффектов
			SingletonResources<DataCenter>.Instance.UpdateSupporterRelatedData (id);

			ChangeCrystals (-realPrice);

			// Запись статистика
			Statistics.RecoveredSupporters++;

			// Проверка достижения
			SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress (16, Statistics.RecoveredSupporters);

			if (onSupporterRecover != null) {
				onSupporterRecover (id);
			}
		}
	}
  
	public int BuyArtifact () {
    long price = SingletonScriptableObject<GameConfig>.Instance.GetNextArtifactPrice ((int)SingletonResources<DataCenter>.Instance.ArtifactManager.OwnedArtifactCount);

    // A purchase needs the fragments and at least one artifact still available. The price depends
    // on how many artifacts are owned.
    if (SingletonResources<DataCenter>.Instance.Fragments >= price && SingletonResources<DataCenter>.Instance.ArtifactManager.AvailableArtifactCount > 0) {
			Dictionary<int, float> probabilities = SingletonResources<DataCenter>.Instance.ArtifactManager.GetAvailableArtifactsProbabilities ();
      
      // Если есть доступные для покупки артефакты найдены вероятности для рандомизации
			if (probabilities.Count > 0) {
				// Покупка случайного id по рандомизации
        int artifactId = Calculation.GetRandomIdInSet (probabilities);

				// Получить выпавший артефакт
        Artifact artifact = SingletonResources<DataCenter>.Instance.ArtifactManager.Artifacts[artifactId];
        artifact.Level = 1;
        SingletonResources<DataCenter>.Instance.ArtifactManager.UpdateParams (artifact);
        SingletonResources<DataCenter>.Instance.ArtifactManager.UpdateTotalDamageModifier ();

        // Обновить данные связанные с эффектом этого артефакта
        SingletonResources<DataCenter>.Instance.UpdateData (artifact.effectType, artifact.activeSkillId);

        // Обновить данные связанные с эффектом AllDamage
        SingletonResources<DataCenter>.Instance.UpdateData (E_EffectType.AllDamage);

        ChangeFragments (-price);

        // Запись статистика
				if (Statistics.OwnedArtifacts < (int)SingletonResources<DataCenter>.Instance.ArtifactManager.OwnedArtifactCount) {
					Statistics.OwnedArtifacts = (int)SingletonResources<DataCenter>.Instance.ArtifactManager.OwnedArtifactCount;
				}

				// Проверка достижения
				SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress (4, Statistics.OwnedArtifacts);
				
				if (onBuyArtifact != null) {
          onBuyArtifact (artifact.id);
				}

        return artifact.id;
			}
		}

    return -1;
	}

  public bool SellArtifact (int id) {
    int artifactCount = (int)SingletonResources<DataCenter>.Instance.ArtifactManager.OwnedArtifactCount;
    // Selling costs crystals, and the price depends on how many artifacts are owned before the
    // sale.
    long price = SingletonScriptableObject<GameConfig>.Instance.GetArtifactSellPrice (artifactCount);
		
    if (SingletonResources<DataCenter>.Instance.Crystals >= price) {
      Artifact artifact = SingletonResources<DataCenter>.Instance.ArtifactManager.Artifacts[id];

      // Подсчитать возврат фрагментов
      long fragments = SingletonScriptableObject<GameConfig>.Instance.GetArtifactReturnValue (artifact.Level, artifactCount, artifact.costCoX, artifact.costCoY);

      // Продать артефакт
      artifact.Level = 0;
      
      // Обновить параметры активного артефакта
      SingletonResources<DataCenter>.Instance.ArtifactManager.UpdateParams (artifact);
      SingletonResources<DataCenter>.Instance.ArtifactManager.UpdateTotalDamageModifier ();

      // Обновить данные связанные с эффектом этого артефакта
      SingletonResources<DataCenter>.Instance.UpdateData (artifact.effectType, artifact.activeSkillId);

      // Обновить данные связанные с эффектом AllDamage
      SingletonResources<DataCenter>.Instance.UpdateData (E_EffectType.AllDamage);

      ChangeCrystals (-price);

      // The refund is added to the cache and then collected straight away. ChangeFragments takes
      // it back off the cache, so the cache is left as it was.
      SingletonResources<DataCenter>.Instance.CachedFragments += fragments;
      ChangeFragments (fragments);

      // Запись статистика
      Statistics.SelledArtifacts++;

      // Проверка достижения
      SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress (5, Statistics.SelledArtifacts);

      if (onSellArtifact != null) {
        onSellArtifact (artifact.id);
      }

      return true;
    }

    return false;
	}

  public bool UpgradeArtifact (int id) {
    Artifact artifact = SingletonResources<DataCenter>.Instance.ArtifactManager.Artifacts[id];

    // Если стоит режим бесконечного апгрейда или текущий уровень меньше максимального
    if (artifact.levelMax == -1 || artifact.Level < artifact.levelMax) {
      long price = SingletonScriptableObject<GameConfig>.Instance.GetArtifactUpgradePrice (artifact.Level, artifact.costCoX, artifact.costCoY);
      
      if (SingletonResources<DataCenter>.Instance.Fragments >= price) {
        AudioManager.Instance.PlaySound ("Sounds/Upgrade");

        artifact.Level++;

        // Обновить параметры активного артефакта
        SingletonResources<DataCenter>.Instance.ArtifactManager.UpdateParams (artifact);
        SingletonResources<DataCenter>.Instance.ArtifactManager.UpdateTotalDamageModifier ();

        // Обновить данные связанные с эффектом этого артефакта
        SingletonResources<DataCenter>.Instance.UpdateData (artifact.effectType, artifact.activeSkillId);

        // Обновить данные связанные с эффектом AllDamage
        SingletonResources<DataCenter>.Instance.UpdateData (E_EffectType.AllDamage);

        ChangeFragments (-price);
        
        return true;
      }
    }

    return false;
  }

  // Получить награду за клик на попугая ---------------------------------------
  public void CollectRobotBonus (int id) {
    RobotEffect robotEffect = SingletonResources<DataCenter>.Instance.RobotEffectManager.RobotEffects[id];

    // The voice line plays only for plain rewards, not for skill or ad rewards.
    if (robotEffect.activeSkillId < 0 && !robotEffect.isPerAds) {
      AudioManager.Instance.PlayVoice ("Voice/CollectRobotBonus_" + UnityEngine.Random.Range (0, 3));
    }

    switch (robotEffect.id) {
      // Монеты ------------------------------------------------
      case 0: 
      // Robot gold is a fraction of the whole stage's monster gold. For example, 1000 gold for the
      // stage with a value of 0.2 drops 200.
      case 6: {
        // Определяет какое количество монет должно дропнуться. Тип выбирается на основе id
        Gift gift = new Gift (E_GiftCurrency.Golds, SingletonResources<DataCenter>.Instance.TotalStageMonsterGold (SingletonResources<DataCenter>.Instance.StageManager.CurrentStage) * (float)robotEffect.value);

        DropGold ((double)gift.value, UnityEngine.Random.Range (8, 14), ObjectManager.Instance.Robot.GetPosition ());

        break;
      }
      // Бонусные кристалы -------------------------------
      case 1: {
        DropCrystals ((long)(float)robotEffect.value, UnityEngine.Random.Range (8, 14), ObjectManager.Instance.Robot.GetPosition ());

        break;
      }
      // Взять контроль ----------------------------------
      case 2:
      case 3: {
        // Skills from the robot are used with isUseRobot, so they get the extra base power and do
        // not become the last used skill.
        Instance.UseActiveSkill (robotEffect.activeSkillId, true);

        break;
      }
      // Удвоить награду от времени путешествия
      case 4: {
        DropCrystals ((long)(float)robotEffect.value, UnityEngine.Random.Range (8, 14), ObjectManager.Instance.Robot.GetPosition ());

        break;
      }
      // Временное увеличение урона активных скилов
      case 5: {
        // Включить модификатор
        SingletonResources<DataCenter>.Instance.RobotDamageModifier += (float)robotEffect.value;

        break;
      }
    }

    // Обновить данные связанные с эффектом RobotEffect
    SingletonResources<DataCenter>.Instance.UpdateData (robotEffect.effectType);

    // Запись статистика
    Statistics.CollectedRobotBonus++;

    // Проверка достижения
    SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress (12, Statistics.CollectedRobotBonus);
  }

  public void CollectGift (Gift[] gifts) {
    for (int i = 0; i < gifts.Length; i++) {
      CollectGift (gifts[i]);
    }
  }

  // Отдать игровой подарок
  public void CollectGift (Gift gift) {
    // Currencies that can be picked up are dropped in the world and cached until collected.
    // Potions, gain points and modifiers are applied at once.
    switch (gift.currency) {
    case E_GiftCurrency.Crystals:
      DropCrystals ((long)gift.value);
      break;
    case E_GiftCurrency.Fragments:
      DropFragments ((long)gift.value);
      break;
    case E_GiftCurrency.TimeTravelPotion:
      SingletonResources<DataCenter>.Instance.TimeTravelPotion += (int)gift.value;
      break;
    case E_GiftCurrency.GainPoint:
      // Gain points wait in a cache and are handed out to random supporters in
      // DistributeGainPoint.
      SingletonResources<DataCenter>.Instance.CachedGainPoint += (int)gift.value;
      break;
    case E_GiftCurrency.EventPoint:
      ChangeEventPoint ((int)gift.value);
      break;
    case E_GiftCurrency.Golds:
      // Определяет какое количество монет должно дропнуться. Тип выбирается на основе id
      DropGold ((double)gift.value, UnityEngine.Random.Range (8, 14));
      break;
    case E_GiftCurrency.RemoveEnemy:
      SingletonResources<DataCenter>.Instance.StoreEnemyCountModifier += (int)gift.value;
      
      // Обновить данные связанные с эффектом StageMonster
      SingletonResources<DataCenter>.Instance.UpdateData (E_EffectType.StageMonster);

      break;
    case E_GiftCurrency.TotalDPS:
      // Включить модификатор 
      SingletonResources<DataCenter>.Instance.RobotDamageModifier += (float)gift.value;
      
      // Обновить данные связанные с эффектом AllDamage
      SingletonResources<DataCenter>.Instance.UpdateData (E_EffectType.AllDamage);
      break;
    }

    // Сохранить кэш
    PlayerPrefs.Save ();
  }

  // Использовать путешествие во времени
  public void UseTimeTravel () {
    StartCoroutine (UseTimeTravelProcess ());
  }

  IEnumerator UseTimeTravelProcess () {
    AudioManager.Instance.PlayVoice ("Voice/UseTimeTravel_" + UnityEngine.Random.Range (0, 2));

    long fragments = SingletonResources<DataCenter>.Instance.GetTimeTravelBonus (true);
    SingletonResources<DataCenter>.Instance.IsTimeTravelling = true;
    SingletonResources<DataCenter>.Instance.TimeTravelBonus = fragments;

    // Подписываемся на событие завершения анимации и после того как завершила анимация, удаляем все данные
    SceneController.Instance.Preloader.onEndInAnimation += () => {
      SingletonResources<DataCenter>.Instance.WipeTimeTravel ();
    };

    SceneController.Instance.LoadScene ("Scenes/GameScene");

    yield break;
  }

  // Получить награду за достижение
  public void CollectAchievementReward (int id) {
    Achievement achievement = SingletonResources<DataCenter>.Instance.AchievementManager.Achievements[id];

    if (achievement.IsReward ()) {
      AudioManager.Instance.PlaySound ("Sounds/AchievementOk");

      // Дать награду кристалами
      Gift gift = new Gift (E_GiftCurrency.Crystals, (int)SingletonScriptableObject<GameConfig>.Instance.achievementRewards [achievement.RewardLevel]);
      DropCrystals ((int)SingletonScriptableObject<GameConfig>.Instance.achievementRewards [achievement.RewardLevel], UnityEngine.Random.Range (8, 14));
      
      // Показать окно о получении подарка
      InterfaceController.Instance.ShowGotGiftWindow (gift);

      // Увеличить уровень награды достижения
      achievement.RewardLevel++;

      if (onCollectAchievementReward != null) {
        onCollectAchievementReward (achievement.id);
      }
    }
  }
  
  // Бонус игровой активности -----------------------------------------------------------------
  // Проверка ежедневной награды
  public bool CheckActivityBonus () {
    // Проверка на следущий день
    if (DateTime.UtcNow.Date > SingletonResources<DataCenter>.Instance.LastActivityBonusTime.ToDateTime ().Date) {
      // Сохранить время последнего бонуса
      SingletonResources<DataCenter>.Instance.LastActivityBonusTime = System.DateTime.UtcNow.Ticks;

      // Сбросить игровое время
      SingletonResources<DataCenter>.Instance.InGameTodayTime = 0;

      // Сбросить счетчик полученных наград
      SingletonResources<DataCenter>.Instance.CollectActiveBonusCount = 0;
    }

    // Если получен не весь список наград
    if (SingletonResources<DataCenter>.Instance.CollectActiveBonusCount < SingletonResources<DataCenter>.Instance.ActivityBonusManager.ActivityBonuses.Length) {
      // Если выполнено условие для получения бонуса
      if (SingletonResources<DataCenter>.Instance.ActivityBonusManager.ActivityBonuses[SingletonResources<DataCenter>.Instance.CollectActiveBonusCount].condition <= SingletonResources<DataCenter>.Instance.InGameTodayTime) {
        // Включить кнопку награды
        return true;
      }
    }

    return false;
  }

  // Получить подарок за выполнения игрового условия
  public void CollectActivityBonus (int id) {
    ActivityBonus activityBonus = SingletonResources<DataCenter>.Instance.ActivityBonusManager.ActivityBonuses[id];

    // Увеличить счетчик полученных наград
    SingletonResources<DataCenter>.Instance.CollectActiveBonusCount ++;
    
    CollectGift (activityBonus.gift);

    // Запуск окна игрового подарка
    InterfaceController.Instance.ShowGotGiftWindow (activityBonus.gift);
  }
  
  // Бонус ежедневной награды -----------------------------------------------------------------
  // Проверка ежедневной награды
  public bool CheckDailyReward () {
    DateTime lastDailyRewardTime = SingletonResources<DataCenter>.Instance.LastDailyRewardTime.ToDateTime ();

    // Проверка на другой месяц, в случае если игрок взял последнию дневную награду в этом месяце, а потом пришел в следущем месяце, тогда счетчик сбрасывается
    if (DateTime.UtcNow.Month != lastDailyRewardTime.Month) {
      SingletonResources<DataCenter>.Instance.CollectDailyRewardCount = 0;
    }

    // Проверка на следущий день
    if (DateTime.UtcNow.Date > lastDailyRewardTime.Date && SingletonResources<DataCenter>.Instance.CollectDailyRewardCount < SingletonResources<DataCenter>.Instance.DailyRewardManager.DailyRewards.Length) {
      // Включить кнопку награды
      return true;
    }

    return false;
  }
  
  // Взять ежедневную награду
  public void CollectDailyReward () {
    StartCoroutine (CollectDailyRewardProcess ());
  }

  IEnumerator CollectDailyRewardProcess () {
    // Проверить наличие времени
    yield return CheatController.Instance.CheckTime ();

    // Проверка ежедневного бонуса
    if (!CheckDailyReward ()) {
      yield break;
    }

    DailyReward dailyReward = SingletonResources<DataCenter>.Instance.GetDailyReward (SingletonResources<DataCenter>.Instance.CollectDailyRewardCount);

    // Проверка на кристаллы больше прочего
    CollectGift (dailyReward.gifts);
    
    // Увеличить счетчик полученных наград
    SingletonResources<DataCenter>.Instance.CollectDailyRewardCount++;
    
    // Сохранить время последней дневной награды
    SingletonResources<DataCenter>.Instance.LastDailyRewardTime = System.DateTime.UtcNow.Ticks;
    
    WindowManager.Instance.GetWindow<DailyWindow> ().UiTabs.ActiveTabContent.UpdateContent ();

    InterfaceController.Instance.ShowGotGiftWindow (dailyReward.gifts);
  }
  
  // Бонус за офлайн игру ------------------------------------------------------------------
  // Проверить награду за офлайн
  bool CheckOfflineBonus () {
    // Если награда равелась 0, то не проверять дальше
    if (DataCenter.OfflineBonusGold > 0) {
      return true;
    }
    else if (DataCenter.IsCheckOfflineBonus == true) {
      return false;
    }

    // Указать что стадия была проверена на награду
    DataCenter.IsCheckOfflineBonus = true;

    // Получить сек прошедших в оффлайне
    int offlineTimeInSeconds = SingletonResources<DataCenter>.Instance.GetOfflineTimeSeconds ();

    Debug.Log ("offlineTimeInSeconds: " + offlineTimeInSeconds);

    int notificationOfflineBonusTime = 0;
    // The largest threshold reached is kept. With thresholds 3600, 7200 and 14400 and 9000 s
    // offline, 7200 is used, and below the first threshold there is no bonus.
    for (int i = 0; i < SingletonScriptableObject<GameConfig>.Instance.notificationOfflineBonusTimes.Length; i++) {
      if (offlineTimeInSeconds >= SingletonScriptableObject<GameConfig>.Instance.notificationOfflineBonusTimes[i]) {
        notificationOfflineBonusTime = SingletonScriptableObject<GameConfig>.Instance.notificationOfflineBonusTimes[i];
      }
    }

    // Если время нотификации имеется, то проверить есть ли награда
    if (notificationOfflineBonusTime > 0) {
      // Вычислить награду за офлайн
      DataCenter.OfflineBonusGold = SingletonResources<DataCenter>.Instance.CalculateOfflineBonus (offlineTimeInSeconds);

      Debug.Log ("CheckOfflineBonus gold: " + DataCenter.OfflineBonusGold.ToDecimalDisplay () + " time: " + offlineTimeInSeconds);

      return true;
    }

    return false;
  }

  // Получить награду за офлайн
  public void CollectOfflineBonus (bool isDouble = false) {
    // Выплачиваем награду
    Gift gift = new Gift (E_GiftCurrency.Golds, DataCenter.OfflineBonusGold * (isDouble ? 2 : 1));

    DropGold ((double)gift.value, UnityEngine.Random.Range (8, 14), InterfaceController.Instance.GetOfflineBonusButtonPosition ());

    // Скрыть кнопку награды
    InterfaceController.Instance.ActiveOfflineBonusButton (false);

    // Отобразить окно с наградой
    InterfaceController.Instance.ShowGotGiftWindow (gift);
    
    // Сброс количества голды
    DataCenter.OfflineBonusGold = 0;

    // Обновить время сохранения для следующего получения награды
    SingletonResources<DataCenter>.Instance.OfflineTime = System.DateTime.UtcNow.Ticks;
  }

  // Покупка товара в игровом магазине
  public void BuyStoreItem (int id) {
    StoreItem storeItem = SingletonResources<DataCenter>.Instance.StoreItemManager.StoreItems[id];

    switch (storeItem.currency) {
    case E_Currency.Ads:
      // Если реклама загружена
      if (AdsController.Instance.IsReady ()) {
        // Подписываемся на событие завершения просмотр видео
        Action<bool> action = (bool value) => {
          // Если был полностью просмотрен ролик, тогда выдать награду
          if (value == true) {
            // Выдача награды
            CollectStoreItem (storeItem.id);
          }
        };

        AdsController.Instance.ShowVideo (action);
      }

      break;
    case E_Currency.Real:
      // Отключить эффект рекламы
      AdsController.IsShowAds = false;

      AdsController.Instance.HideBanner ();

      // Сохранить данные
      PlayerPrefs.Save ();

      // Show window loading
      WindowManager.Instance.GetWindow<LoadingWindow> ().Show (false);

      // Initiate buy
      PurchaseHandler.Instance.InitiatePurchase (storeItem.productId);

      break;
    case E_Currency.Crystal:
      int price = SingletonResources<DataCenter>.Instance.GetStoreItemPrice (storeItem.id);

      // Если пользователь имеет нужную сумму кристаллов для совершения покупки
      if (SingletonResources<DataCenter>.Instance.Crystals >= price) {
        // Выдача награды
        if (CollectStoreItem (storeItem.id)) {
          // Вычитание
          ChangeCrystals (-price);
        }

        // Disable buy enemy event
        if (storeItem.id == 5 && SingletonResources<DataCenter>.Instance.StageManager.EnemyCountInStage == (int)SingletonScriptableObject<GameConfig>.Instance.minEnemyCountInStage) {
          return;
        }
      }

      break;
    }
  }
  
  public void RestoreTransactions () {
    // Show window loading
    WindowManager.Instance.GetWindow<LoadingWindow> ().Show (false);

    // Restore transactions
    PurchaseHandler.Instance.RestoreTransactions ();
  }

  // Выдать товар в игровом магазине
  public bool CollectStoreItem (int id) {
    StoreItem storeItem = SingletonResources<DataCenter>.Instance.StoreItemManager.StoreItems[id];
    
    switch (storeItem.id) {
    // Монеты
    case 0:
    case 3: {
      Gift gift = new Gift (E_GiftCurrency.Golds, SingletonResources<DataCenter>.Instance.TotalStageMonsterGold (SingletonResources<DataCenter>.Instance.StageManager.CurrentStage) * (float)storeItem.value);
      DropGold ((double)gift.value, UnityEngine.Random.Range (8, 14));

      // Отобразить окно с наградой
      InterfaceController.Instance.ShowGotGiftWindow (gift);
        
      break;
    }
    // Кристаллы
    case 1: {
      Gift gift = new Gift (E_GiftCurrency.Crystals, (float)storeItem.value);
      DropCrystals ((int)storeItem.value, UnityEngine.Random.Range (8, 14));

      // Отобразить окно с наградой
      InterfaceController.Instance.ShowGotGiftWindow (gift);

      break;
    }
    // Бонус кристаллами
    case 14:
    case 15:
    case 16:
    case 17:
    case 18: {
      DropCrystals ((int)storeItem.value, UnityEngine.Random.Range (8, 14));

      break;
    }
    // TotalDPS
    case 2:
    case 6: {
      Gift gift = new Gift (E_GiftCurrency.TotalDPS, storeItem.value);

      // Включить модификатор 
      SingletonResources<DataCenter>.Instance.StoreDamageModifier += storeItem.value;

      // Обновить данные связанные с эффектом AllDamage
      SingletonResources<DataCenter>.Instance.UpdateData (E_EffectType.AllDamage);

      // Отобразить окно с наградой
      InterfaceController.Instance.ShowGotGiftWindow (gift);

      break;
    }
    // Фрагменты
    case 4: {
      Gift gift = new Gift (E_GiftCurrency.Fragments, SingletonResources<DataCenter>.Instance.GetTimeTravelBonus (false));
      DropFragments ((long)(double)gift.value);

      // Отобразить окно с наградой
      InterfaceController.Instance.ShowGotGiftWindow (gift);

      break;
    }
    // Убрать врага
    case 5: {
      // Enemies can only be removed while the stage has more than the minimum count.
      if (SingletonResources<DataCenter>.Instance.StageManager.EnemyCountInStage <= (int)SingletonScriptableObject<GameConfig>.Instance.minEnemyCountInStage) {
        return false;
      }

      Gift gift = new Gift (E_GiftCurrency.RemoveEnemy, storeItem.value);
      SingletonResources<DataCenter>.Instance.StoreEnemyCountModifier += (int)storeItem.value;
      
      // Обновить данные связанные с эффектом StageMonster
      SingletonResources<DataCenter>.Instance.UpdateData (E_EffectType.StageMonster);

      // Отобразить окно с наградой
      InterfaceController.Instance.ShowGotGiftWindow (gift);

      break;
    }
    // Защитный щит
    case 7: {
      // The shield is refused if it is already active.
      if (SingletonResources<DataCenter>.Instance.IsGuardianShield) {
        return false;
      }

      SingletonResources<DataCenter>.Instance.IsGuardianShield = true;
      break;
    }
    // Сброс активных скилов
    case 8: {
      // Сброс всех скилов
      foreach (ActiveSkill activeSkill in SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills) {
        if (activeSkill.Status == E_ActiveSkillStatus.Rollback || activeSkill.Status == E_ActiveSkillStatus.Executing) {
          activeSkill.RefreshRollback ();
        }
      }
      break;
    }
    // Убить босса
    case 9: {
      if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyStatus != E_EnemyStatus.Alive) {
        return false;
      }
      SingletonResources<DataCenter>.Instance.CurrentEnemy.InstantlyKill ();
      break;
    }
    // Стартовый набор
    case 10: {
      DropCrystals (300, UnityEngine.Random.Range (8, 14));
      DropFragments (50);
      SingletonResources<DataCenter>.Instance.StoreDamageModifier += 0.1f;
      SingletonResources<DataCenter>.Instance.UpdateData (E_EffectType.AllDamage);
      
      // Записать статус сбора
      User.IsCollectStarterPack = true;
      break;
    }
    // Перманентные монеты
    case 11: {
      SingletonResources<DataCenter>.Instance.StoreGoldPermanentModifier = storeItem.value;

      // Обновить данные связанные с эффектом StageMonster
      SingletonResources<DataCenter>.Instance.UpdateData (E_EffectType.GoldAmount);

      break;
    }
    // Перманентные фрагменты
    case 12: {
      SingletonResources<DataCenter>.Instance.StoreFragmentsPermanentModifier = storeItem.value;
      break;
    }
    // Перманетный DPS
    case 13: {
      SingletonResources<DataCenter>.Instance.StoreDamagePermanentModifier = storeItem.value;

      // Обновить данные связанные с эффектом AllDamage
      SingletonResources<DataCenter>.Instance.UpdateData (E_EffectType.AllDamage);

      break;
    }
    }

    PlayerPrefs.Save ();

    // Only real-money items show the purchase confirmation.
    if (storeItem.currency == E_Currency.Real) {
      // Отобразить сообщение об покупке
      MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
      // This handler is added with += while other windows use =, so it is added on each call.
      messageWindow.onClickOkButton += () => {
        messageWindow.Hide (true);
      };

      messageWindow.Show (string.Format(Localization.Instance.Get("msg_store_buy_item"), string.Format(Localization.Instance.Get("store_item_desc_" + storeItem.id), storeItem.value)), true);
    }

    // GameAnalytics
    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("product:" + storeItem.currency + ":" + storeItem.productId);

    if (onCollectStoreItem != null) {
      onCollectStoreItem (id);
    }

    return true;
  }
  
  // Покупка скинов
  public bool BuySkin (int id) {
    Skin skin = SingletonResources<DataCenter>.Instance.SkinManager.Skins[id];

    switch (skin.currency) {
    case E_Currency.Crystal:
      if (SingletonResources<DataCenter>.Instance.Crystals >= (int)skin.price) {
        ChangeCrystals (-(int)skin.price);
        skin.IsOpen = true;

        PlayerPrefs.Save ();

        return true;
      }
      break;
    case E_Currency.EventPoint:
      if (SingletonResources<DataCenter>.Instance.EventPoint >= (int)skin.price) {
        ChangeEventPoint (-(int)skin.price);
        skin.IsOpen = true;

        PlayerPrefs.Save ();

        return true;
      }

      break;
    }

    return false;
  }

  // Одеть скин
  public void DressSkin (int id) {
    Skin skin = SingletonResources<DataCenter>.Instance.SkinManager.Skins[id];
    DressSkin (skin);
  }

  public void DressSkin (Skin skin) {
    SingletonResources<DataCenter>.Instance.HeroData.SetSkin (skin);
    SingletonResources<DataCenter>.Instance.UpdateSkinsRelatedData ();
  }

  // Присоединиться к событию
  public void JoinEvent () {
    // Показать окно загрузки
    LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
    loadingWindow.Show (false);

    // Вызываем функцию присоединить к эвенту
    NetworkController.Instance.JoinEvent (
      SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Id,
      delegate {
        // Скрыть окно загрузки
        loadingWindow.Hide (false);

        UseTimeTravel ();
      }, 
      delegate (int code, string message) {
        Debug.Log ("Error: " + message + " code: " + code);

        loadingWindow.Hide (false);

        // Отображение окна ошибки
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
        messageWindow.onClickOkButton = () => {
          messageWindow.Hide (true);
        };

        messageWindow.Show (Localization.Instance.Get("error_" + code), true);
    });
  }

  // Open fightning scene
  public void AttackSiege () {
    // Проверка имеется ли попытка апаку
    if (SingletonResources<DataCenter>.Instance.SiegeManager.Siege == null || SingletonResources<DataCenter>.Instance.SiegeManager.Siege.RemainsAttack <= 0) {
      return;
    }

    // Отнять попытку
    SingletonResources<DataCenter>.Instance.SiegeManager.Siege.UseAttack ();

    SceneController.Instance.LoadScene ("Scenes/SiegeScene");
  }

  // Вход в ВК
  public void LoginVk () {
    // Показать окно загрузки
    LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
    loadingWindow.Show (false);

    // Отключить показ pause акции
    AdsController.Instance.IsAvailablePauseAds = false;

    // Вызываем логин ВК для получения токена
    NetworkController.Instance.LoginVk (
      delegate (string value) {
        // Скрыть окно загрузки
        loadingWindow.Hide (false);

        AddSocial (E_SocialType.vk, value);
      }, 
      delegate (int code, string message) {
        loadingWindow.Hide (false);

        // Отображение окна ошибки
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
        messageWindow.onClickOkButton = () => {
          messageWindow.Hide (true);
        };

        messageWindow.Show (Localization.Instance.Get("error_" + code), true);
      });
  }

  // Добавление соц сети
  public void AddSocial (E_SocialType socialType, string socialToken) {
    // Показать окно загрузки
    LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
    loadingWindow.Show (false);

    // Вызываем функцию авторизации через соц сеть
    NetworkController.Instance.AddSocial (socialType, socialToken, 
      delegate { 
        // Скрыть окно загрузки
        loadingWindow.Hide (false);

        // Записать данные пользователя
        User.SocialType = socialType.ToString ();
        User.SocialToken = socialToken;

        // Сохранить PlayerPrefs данные
        PlayerPrefs.Save ();

        // Сохранить сразу игровой прогрес авторизованного пользователя
        SaveProgress ();
      },
      delegate (int code, string message) {
        loadingWindow.Hide (false);

        // Если была найдена связь соц сети и пользователя
        if (code == 411) {
          // Окно информации об том, то это аккаунт уже прикреплен
          MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
          messageWindow.onClickCancelButton = () => {
            messageWindow.Hide (true);
          };

          messageWindow.onClickOkButton = () => {
            messageWindow.Hide (true);
            
            // Запросить все данные касательно аккаунта привязанного к этой соц сети
            StartCoroutine (QueryGetBySocial (socialType, socialToken));
          };

          messageWindow.Show (Localization.Instance.Get("error_" + code), true);
        } else {
          // Отображение окна ошибки
          MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
          messageWindow.onClickOkButton = () => {
            messageWindow.Hide (true);
          };

          messageWindow.Show (Localization.Instance.Get("error_" + code), true);
        }
      });
  }

  IEnumerator QueryGetBySocial (E_SocialType socialType, string socialToken) {
    // Показать окно загрузки
    LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
    loadingWindow.Show (false);

    // Запрос на получение Id аккаунта, SessionKey
    Response.User responseUser = null;
    UnityWebRequest getBySocial = NetworkController.Instance.GetBySocial (socialType, socialToken, 
      delegate (Response.User value) {
        responseUser = value;
      },
      delegate (int code, string message) {
        // Скрыть окно загрузки
        loadingWindow.Hide (false);

        // Отображение окна ошибки
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
        messageWindow.onClickOkButton = () => {
          messageWindow.Hide (true);
        };

        messageWindow.Show (Localization.Instance.Get("error_" + code), true);
      });

    while (!getBySocial.isDone) {
      yield return null;
    }

    yield return null;

    // Если есть получен id аккаунт, тогда ищем игровой прогресс
    if (responseUser == null) {
      yield break;
    }
    
    // Запрос на получение игрового прогресса
    Progress progress = null;
    UnityWebRequest getProgress = NetworkController.Instance.GetProgress (responseUser.session_key, 
      delegate (Progress value) {
        // Скрыть окно загрузки
        loadingWindow.Hide (false);

        progress = value;
      },
      delegate (int code, string message) {
        // Скрыть окно загрузки
        loadingWindow.Hide (false);

        // Отображение окна ошибки
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
        messageWindow.onClickOkButton = () => {
          messageWindow.Hide (true);
        };

        messageWindow.Show (Localization.Instance.Get("error_" + code), true);
      });

    while (!getProgress.isDone) {
      yield return null;
    }

    yield return null;

    // Если игрок первый раз запустил игру, а экаунт уже найден, тогда скрыть туториал
    if (TutorialController.IsComplete == false) {
      TutorialController.IsComplete = true;
      
      TutorialController.Instance.DestroyTutorial ();
    }

    // Если прогресс не пришел, то прекратить выполнение
    if (progress == null) {
      yield break;
    }
    
    // Сохранить данные пользователя
    SceneController.Instance.Preloader.onEndInAnimation += () => {
      // Удалить все данные
      SingletonResources<DataCenter>.Instance.WipeAll (true);
      
      // Записать данные пользователя
      User.Id = responseUser.user_id;
      User.SessionKey = responseUser.session_key;
      User.SocialType = socialType.ToString ();
      User.SocialToken = socialToken;

      // Сохранить PlayerPrefs данные
      PlayerPrefs.Save ();

      if (progress.CheckProgress ()) {
        // Установить игровой прогресс
        SingletonResources<DataCenter>.Instance.SetProgress (progress, true);
      }
    };
    
    SceneController.Instance.LoadScene ("Scenes/GameScene");
  }

  // Перезапрос авторизованного пользователя после провала синхронизации
  public void RepeateLoginVk () {
    // Показать окно загрузки
    LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
    loadingWindow.Show (false);

    // Вызываем логин ВК для получения токена
    NetworkController.Instance.LoginVk (
      delegate (string value) {
        // Скрыть окно загрузки
        loadingWindow.Hide (false);

        SetSocialToken (E_SocialType.vk, value);
      }, 
      delegate (int code, string message) {
        loadingWindow.Hide (false);

        // Отображение окна ошибки
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
        messageWindow.onClickOkButton = () => {
          messageWindow.Hide (true);
        };

        messageWindow.Show (Localization.Instance.Get("error_" + code), true);
      });
  }

  // Установка нового токена для социальной сети
  public void SetSocialToken (E_SocialType socialType, string socialToken) {
    // Показать окно загрузки
    LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
    loadingWindow.Show (false);

    // Вызываем функцию авторизации через соц сеть
    NetworkController.Instance.SetSocialToken (socialType, socialToken, delegate { 
        // Скрыть окно загрузки
        loadingWindow.Hide (false);

        // Записать данные пользователя
        User.SocialType = socialType.ToString ();
        User.SocialToken = socialToken;

        // Сохранить PlayerPrefs данные
        PlayerPrefs.Save ();
      },
      delegate (int code, string message) {
        loadingWindow.Hide (false);

        // Отображение окна ошибки
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
        messageWindow.onClickOkButton = () => {
          messageWindow.Hide (true);
        };

        messageWindow.Show (Localization.Instance.Get("error_" + code), true);
      });
  }

  // Удаление всего прогресса и переход на сцену авторизации
  public void LogoutUser () {
    // Сохранить перед выходом
    StartCoroutine (RequestSaveProgress ());

    SceneController.Instance.Preloader.onEndInAnimation += () => {
      SingletonResources<DataCenter>.Instance.WipeAll (true);
    };

    // Загрузить сцену входа
    SceneController.Instance.LoadScene ("Scenes/LoadingScene");
  }

  // Получение обновленных данных по авторизованному пользователю
  public void LoadProgress () {
    // Показать окно загрузки
    LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
    loadingWindow.Show (false);

    // Запрос на получение игрового прогресса
    NetworkController.Instance.GetProgress (
      delegate (Progress value) {
        // Скрыть окно загрузки
        loadingWindow.Hide (false);

        if (value.CheckProgress ()) {
          // Достаточно сложный процесс
          SceneController.Instance.Preloader.onEndInAnimation += () => {
            // Обновить данные пользователя
            SingletonResources<DataCenter>.Instance.WipeAll (false);

            // Установить игровой прогресс
            SingletonResources<DataCenter>.Instance.SetProgress (value, true);
          };

          // Перезагрузить уровень
          SceneController.Instance.LoadScene ("Scenes/GameScene");
        }
        else {
          // Отображение окна ошибки
          MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
          messageWindow.onClickOkButton = () => {
            messageWindow.Hide (true);
          };

          messageWindow.Show (Localization.Instance.Get("error_load_progress"), true);
        }
      }, 
      delegate (int code, string message) {
        loadingWindow.Hide (false);

        // Отображение окна ошибки
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
        messageWindow.onClickOkButton = () => {
          messageWindow.Hide (true);
        };

        messageWindow.Show (Localization.Instance.Get("error_" + code), true);
      });
  }

  // Сохранение прогресса
  public void SaveProgress () {
    Debug.Log ("Saving progress");

    // Отправка запроса на сохранение
    StartCoroutine (QuerySaveProgress ());
  }
  
  IEnumerator QuerySaveProgress () {
    // Показать окно загрузки
    LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
    loadingWindow.Show (false);
    
    UnityWebRequest setProgress = NetworkController.Instance.SetProgress (DataCenter.Instance.GetProgress (), delegate {
      // Скрыть окно загрузки
      loadingWindow.Hide (false);
      
      // Отображение окна уведомления
      MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
      messageWindow.onClickOkButton = () => {
        messageWindow.Hide (true);
      };

      messageWindow.Show (Localization.Instance.Get("msg_save_progress"), true);
    }, delegate (int code, string message) {
      // Скрыть окно загрузки
      loadingWindow.Hide (false);

      // Отображение окна ошибки
      MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow> ();
      messageWindow.onClickOkButton = () => {
        messageWindow.Hide (true);
      };

      messageWindow.Show (Localization.Instance.Get("error_" + code), true);
    });

    while (!setProgress.isDone) {
      yield return null;
    }

    yield return null;
  }

  // Сменить язык локализации
  public void ChangeLanguege (SystemLanguage systemLanguage) {
    SceneController.Instance.Preloader.onEndInAnimation += () => {
      // Установить язык в системе
      Localization.Instance.SetLanguage (systemLanguage); 
    };

    // Перезагрузить уровень
    SceneController.Instance.LoadScene ("Scenes/GameScene");
  }
}
