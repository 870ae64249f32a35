/*
 * Sums passive-skill bonuses into obscured float modifiers that other code reads. Init must run
 * first so the per-supporter array is sized. AddPassiveEffect is then called for each skill, and
 * Clear zeroes everything so the totals can be rebuilt.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PassiveSkillManager : MonoBehaviour
{
	[SerializeField]
	private PassiveSkill[] passiveSkills;

	public PassiveSkill[] PassiveSkills
	{
		get
		{
			return this.passiveSkills;
		}
	}

	public ObscuredFloat[] SupporterDamageModifiers { get; private set; }
	public ObscuredFloat AllDamageModifier { get; private set; }
	public ObscuredFloat AllBossDamageModifier { get; private set; }
	public ObscuredFloat CriticalChanceModifier { get; private set; }
	public ObscuredFloat CriticalDamageModifier { get; private set; }
	public ObscuredFloat GoldModifier { get; private set; }
	public ObscuredFloat TapDamageModifier { get; private set; }
	public ObscuredFloat TapDamageOfSupportersModifier { get; private set; }
	public ObscuredFloat ChestGoldModifier { get; private set; }
	public ObscuredFloat WeakPointDamageModifier { get; private set; }


	public void Init()
	{
		SupporterDamageModifiers = new ObscuredFloat[SingletonScriptableObject<GameConfig>.Instance.supporterCount];
	}

	/// <summary>
	/// Picks the modifier by passive skill id, not by effect type, and ignores unknown ids. Id 0
	/// sets the given supporter's entry and replaces any earlier value; supporterId is read only in
	/// that case. All other ids add up: id 1 with 0.1 and then 0.25 gives an AllDamageModifier of
	/// 0.35.
	/// </summary>
	public void AddPassiveEffect(int passiveSkillId, float passiveSkillValue, int supporterId)
	{
		switch (passiveSkillId)
		{
			case 0: SupporterDamageModifiers[supporterId] = passiveSkillValue; break;
			case 1: AllDamageModifier += passiveSkillValue; break;
			case 2: CriticalDamageModifier += passiveSkillValue; break;
			case 3: CriticalChanceModifier += passiveSkillValue; break;
			case 4: TapDamageOfSupportersModifier += passiveSkillValue; break;
			case 5: TapDamageModifier += passiveSkillValue; break;
			case 6: GoldModifier += passiveSkillValue; break;
			case 7: ChestGoldModifier += passiveSkillValue; break;
			case 8: AllBossDamageModifier += passiveSkillValue; break;
			case 9: WeakPointDamageModifier += passiveSkillValue; break;
		}
	}

	public void Clear()
	{
		// Entries are zeroed in place, so the array keeps the size Init gave it.
		for (int i = 0; i < SupporterDamageModifiers.Length; i++)
		{
			SupporterDamageModifiers[i] = 0f;
		}
		AllDamageModifier = 0f;
		AllBossDamageModifier = 0f;
		CriticalChanceModifier = 0f;
		CriticalDamageModifier = 0f;
		GoldModifier = 0f;
		TapDamageModifier = 0f;
		TapDamageOfSupportersModifier = 0f;
		ChestGoldModifier = 0f;
		WeakPointDamageModifier = 0f;
	}
}
