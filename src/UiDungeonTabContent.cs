/*
 * Lets the player pick a dungeon and attack it. Init selects the dungeon given by
 * DungeonManager.CurrentDungeonId, OnClickDungeonButton changes the selection, and the attack
 * handler starts the stored dungeon through ClanController. While the tab is enabled it refreshes
 * the attack button every second, and Show also refreshes it at once so the button is right before
 * the first tick.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDungeonTabContent : UiTabContent
{
    [SerializeField]
    private UiTabButton[] dungeonButtons;

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text rewardMaxText;

    [SerializeField]
    private Text desriptionText;

    [SerializeField]
    private Button attackButton;

    [SerializeField]
    private Text attackButtonText;

    private int dungeonId;

    private void OnEnable()
    {
        TimeManager.onEverySecondUpdate += UpdateEverySecond;
    }

    private void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= UpdateEverySecond;
    }

    private void UpdateEverySecond()
    {
        // Until the rollback time (compared in ticks) the attack button is disabled and shows the
        // time left: a rollback 90 seconds ahead passes 90 seconds to ToTimeFormat.
        if (System.DateTime.UtcNow.Ticks < DungeonManager.RollbackDateTime)
        {
            attackButton.interactable = false;
            attackButtonText.text = SystemExtensions.ToDateTime(DungeonManager.RollbackDateTime).Subtract(System.DateTime.UtcNow).TotalSeconds.ToTimeFormat();
        }
        else
        {
            attackButton.interactable = true;
            attackButtonText.text = Localization.Instance.Get("dungeon_attack_btn");
        }
    }

    protected override void Init()
    {
        base.Init();
        SetDungeonId(DungeonManager.CurrentDungeonId);

        titleText.text = Localization.Instance.Get("dungeon_title");
        desriptionText.text = string.Format(Localization.Instance.Get("dungeon_description"));
    }

    public override void Show()
    {
        base.Show();
        UpdateEverySecond();
    }

    public void SetDungeonId(int id)
    {
        var dungeon = SingletonResources<DataCenter>.Instance.DungeonManager.Dungeons[id];
        // The id that is stored and highlighted is the dungeon's own id, and only the button whose
        // index equals it is active.
        dungeonId = dungeon.id;
        for (int i = 0; i < dungeonButtons.Length; i++)
        {
            dungeonButtons[i].SetActive(i == dungeon.id);
        }
        rewardMaxText.text = string.Format(Localization.Instance.Get("dungeon_reward_max"), dungeon.reward);
    }

    public void OnClickDungeonButton(int dungeonId)
    {
        AudioManager.Instance.PlaySound("Sounds/Click");
        SetDungeonId(dungeonId);
    }

    public void OnClickAttackDungeonButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");
        ClanController.Instance.StartDungeon(dungeonId);
    }
}
