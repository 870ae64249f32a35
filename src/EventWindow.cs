/*
 * Shows the current event's description, its rank rewards and, while the event runs, a leaderboard
 * fetched from the server. The first Show builds the reward cells and eleven leaderboard rows from
 * prefabs, then UpdateContent lays out the panel by event status. In Start it runs a coroutine
 * that uploads the local score if it is unsynced, then requests the ranks. The rank response fills
 * the leaderboard, can raise the stored score, and moves the reward highlight to the player's
 * rank. Timer and status subscriptions exist only while the window is enabled, and Hide aborts
 * pending requests and clears callbacks.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class EventWindow : Window
{
    public Action onClickCloseButton;
    public Action onClickButton;

    [SerializeField]
    private RectTransform  rectTransform;
    [SerializeField]
    private Text  eventTitleText;
    [SerializeField]
    private Text  eventDescText;
    [SerializeField]
    private ScrollRect  eventRewardScrollRect;
    [SerializeField]
    private UiEventRewardCell  uiEventRewardCellPrefab;
    [SerializeField]
    private GameObject  leaderboardPanelGO;
    [SerializeField]
    private Text  leaderboardTitleText;
    [SerializeField]
    private Text  leaderboardRankText;
    [SerializeField]
    private Text  leaderboardNameText;
    [SerializeField]
    private Text  leaderboardScoreText;
    [SerializeField]
    private GameObject  loadingGO;
    [SerializeField]
    private GameObject  leaderboardCellsGO;
    [SerializeField]
    private UiLeaderboardCell  uiLeaderboardCellPrefab;
    [SerializeField]
    private Text  timerDescText;
    [SerializeField]
    private Text  timerText;
    [SerializeField]
    private Button  button;
    [SerializeField]
    private Text  buttonText;

    /// <summary>
    /// Null until the first Show; a non-null value marks the cells as built.
    /// </summary>
    UiEventRewardCell[] uiEventRewardCells = null;
    UiLeaderboardCell[] uiLeaderboardCells = null;

    Response.Member[] responseMembers = null;
    /// <summary>
    /// Player rank from the last leaderboard, passed to GetEventReward; reset to 0 in the Wait
    /// state.
    /// </summary>
    int currRank = 0;
    MyEvent currEvent;

    Coroutine receivingEventRanksCoroutine = null;
    UnityWebRequest setScoreEventRequest = null;
    UnityWebRequest getEventRanksRequest = null;

    void OnEnable()
    {
        TimeManager.onEverySecondUpdate += OnTimerUpdate;

        EventManager.onEventStatusChanged += OnEventStatusChanged;
    }

    void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= OnTimerUpdate;

        EventManager.onEventStatusChanged -= OnEventStatusChanged;
    }

    /// <summary>
    /// An ending event closes the window; any other status re-lays it out.
    /// </summary>
    void OnEventStatusChanged(E_EventStatus eventStatus)
    {
        if (eventStatus == E_EventStatus.End)
        {
            Hide();
        }
        else
        {
            UpdateContent();
        }
    }

    public override void Show(bool animation = true)
    {
        base.Show(animation);

        currEvent = DataCenter.Instance.EventManager.CurrentEvent;

        eventTitleText.text = Localization.Instance.Get("event_title");
        eventDescText.text = Localization.Instance.Get("event_desc_" + (int)currEvent.EventType);

        // Init event reward
        if (uiEventRewardCells == null)
        {
            EventReward[] eventRewards = DataCenter.Instance.EventManager.EventRewards;
            uiEventRewardCells = new UiEventRewardCell[eventRewards.Length];
            for (int i = 0; i < uiEventRewardCells.Length; i++)
            {
                // Cell i shows reward i, and UpdateEventRewards indexes cells by eventReward.id,
                // so ids must equal array positions. The prefab is destroyed afterwards, so this
                // block can run only once.
                uiEventRewardCells[i] = Instantiate(uiEventRewardCellPrefab, uiEventRewardCellPrefab.transform.parent);
                uiEventRewardCells[i].gameObject.SetActive(true);
                uiEventRewardCells[i].Init(eventRewards[i]);
            }
            Destroy(uiEventRewardCellPrefab.gameObject);
        }

        // Init Leaderboard
        leaderboardTitleText.text = Localization.Instance.Get("leaderboard_title");
        leaderboardRankText.text = Localization.Instance.Get("leaderboard_rank");
        leaderboardNameText.text = Localization.Instance.Get("leaderboard_name");
        leaderboardScoreText.text = Localization.Instance.Get("leaderboard_score_" + (int)currEvent.EventType);
        if (uiLeaderboardCells == null)
        {
            // Eleven fixed rows; rows past the eleventh member in a response are not shown.
            uiLeaderboardCells = new UiLeaderboardCell[11];
            for (int i = 0; i < uiLeaderboardCells.Length; i++)
            {
                uiLeaderboardCells[i] = Instantiate(uiLeaderboardCellPrefab, uiLeaderboardCellPrefab.transform.parent);
                uiLeaderboardCells[i].gameObject.SetActive(true);
            }
            Destroy(uiLeaderboardCellPrefab.gameObject);
        }

        UpdateContent();
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        StopReceivingEventRanks();

        onClickCloseButton = null;
        onClickButton = null;
    }

    void UpdateContent()
    {
        switch (currEvent.EventStatus)
        {
            case E_EventStatus.Wait:
                // The 730 width hides the leaderboard side and 1330 shows it; the current height
                // is kept.
                rectTransform.sizeDelta = new Vector2(730, rectTransform.rect.height);
                leaderboardPanelGO.SetActive(false);
                timerDescText.text = Localization.Instance.Get("event_timer_desc_wait");
				currRank = 0;
                UpdateEventRewards();
                break;
            case E_EventStatus.Start:
                rectTransform.sizeDelta = new Vector2(1330, rectTransform.rect.height);
                leaderboardPanelGO.SetActive(true);
                timerDescText.text = Localization.Instance.Get("event_timer_desc_start");

                if (currEvent.IsMemeber)
                {
                    buttonText.text = Localization.Instance.Get("continue");
                }
                else
                {
                    buttonText.text = Localization.Instance.Get("join");
                }

                UpdateEventRewards();

                // Clearing the response puts the leaderboard into its loading view until new ranks
                // arrive.
                responseMembers = null;
                UpdateLeaderBoard();

                // Stops any earlier fetch so two coroutines never write responseMembers.
                StopReceivingEventRanks();
                receivingEventRanksCoroutine = StartCoroutine(ReceivingEventRanks());
                break;
        }
    }

    void UpdateEventRewards()
    {
        EventReward eventReward = DataCenter.Instance.EventManager.GetEventReward(currRank);

        for (int i = 0; i < uiEventRewardCells.Length; i++)
        {
            uiEventRewardCells[i].SetSelect(false);
        }

        if (eventReward != null)
        {
            uiEventRewardCells[eventReward.id].SetSelect(true);
        }

        // Scrolls to put the highlighted reward in view, or to the top when there is none.
        eventRewardScrollRect.verticalNormalizedPosition = GetEventRewardScrollPosition(eventReward);
    }

    float GetEventRewardScrollPosition(EventReward eventReward)
    {
        if (eventReward == null)
        {
            return 1f;
        }

        // Normalized scroll, where 1 is the top, that centers the cell in the viewport. For
        // example, with content 1000, viewport 400, and a cell at y -500 that is 100 tall: (500 +
        // 50 - 200) / 600 ≈ 0.583, giving 0.417.
        float scrollPosition = 1f - (1f / (eventRewardScrollRect.content.rect.height - eventRewardScrollRect.viewport.rect.height)) * (Math.Abs(uiEventRewardCells[eventReward.id].RectTransform.anchoredPosition.y) + uiEventRewardCells[eventReward.id].RectTransform.rect.height / 2f - eventRewardScrollRect.viewport.rect.height / 2f);

        if (scrollPosition < 0f)
        {
            scrollPosition = 0f;
        }
        else if (scrollPosition > 1f)
        {
            scrollPosition = 1f;
        }

        return scrollPosition;
    }

    void UpdateLeaderBoard()
    {
        if (responseMembers == null)
        {
            loadingGO.SetActive(true);
            leaderboardCellsGO.SetActive(false);
        }
        else
        {
            loadingGO.SetActive(false);
            leaderboardCellsGO.SetActive(true);

            for (int i = 0; i < uiLeaderboardCells.Length; i++)
            {
                if (i < responseMembers.Length)
                {
                    bool isCurr = false;
                    // The player's own row sets currRank. A higher server score replaces the local
                    // one and counts as synced, so it is not uploaded back.
                    if (responseMembers[i].id == User.Id)
                    {
                        currRank = responseMembers[i].rank;
                        isCurr = true;

                        if (currEvent.Score < responseMembers[i].score)
                        {
                            currEvent.Score = responseMembers[i].score;
                            currEvent.IsSyncScore = true;
                        }
                    }

                    uiLeaderboardCells[i].gameObject.SetActive(true);
                    uiLeaderboardCells[i].Set(responseMembers[i].rank, responseMembers[i].name, responseMembers[i].score, isCurr);
                }
                else
                {
                    uiLeaderboardCells[i].gameObject.SetActive(false);
                }
            }
        }
    }

    void OnTimerUpdate()
    {
        if (currEvent == null)
        {
            return;
        }

        switch (currEvent.EventStatus)
        {
            case E_EventStatus.Wait:
                TimeSpan timeToStart = currEvent.StartTime.Subtract(DateTime.UtcNow);
                timerText.text = timeToStart.TotalSeconds.ToTimeFormat();
                break;
            case E_EventStatus.Start:
                TimeSpan timeToEnd = currEvent.EndTime.Subtract(DateTime.UtcNow);
                timerText.text = timeToEnd.TotalSeconds.ToTimeFormat();
                break;
            case E_EventStatus.End:
                timerText.text = SystemExtensions.ToTimeFormat(0);
                break;
        }
    }

    void StopReceivingEventRanks()
    {
        if (receivingEventRanksCoroutine != null)
        {
            StopCoroutine(receivingEventRanksCoroutine);
        }

        // Only unfinished requests are aborted.
        if (setScoreEventRequest != null && !setScoreEventRequest.isDone)
        {
            setScoreEventRequest.Abort();
        }

        if (getEventRanksRequest != null && !getEventRanksRequest.isDone)
        {
            getEventRanksRequest.Abort();
        }
    }

    IEnumerator ReceivingEventRanks()
    {
        responseMembers = null;

        // Uploads only for members with an unsynced score. A failure leaves IsSyncScore false, so
        // the next run of this coroutine tries again.
        if (currEvent.IsMemeber && !currEvent.IsSyncScore)
        {
            setScoreEventRequest = NetworkController.Instance.SetScoreEvent(currEvent.Score, currEvent.Id, () =>
            {
                currEvent.IsSyncScore = true;
            }, null);

            // Waits for the upload to finish, successfully or not, plus one more frame before
            // fetching ranks.
            while (!setScoreEventRequest.isDone)
            {
                yield return null;
            }
            yield return null;
        }

        // The coroutine ends once the request is sent; the callback later refreshes the
        // leaderboard and the reward highlight.
        getEventRanksRequest = NetworkController.Instance.GetEventRanks(currEvent.Id, (members) =>
        {
            responseMembers = members;
            UpdateLeaderBoard();
            UpdateEventRewards();
        }, null);
    }

    public void OnClickButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");

        if (onClickButton != null)
        {
            onClickButton();
        }
    }

    public override void OnClickCloseButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");

        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }
    }
}
