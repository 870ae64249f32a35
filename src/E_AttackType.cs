/// <summary>
/// Kinds and sources of attack, from normal hits to active skills.
/// </summary>
public enum E_AttackType
{
    Normal,
    Critical,
    WeakPoint,
    Supporters,
    Turret,
    ActiveSkill
}
