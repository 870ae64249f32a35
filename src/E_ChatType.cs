/// <summary>
/// Also the index of the chat tab and the type sent to messages/send.
/// </summary>
public enum E_ChatType
{
    World,
    Clan,
    Private
}
