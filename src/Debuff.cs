/*
 * Defines the debuff kinds and a serializable pair of a kind and an obscured float strength.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public enum E_DebuffType
{
    None,
    GoldAmount,
    CriticalDamage,
    SupporterDamage,
}

[Serializable]
public class Debuff
{
    public E_DebuffType debuffType;
    public ObscuredFloat value;
}
