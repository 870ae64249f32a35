/// <summary>
/// Numbered as the server sends the siege status.
/// </summary>
public enum E_SiegeStatus
{
    Wait,
    Start,
    End,
    PREPARE
}
