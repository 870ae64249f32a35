/// <summary>
/// Game modes: normal stages, dungeon or siege.
/// </summary>
public enum E_GameMode
{
    Normal,
    Dungeon,
    Siege
}
