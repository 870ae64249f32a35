/*
 * A ScriptableObject asset holding an inclusive rank range and the gifts granted for it.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "EventReward", menuName = "ScriptableObject/EventReward", order = 1)]

public class EventReward : ScriptableObject
{
    public int id;
    public int rankMin;
    public int rankMax;
    public Gift[] gifts;
}
