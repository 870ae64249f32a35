using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// A store row. groupIndex 0 is the virtual tab, 1 the real-money tab; productId names the billing
/// product of a Real item. value is what the item gives (an amount or a modifier).
/// </summary>
[CreateAssetMenu(fileName = "StoreItem", menuName = "ScriptableObject/StoreItem", order = 1)]
public class StoreItem : ScriptableObject
{
    public int id;
    public int groupIndex;
    public E_Currency currency;
    public string productId;
    public ObscuredInt price;
    public ObscuredFloat value;

    /// <summary>
    /// The store's localized price of a Real item, set when the store catalogue arrives.
    /// </summary>
    public string DisplayPrice { get; set; }
}
