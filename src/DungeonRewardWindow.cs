/*
 * Presents a dungeon stage reward as a chest that drops and opens once the window's show animation
 * has finished. Show fills the stage and crystal texts and hides the chest, the reward text and
 * the get button. OnEndShowAnimation starts the chest, and the chest's open-animation callback
 * then reveals the reward and the button. Claiming goes through onClickGetButton, which Hide
 * clears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DungeonRewardWindow : Window
{
  [SerializeField] Text stageText;
  [SerializeField] UiChest uiChest;
  [SerializeField] Text rewardText;
  [SerializeField] Button getButton;
  UiGiftView[] uiGiftViews;
  public Action onClickGetButton;

  public void Show(int stage, int crystals, bool animation = true)
  {
    base.Show (animation);
    // The stage is shown against the total stage count from config.
    stageText.text = string.Format (Localization.Instance.Get ("dungeon_reward_stage"), stage, SingletonScriptableObject<GameConfig>.Instance.dungeonStageCount);
    rewardText.text = string.Format (Localization.Instance.Get ("dungeon_reward"), crystals);
    uiChest.gameObject.SetActive (false);
    uiChest.Init (0);
    // The chest is not clickable, so only the scripted DropAndOpen opens it.
    uiChest.Interactable = false;
    uiChest.onEndOpenAnimation = OnEndOpenChestAnimation;
    rewardText.gameObject.SetActive (false);
    getButton.gameObject.SetActive (false);
  }

  public override void OnEndShowAnimation ()
  {
    base.OnEndShowAnimation ();
    uiChest.gameObject.SetActive (true);
    uiChest.DropAndOpen (null);
  }

  public override void Hide (bool animation = true)
  {
    base.Hide (animation);
    onClickGetButton = null;
  }

  void OnEndOpenChestAnimation()
  {
    rewardText.gameObject.SetActive(true);
    getButton.gameObject.SetActive(true);
  }

  public void OnClickGetButton()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
    if (onClickGetButton != null)
      onClickGetButton();
  }
}
