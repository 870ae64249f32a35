/// <summary>
/// App store kinds; GOOGLE_PLAY is the only one listed.
/// </summary>
public enum E_StoreType
{
    GOOGLE_PLAY
}
