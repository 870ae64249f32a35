/*
 * Keeps a list of active debuffs and recomputes per-kind totals after every add, remove or clear.
 * Each modifier is the plain sum of the values of that kind, and None entries count toward
 * nothing.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class DebuffManager : MonoBehaviour
{
    List<Debuff> debuffs = new List<Debuff>();
    /// <summary>
    /// Returns the live list; changing it directly skips UpdateParams, so totals stay stale until
    /// it is called.
    /// </summary>
    public List<Debuff> Debuffs { get { return debuffs; } }

    public ObscuredFloat GoldModifier { get; private set; }
    public ObscuredFloat CriticalDamageModifier { get; private set; }
    public ObscuredFloat SupporterDamageModifier { get; private set; }

    public void AddDebuff(Debuff debuff)
    {
        debuffs.Add(debuff);

        UpdateParams();
    }

    public void RemoveDebuff(Debuff debuff)
    {
        if(debuffs.Contains(debuff))
        {
            debuffs.Remove(debuff);
        }

        UpdateParams();
    }

    public void RemoveAll()
    {
        debuffs.Clear();

        UpdateParams();
    }

    public void UpdateParams()
    {
        GoldModifier = 0f;
        CriticalDamageModifier = 0f;
        SupporterDamageModifier = 0f;

        // Example: GoldAmount 0.1 and 0.2 plus CriticalDamage 0.5 give GoldModifier 0.3 and
        // CriticalDamageModifier 0.5.
        for (int i = 0; i < debuffs.Count; i++)
        {
            switch(debuffs[i].debuffType)
            {
                case E_DebuffType.GoldAmount:
                    GoldModifier += debuffs[i].value;
                    break;
                case E_DebuffType.CriticalDamage:
                    CriticalDamageModifier += debuffs[i].value;
                    break;
                case E_DebuffType.SupporterDamage:
                    SupporterDamageModifier += debuffs[i].value;
                    break;
            }
        }           
    }
}
