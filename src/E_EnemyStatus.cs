/// <summary>
/// Life states of an enemy: alive, dead or transit.
/// </summary>
public enum E_EnemyStatus
{
    Alive,
    Dead,
    Transit
}
