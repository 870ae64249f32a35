/// <summary>
/// What a store item costs: a game currency, real money or ads.
/// </summary>
public enum E_Currency
{
    Gold,
    Crystal,
    Fragment,
    Like,
    EventPoint,
    Real,
    Ads
}
