/// <summary>
/// Social network kinds; vk is the only one listed.
/// </summary>
public enum E_SocialType
{
    vk
}
