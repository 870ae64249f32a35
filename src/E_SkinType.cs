/// <summary>
/// Hero parts a skin covers, as Progress.Hero's head, body and weapon skin ids.
/// </summary>
public enum E_SkinType
{
    Head,
    Body,
    Weapon
}
