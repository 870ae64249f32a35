/// <summary>
/// Status values of an active skill: unavailable, available, executing or rollback.
/// </summary>
public enum E_ActiveSkillStatus
{
    Unavailable,
    Available,
    Executing,
    Rollback
}
