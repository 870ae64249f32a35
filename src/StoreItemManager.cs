/*
 * Keeps the inspector-set store rows and finds one by its product id.
 */
using UnityEngine;

public class StoreItemManager : MonoBehaviour
{
    [SerializeField]
    private StoreItem[] storeItems;

    public StoreItem[] StoreItems
    {
        get { return storeItems; }
    }

    /// <summary>
    /// Returns null when no item sells that product.
    /// </summary>
    public StoreItem GetByPoductId(string productId)
    {
        for (int i = 0; i < storeItems.Length; i++)
        {
            // Exact, case-sensitive match; if two rows share an id, the earlier one wins.
            if (storeItems[i].productId == productId)
            {
                return storeItems[i];
            }
        }

        return null;
    }
}
