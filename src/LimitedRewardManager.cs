/*
 * Holds the inspector-assigned LimitedReward assets and exposes them read-only as an array.
 */
using UnityEngine;

/// <summary>
/// 限时奖励管理器
/// </summary>
public class LimitedRewardManager : MonoBehaviour
{
    [SerializeField]
    private LimitedReward[] limitedRewards = null;
    public LimitedReward[] LimitedRewards { get { return limitedRewards; } }
}
