/// <summary>
/// Kinds of detected cheat: obscured value, injection and speed hack.
/// </summary>
public enum E_CheatType
{
    ObscuredCheat,
    Injection,
    SpeedHack
}
