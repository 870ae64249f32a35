using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 보상 관리 클래스.
/// </summary>
public class DailyRewardManager : MonoBehaviour {
	/// <summary>
	/// The daily rewards.
	/// </summary>
	[SerializeField] private DailyReward[] dailyRewards;
	/// <summary>
	/// Read-only access to the serialized array. The array itself is returned, so callers can
	/// change its elements.
	/// </summary>
	public DailyReward[] DailyRewards {
		get { return dailyRewards; }
	}
}
