/*
 * Holds hero progression: the level and three equipped skin ids persist in ObscuredPrefs, while
 * damage and price values are cached in ObscuredDouble properties. UpdateInfo recomputes the
 * upgrade price and base damages from the current level and must run after Level changes.
 * GetUpgradableLevel binary-searches GetPrice to find how many levels a currency amount buys, and
 * SetSkin both stores a skin id and applies it to the scene's Hero through ObjectManager.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "HeroData", menuName = "ScriptableObject/HeroData")]
public class HeroData : ScriptableObject
{
  public int Level
  {
    get { return ObscuredPrefs.GetInt("hero_level", 1); }
    set { ObscuredPrefs.SetInt("hero_level", value); }
  }

  public ObscuredDouble BaseDamage { get; protected set; }
  public ObscuredDouble BaseUpgradePrice { get; protected set; }
  public ObscuredDouble BossDamage { get; protected set; }
  public ObscuredDouble Damage { get; protected set; }
  public ObscuredDouble DamageIncrease { get; protected set; }
  public ObscuredDouble NextBaseDamage { get; protected set; }
  public ObscuredDouble WeakPointDamage { get; set; }

  public int HeadSkinId
  {
    get { return ObscuredPrefs.GetInt("head_skin_id", 0); }
    set { ObscuredPrefs.SetInt("head_skin_id", value); }
  }

  public int BodySkinId
  {
    // Each part defaults to a different id (0, 1, 2), giving a fresh save one default skin per
    // part.
    get { return ObscuredPrefs.GetInt("body_skin_id", 1); }
    set { ObscuredPrefs.SetInt("body_skin_id", value); }
  }

  public int WeaponSkinId
  {
    get { return ObscuredPrefs.GetInt("weapon_skin_id", 2); }
    set { ObscuredPrefs.SetInt("weapon_skin_id", value); }
  }

  public int GetSkinId(E_SkinType skinType)
  {
    switch (skinType)
    {
      case E_SkinType.Head:
        return HeadSkinId;
      case E_SkinType.Body:
        return BodySkinId;
      case E_SkinType.Weapon:
        return WeaponSkinId;
    }
    // Returns -1 for a skin type outside the three parts.
    return -1;
  }

  public void SetSkinId(int skinId)
  {
    var skin = SingletonResources<DataCenter>.Instance.SkinManager.Skins[skinId];
    SetSkin(skin);
  }

  public void SetSkin(Skin skin)
  {
    switch (skin.skinType)
    {
      case E_SkinType.Head:
        HeadSkinId = skin.id;
        break;
      case E_SkinType.Body:
        BodySkinId = skin.id;
        break;
      case E_SkinType.Weapon:
        WeaponSkinId = skin.id;
        break;
    }

    // Also reapplies on the live hero, so ObjectManager's Hero must exist when this runs.
    SingletonMonoBehaviour<ObjectManager>.Instance.Hero.ApplySkin(skin);
  }

  protected double GetBaseDamage(int level)
  {
    // level / 50 is integer division, so the doubling steps every 50 levels: level 49 gives
    // 49*1.05^49*1, level 50 gives 50*1.05^50*2.
    return level * System.Math.Pow(1.05, level) * System.Math.Pow(2, System.Math.Round((float)(level / 50)));
  }

  public double GetPrice(int amount)
  {
    // One level uses the cached BaseUpgradePrice from UpdateInfo; larger amounts evaluate a
    // closed-form expression at levels Level+1 and Level+1+amount and subtract.
    if (amount == 1)
    {
      return BaseUpgradePrice;
    }

    var start = Level + 1;
    var end = start + amount;
    return System.Math.Floor(13.5135 * (System.Math.Exp(0.07139 * end) * (end - 12.5135)
      - System.Math.Exp(0.07139 * start) * (start - 12.5135)));
  }

  public double GetPriceAtLevel(int targetLevel)
  {
    // Only the exponent uses targetLevel; the multiplier uses the current Level, e.g. Level 10 and
    // target 11 give 12 * 1.074^11.
    return (Level + 2) * System.Math.Pow(1.074, targetLevel);
  }

  public int GetUpgradableLevel(double currency)
  {
    if (currency < BaseUpgradePrice)
    {
      return 0;
    }

    // Upper bound is currency over price rounded up; if the cast lands on int.MinValue or
    // int.MaxValue, 100 is returned without searching.
    var up = (int)System.Math.Ceiling(currency / BaseUpgradePrice);
    var low = 1;

    if (up == int.MinValue
      || up == int.MaxValue)
    {
      return 100;
    }

    // Keeps GetPrice(low) affordable and halves the gap until up and low are adjacent; currency
    // 250 at price 100 starts at up 3, low 1, tests 2 and returns 2 if GetPrice(2) is at most 250.
    while ((up - low) > 1)
    {
      var weight = (up + low) / 2;
      var total = GetPrice(weight);

      if (total > currency)
      {
        up = weight;
      }
      else
      {
        low = weight;
      }
    }

    return low;
  }

  public void SetDamage(double damage, double bossDamage, double weakPointDamage, double increase)
  {
    Damage = damage;
    BossDamage = bossDamage;
    WeakPointDamage = weakPointDamage;
    DamageIncrease = increase;
  }

  public void UpdateInfo()
  {
    // Price of the next level, floored; GetPrice(1) and GetUpgradableLevel rely on it being
    // current.
    BaseUpgradePrice = System.Math.Floor(GetPriceAtLevel(Level + 1));
    BaseDamage = GetBaseDamage(Level);
    NextBaseDamage = GetBaseDamage(Level + 1);
  }
}
