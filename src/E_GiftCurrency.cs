/// <summary>
/// Numbered as the server sends a gift currency; also the index of the gift icon and text.
/// </summary>
public enum E_GiftCurrency
{
    Golds,
    Crystals,
    Fragments,
    TimeTravelPotion,
    GainPoint,
    EventPoint,
    RemoveEnemy,
    TotalDPS
}
