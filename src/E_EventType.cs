/// <summary>
/// Numbered as the server sends the event type.
/// </summary>
public enum E_EventType
{
    Stage,
    Likes,
    LevelSupporters
}
