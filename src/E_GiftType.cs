/// <summary>
/// Numbered as the server sends a gift type; the number picks the gift window text.
/// </summary>
public enum E_GiftType
{
    Admin,
    InviteFriend
}
