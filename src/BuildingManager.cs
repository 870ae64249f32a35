/*
 * Holds the configured building assets and turns the owned building's effects into summed stat
 * modifiers. UpdateParams resets every modifier to zero and records the owned building. If a
 * building is given, it then adds each effect's value to the modifier for that effect's type, so
 * several effects of one type stack. Passing null leaves every modifier at zero and no owned
 * building. The modifiers are stored as ObscuredFloat from the anti-cheat library.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BuildingManager : MonoBehaviour
{
	/// <summary>
	/// GetBuilding expects the building with id N at index N-1 of this array.
	/// </summary>
	[SerializeField]
	private Building[] buildings;

	#region Properties

	public	   Building[]		 Buildings			   { get { return buildings;} }
	public	   Building  OwnedBuilding			   { get; private set; }

	public     ObscuredFloat TotalDamageModifier     { get; private set; }
	public     ObscuredFloat GoldModifier            { get; private set; }
	public     ObscuredFloat CriticalChanceModifier  { get; private set; }
	public     ObscuredFloat CriticalDamageModifier  { get; private set; }
	public     ObscuredFloat BossLifeModifier        { get; private set; }
	public     ObscuredFloat FragmentModifier 		 { get; private set; }
	public     ObscuredFloat SupportersDamageModifier{ get; private set; }

	#endregion


	public Building GetBuilding(int id)
	{
		// Ids are 1-based, so an id of 0, or one above the array length, throws an index
		// exception.
		return buildings[id - 1];
	}

	public void UpdateParams(int buildingId)
	{
		UpdateParams(GetBuilding(buildingId));
	}

	public void UpdateParams(Building building)
	{
		// Reset first so that repeated calls recompute from scratch instead of adding to earlier
		// totals.
		TotalDamageModifier 	= 0;
		GoldModifier 			= 0;
		CriticalChanceModifier 	= 0;
		CriticalDamageModifier 	= 0;
		BossLifeModifier 		= 0;
		FragmentModifier 		= 0;
		SupportersDamageModifier= 0;

		OwnedBuilding 			= building;
		if (OwnedBuilding == null) 
        {
			return;
        }

		foreach(Effect effect in OwnedBuilding.buildingInfo.effects)
		{
			switch(effect.type)
			{
				case E_EffectType.AllDamage:        TotalDamageModifier     += effect.value; break;
				case E_EffectType.GoldAmount:       GoldModifier            += effect.value; break;
				case E_EffectType.CriticalChance:   CriticalChanceModifier  += effect.value; break;
				case E_EffectType.CriticalDamage:   CriticalDamageModifier  += effect.value; break;
				case E_EffectType.BossLife:         BossLifeModifier        += effect.value; break;
				case E_EffectType.FragmentAmount:   FragmentModifier        += effect.value; break;
				case E_EffectType.SupportersDamage: SupportersDamageModifier+= effect.value; break;
                // An effect type with no matching modifier is only logged as an error and
                // otherwise ignored.
                default: Debug.LogError("BuildingManager необходимо добваить свойство " + effect.type); break;
            }
		}
	}
}
