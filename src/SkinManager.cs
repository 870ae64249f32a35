/*
 * Stores the skin assets and sums the effects of applied skins into obscured modifiers. Clear
 * zeroes the totals so that later AddSkinEffect calls can rebuild them.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

public class SkinManager : MonoBehaviour
{
	[SerializeField]
	private Skin[] skins;

	public Skin[] Skins
	{
		get
		{
			return this.skins;
		}
	}

	public ObscuredFloat AllDamageModifier { get; private set; }
	public ObscuredFloat CriticalDamageModifier { get; private set; }
	public ObscuredFloat TapDamageModifier { get; private set; }
	public ObscuredFloat GoldModifier { get; private set; }
	public ObscuredFloat BossGoldModifier { get; private set; }
	public ObscuredFloat ChestGoldModifier { get; private set; }

	public void Init()
	{
		// Marks the first three array entries as open on every call, so the array needs at least
		// three skins.
		this.skins[0].IsOpen = true;
		this.skins[1].IsOpen = true;
		this.skins[2].IsOpen = true;
	}

	/// <summary>
	/// Returns a new array of the matching skins in array order, or an empty array when none match.
	/// </summary>
	public Skin[] GetSkins(E_SkinType skinType)
	{
		List<Skin> result = new List<Skin>();
		for (int i = 0; i < this.skins.Length; i++)
		{
			if (this.skins[i].skinType == skinType)
			{
				result.Add(this.skins[i]);
			}
		}

		return result.ToArray();
	}

	public void AddSkinEffect(int skinId)
	{
		// The skin is looked up by array index, not by its id field.
		AddSkinEffect(skins[skinId]);
	}

	public void AddSkinEffect(Skin skin)
	{
		// Effect types other than these six are ignored. Each call adds, so applying the same skin
		// twice counts its value twice.
		switch (skin.effectType)
		{
			case E_EffectType.AllDamage: AllDamageModifier += skin.effectValue; break;
			case E_EffectType.CriticalDamage: CriticalDamageModifier += skin.effectValue; break;
			case E_EffectType.TapDamage: TapDamageModifier += skin.effectValue; break;
			case E_EffectType.GoldAmount: GoldModifier += skin.effectValue; break;
			case E_EffectType.BossGoldAmount: BossGoldModifier += skin.effectValue; break;
			case E_EffectType.ChestGoldAmount: ChestGoldModifier += skin.effectValue; break;
		}
	}

	public void Clear()
	{
		AllDamageModifier = 0;
		CriticalDamageModifier = 0;
		TapDamageModifier = 0;
		GoldModifier = 0;
		BossGoldModifier = 0;
		ChestGoldModifier = 0;
	}
}
