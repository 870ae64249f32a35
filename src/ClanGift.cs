/*
 * Asset that pairs a numeric id with an array of gifts.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ClanGift", menuName = "ScriptableObject/ClanGift", order = 1)]
public class ClanGift : ScriptableObject
{
    public int id;
    public Gift[] gifts;
}
