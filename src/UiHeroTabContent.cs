/*
 * Hero tab of a tabbed UI. It builds a scroll table that holds the hero cell followed by one cell
 * per active skill. While the tab is enabled, every gold change marks that table for a refresh.
 */
using UnityEngine;

public class UiHeroTabContent : UiTabContent
{
    private void OnEnable()
    {
        GameController.onGoldChanged += OnGoldChanged;
    }

    private void OnDisable()
    {
        GameController.onGoldChanged -= OnGoldChanged;
    }

    /// <summary>
    /// Gold changes only mark the table dirty through UpdateContent. The cells redraw in the
    /// table's LateUpdate, so several changes within one frame cost one refresh.
    /// </summary>
    private void OnGoldChanged(double value)
    {
        UpdateContent();
    }

    [SerializeField]
    private UiScrollTable uiScrollTable;
    [SerializeField]
    private UiTimeTravelCell uiTimeTravelCell;
    [SerializeField]
    private UiHeroCell uiHeroCell;
    [SerializeField]
    private UiActiveSkillCell uiActiveSkillCellPrefab;

    protected override void Init()
    {
        base.Init();
        // This must run before the cells are added below, because the table's Init replaces its
        // cell list with a new, empty one.
        uiScrollTable.Init();
        uiTimeTravelCell.Init();
        uiHeroCell.Init(SingletonResources<DataCenter>.Instance.HeroData);

        // ActiveSkills must hold at least activeSkillCount entries. Each clone shares the prefab's
        // parent, and the template prefab is destroyed once all clones exist.
        UiActiveSkillCell[] uiActiveSkillCell = new UiActiveSkillCell[SingletonScriptableObject<GameConfig>.Instance.activeSkillCount];
        for (int i = 0; i < uiActiveSkillCell.Length; i++)
        {
            uiActiveSkillCell[i] = Instantiate(uiActiveSkillCellPrefab, uiActiveSkillCellPrefab.transform.parent);
            uiActiveSkillCell[i].Init(SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills[i]);
        }
        Destroy(uiActiveSkillCellPrefab.gameObject);

        uiScrollTable.uiScrollCells.Add(uiHeroCell);
        uiScrollTable.uiScrollCells.AddRange(uiActiveSkillCell);
        // Updates every cell once, visible or not, so cells that start off-screen are already
        // drawn.
        uiScrollTable.ForcedUpdateCells();
    }

    public override void UpdateContent()
    {
        base.UpdateContent();
        uiScrollTable.NeedUpdate();
    }
}
