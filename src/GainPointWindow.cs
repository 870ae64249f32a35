/*
 * Lists point gains for a set of supporters, with one cell per supporter cloned from a hidden
 * template. Each Show destroys the cells from the previous Show and rebuilds them from three
 * parallel arrays, so the window can be reused with a different count. The close action goes to a
 * callback that Hide clears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GainPointWindow : Window
{
  [SerializeField] Text titleText;
  [SerializeField] Text descText;
  [SerializeField] Button closeButton;
  [SerializeField] Text closeButtonText;
  [SerializeField] UiGainPointCell uiGainPointCellPrefab;
  UiGainPointCell[] uiGainPointCells;
  public Action onClickCloseButton;

  /// <summary>
  /// The three arrays are read at the same index, so oldGainPoints and newGainPoints must be at
  /// least as long as supporterIds. An empty supporterIds array leaves the list empty.
  /// </summary>
  public void Show(int[] supporterIds, int[] oldGainPoints, int[] newGainPoints, bool animation = true)
  {
    base.Show (animation);
    titleText.text = Localization.Instance.Get ("gain_point_title");
    descText.text = Localization.Instance.Get ("gain_point_desc");
    closeButtonText.text = Localization.Instance.Get ("continue");
    // The template stays in the hierarchy as the clone source but is kept hidden; each clone is
    // activated on its own.
    uiGainPointCellPrefab.gameObject.SetActive (false);
    if (uiGainPointCells != null && uiGainPointCells.Length > 0)
    {
      for (int i = 0; i < uiGainPointCells.Length; i++)
      {
        Destroy (uiGainPointCells [i].gameObject);
      }
    }
    uiGainPointCells = new UiGainPointCell[supporterIds.Length];
    for (int i = 0; i < uiGainPointCells.Length; i++)
    {
      uiGainPointCells [i] = Instantiate (uiGainPointCellPrefab, uiGainPointCellPrefab.transform.parent);
      uiGainPointCells [i].gameObject.SetActive (true);
      uiGainPointCells [i].Init (supporterIds[i], oldGainPoints[i], newGainPoints[i]);
    }
  }

  public override void Hide (bool animation = true)
  {
    base.Hide (animation);
    onClickCloseButton = null;
  }

  public override void OnClickCloseButton ()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound ("Sounds/Click");
    if (onClickCloseButton != null)
      onClickCloseButton ();
  }
}
