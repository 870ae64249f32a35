/*
 * Defines an asset-configured time-limited reward: its id, start and end ticks, and gifts. Its
 * collected flag is persisted in ObscuredPrefs under a key built from the id.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "LimitedReward", menuName = "ScriptableObject/LimitedReward", order = 1)]
public class LimitedReward : ScriptableObject
{
    public int id;
    public ObscuredLong startTicks;
    public ObscuredLong endTicks;
    public Gift[] gifts;

    public bool IsCollected
    {
        get
        {
            // The key is built only from id, so two rewards sharing an id share one flag. The flag
            // is false until it is first set.
            return ObscuredPrefs.GetBool("limited_reward_is_collected_" + id, false);
        }
        set
        {
            ObscuredPrefs.SetBool("limited_reward_is_collected_" + id, value);
        }
    }
}
