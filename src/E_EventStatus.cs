/// <summary>
/// Numbered as the server sends the event status.
/// </summary>
public enum E_EventStatus
{
    Wait,
    Start,
    End
}
