/// <summary>
/// Kinds of enemy; a supporter deals its boss damage against Boss.
/// </summary>
public enum E_EnemyType
{
    Normal,
    Boss,
    Chest
}
