/*
 * Lets the player pick one of several chests to receive an artifact. Show resets each chest with
 * its index, makes it clickable and wires its click and open-animation callbacks. A click buys an
 * artifact through the game controller. On success, the close button and all chests are locked,
 * the info panel is filled and moved to the chosen chest's position, and that chest opens with the
 * artifact's icon. The info panel appears only when the open animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GachaWindow : Window
{
  [SerializeField] Button closeButton;
  [SerializeField] UiChest [] uiChests;
  [SerializeField] GameObject artifactInfoGO;
  [SerializeField] Text artifactName;
  [SerializeField] Text artifactDesc;
  [SerializeField] Text selectText;
  Artifact currArtifact;
  /// <summary>
  /// Holds one info panel position per chest index, so it needs at least as many entries as
  /// uiChests.
  /// </summary>
  Vector3 [] artifactInfoPositions = new Vector3[] { new Vector3 (0, 130, 0), new Vector3(590, 130, 0), new Vector3(0, 130, 0) };
  public Action onClickCloseButton;
  public Action onClickGetButton;

  public override void Show(bool animation = true)
  {
    base.Show (animation);
    for (int i = 0; i < uiChests.Length; i++)
    {
      uiChests [i].Init (i);
      uiChests [i].Interactable = true;
      uiChests [i].onClickButton = OnClickChestButton;
      uiChests [i].onEndOpenAnimation = OnEndOpenChestAnimation;
    }
    closeButton.gameObject.SetActive (true);
    artifactInfoGO.SetActive (false);
    selectText.gameObject.SetActive (true);
  }

  public override void Hide (bool animation = true)
  {
    base.Hide (animation);
    onClickCloseButton = null;
    onClickGetButton = null;
  }

  void SelectChest(int index)
  {
    int artifactId = GameController.Instance.BuyArtifact();
    // A negative id means no artifact was bought; the window stays unchanged and the chests remain
    // clickable.
    if (artifactId < 0)
      return;
    
    closeButton.gameObject.SetActive (false);
    for (int i = 0; i < uiChests.Length; i++)
    {
      // Locking every chest after a purchase blocks a second buy until the next Show.
      uiChests [i].Interactable = false;
    }
    Artifact artifact = SingletonResources<DataCenter>.Instance.ArtifactManager.Artifacts [artifactId];
    artifactInfoGO.transform.localPosition = artifactInfoPositions [index];
    artifactName.text = Localization.Instance.Get ("artifact_name_" + artifact.id);
    // Damage is shown as a whole percent and the effect is scaled by 100 unless it is
    // integer-type; the two parts are joined by a line break.
    artifactDesc.text = string.Format (Localization.Instance.Get ("artifact_damage2"), (int)(artifact.baseDamageModifier * 100f)) + "\n" + string.Format (Localization.Instance.Get ("artifact_effect_" + artifact.id), artifact.isVariableInteger ? (float)artifact.baseEffectValue:(float)artifact.baseEffectValue * 100f);
    selectText.gameObject.SetActive (false);
    uiChests [index].Open (Resources.Load<Sprite>("ArtifactIcons2/ArtifactIcon2_" + artifact.id));
  }

  void OnEndOpenChestAnimation()
  {
    artifactInfoGO.SetActive (true);
  }

  void OnClickChestButton(int index)
  {
    SelectChest (index);
  }

  public override void OnClickCloseButton ()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound ("Sounds/Click");
    if (onClickCloseButton != null)
      onClickCloseButton ();
  }

  public void OnClickGetButton()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound ("Sounds/Click");
    if (onClickGetButton != null)
      onClickGetButton ();
  }
}
