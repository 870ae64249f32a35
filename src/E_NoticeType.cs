/// <summary>
/// Also the index of the notice icon.
/// </summary>
public enum E_NoticeType
{
    Achievement,
    ActiveSkill,
    Supporter,
    Daily,
    Clan,
    Chat
}
