/*
 * Shows a list of achievement cells. The list is built once, from a template cell, on the first
 * Show and is refreshed on every Show. While the window is open it listens to the achievement
 * update event, so a single cell can be refreshed by index. Hide removes that listener and clears
 * the close callback, so callers must set onClickCloseButton again after each Show.
 */
using UnityEngine;
using System;

public class AchievementsWindow : Window
{
  [SerializeField] UiAchievementCell uiAchievementCellPrefab;
  UiAchievementCell [] uiAchievementCells;
  bool isInit = false;
  public Action onClickCloseButton;

  public override void Show(bool animation = true)
  {
    base.Show (animation);
    if (!isInit)
      Init ();
    UpdateContent ();
    // Each Show adds one handler and each Hide removes one, so Show and Hide are expected to
    // alternate.
    AchievementManager.onAchievementUpdate += UpdateCell;
  }

  public override void Hide (bool animation = true)
  {
    base.Hide (animation);
    AchievementManager.onAchievementUpdate -= UpdateCell;
    onClickCloseButton = null;
  }

  void Init()
  {
    isInit = true;
    // The cell count comes from config, and cell i is bound to achievement i in the data center's
    // list, so that list needs at least this many entries.
    uiAchievementCells = new UiAchievementCell[SingletonScriptableObject<GameConfig>.Instance.achievementCount];
    for (int i = 0; i < uiAchievementCells.Length; i++)
    {
      uiAchievementCells [i] = Instantiate (uiAchievementCellPrefab, uiAchievementCellPrefab.transform.parent);
      uiAchievementCells [i].Init (SingletonResources<DataCenter>.Instance.AchievementManager.Achievements [i]);
    }
    // The template is destroyed once it has been cloned, so Init can run only once; isInit guards
    // this.
    Destroy (uiAchievementCellPrefab.gameObject);
  }

  public void UpdateContent()
  {
    for (int i = 0; i < uiAchievementCells.Length; i++)
    {
      uiAchievementCells [i].UpdateCell ();
    }
  }

  public void UpdateCell(int id)
  {
    // The id is used directly as an array index, so it must be in the range 0 to cell count minus
    // 1.
    uiAchievementCells [id].UpdateCell ();
  }

  public override void OnClickCloseButton ()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound ("Sounds/Click");
    if (onClickCloseButton != null)
      onClickCloseButton ();
  }
}
