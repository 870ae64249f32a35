/*
 * Holds the clan gift assets set in the inspector and finds one by id with a linear scan,
 * returning the first match or null.
 */
using UnityEngine;

public class ClanGiftManager : MonoBehaviour
{
    [SerializeField]
    ClanGift[] clanGifts;

    public ClanGift[] ClanGifts { get { return clanGifts; } }

    public ClanGift GetClanGift(int id)
    {
        for (int i = 0; i < clanGifts.Length; i++)
        {
            if(clanGifts[i].id == id)
            {
                return clanGifts[i];
            }
        }

        return null;
    }
}
