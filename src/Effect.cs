using System;

/// <summary>
/// One effect of a building: its type and value, e.g. AllDamage 0.1 for +10% damage.
/// </summary>
[Serializable]
public class Effect
{
    public E_EffectType type;
    public float value;
}
