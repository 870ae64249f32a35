/*
 * Drives the hero's sprite rig: Awake moves every child SpriteRenderer onto a configured sorting
 * layer, Show and ApplySkin swap head, body and weapon parts from skins in DataCenter's
 * SkinManager, and PlayAttack and PlaySkill start animations. The isIdle and isAttack flags form a
 * small state machine with the animation-end callbacks, so an attack requested while one plays is
 * queued as a single follow-up instead of restarting the clip. SetHeroData must be called before
 * Show, which reads the skin ids from that data.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Hero : MonoBehaviour
{
  [SerializeField]
  private Animator animator;
  [SerializeField]
  private string sortingLayerName;

  [SerializeField]
  private GameObject[] headGOs;
  [SerializeField]
  private GameObject[] bodyGOs;
  [SerializeField]
  private GameObject[] weaponGOs;

  /// <summary>
  /// Hashed once per instance so Animator.Play avoids string lookups on each call.
  /// </summary>
  private int attackHash = Animator.StringToHash("AttackAnimation");
  private int attack2Hash = Animator.StringToHash("Attack2Animation");
  private int skillHash = Animator.StringToHash("SkillAnimation");
  private bool isIdle = true;
  private bool isAttack = false;
  private HeroData heroData;

  public void SetHeroData(HeroData data)
  {
    heroData = data;
  }

  public void Awake()
  {
    // Passing true includes inactive children, so parts hidden by a skin still get the sorting
    // layer.
    var spRenderers = GetComponentsInChildren<SpriteRenderer>(true);
    var sortingLayerID = SortingLayer.NameToID(sortingLayerName);
    foreach (var spRenderer in spRenderers)
    {
      spRenderer.sortingLayerID = sortingLayerID;
      spRenderer.sortingOrder = 1;
    }
  }

  public void Show()
  {
    // Each skin's own type decides which part array it fills, whatever id slot it came from.
    ApplySkin(SingletonResources<DataCenter>.Instance.SkinManager.Skins[heroData.HeadSkinId]);
    ApplySkin(SingletonResources<DataCenter>.Instance.SkinManager.Skins[heroData.BodySkinId]);
    ApplySkin(SingletonResources<DataCenter>.Instance.SkinManager.Skins[heroData.WeaponSkinId]);
  }

  public void PlayAttack()
  {
    // Only an idle hero attacks immediately; otherwise isAttack is set so OnEndAttackAnimation
    // chains one more attack, and repeated requests collapse into that single queued one.
    if (isIdle)
    {
      SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/HeroAttack_0");

      isIdle = false;
      // About 30% of fresh attacks use the second animation; Update(0f) applies the new state now
      // rather than next frame.
      animator.Play(UnityEngine.Random.value > 0.7f ? attack2Hash : attackHash, -1, 0);
      animator.Update(0f);
    }
    else
    {
      isAttack = true;
    }
  }

  public void PlaySkill()
  {
    // A skill interrupts whatever is playing and drops any queued attack.
    isIdle = false;
    isAttack = false;
    animator.Play(skillHash, -1, 0);
    animator.Update(0f);
  }

  public void ApplySkin(int id)
  {
    var skin = SingletonResources<DataCenter>.Instance.SkinManager.Skins[id];
    ApplySkin(skin);
  }

  public void ApplySkin(Skin skin)
  {
    switch (skin.skinType)
    {
      case E_SkinType.Head:
        // Items are matched by index, so skin.skinItems needs at least as many entries as the part
        // array; sprites load from Resources at Skins/Skin_{id}/{sprite}.
        for (var i = 0; i < headGOs.Length; i++)
        {
          headGOs[i].SetActive(skin.skinItems[i].active);
          headGOs[i].transform.localPosition = skin.skinItems[i].position;
          headGOs[i].GetComponent<SpriteRenderer>().sprite =
            Resources.Load<Sprite>(string.Format("Skins/Skin_{0}/{1}", skin.id, skin.skinItems[i].sprite));
        }
        break;
      case E_SkinType.Body:
        for (var i = 0; i < bodyGOs.Length; i++)
        {
          bodyGOs[i].SetActive(skin.skinItems[i].active);
          bodyGOs[i].transform.localPosition = skin.skinItems[i].position;
          bodyGOs[i].GetComponent<SpriteRenderer>().sprite =
            Resources.Load<Sprite>(string.Format("Skins/Skin_{0}/{1}", skin.id, skin.skinItems[i].sprite));
        }
        break;
      case E_SkinType.Weapon:
        for (var i = 0; i < weaponGOs.Length; i++)
        {
          weaponGOs[i].SetActive(skin.skinItems[i].active);
          weaponGOs[i].transform.localPosition = skin.skinItems[i].position;
          weaponGOs[i].GetComponent<SpriteRenderer>().sprite =
            Resources.Load<Sprite>(string.Format("Skins/Skin_{0}/{1}", skin.id, skin.skinItems[i].sprite));
        }
        break;
    }
  }

  /// <summary>
  /// Runs when an attack clip ends: a queued attack plays again, with a 10% chance of the second
  /// animation and one of two sounds (Range(0, 2) excludes 2), otherwise the hero goes idle.
  /// </summary>
  public void OnEndAttackAnimation()
  {
    if (isAttack)
    {
      var value = UnityEngine.Random.value;
      if (value > 0.9f)
      {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/HeroAttack_1_" + UnityEngine.Random.Range(0, 2));

        animator.Play(attack2Hash, -1, 0);
        animator.Update(0f);
      }
      else
      {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/HeroAttack_0");

        animator.Play(attackHash, -1, 0);
        animator.Update(0f);
      }
    }
    else
    {
      isIdle = true;
    }

    // Cleared in both branches, so each queued request yields exactly one extra attack.
    isAttack = false;
  }

  public void OnEndSkillAnimation()
  {
    // isAttack was already cleared by PlaySkill, so only idleness needs restoring.
    isIdle = true;
  }
}
