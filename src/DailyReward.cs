using UnityEngine;

/// <summary>
/// 일일 보상 Data 클래스.
/// </summary>
[CreateAssetMenu(fileName = "DailyReward", menuName = "ScriptableObject/DailyReward", order = 1)]
public class DailyReward : ScriptableObject {
	public int id;
	/// <summary>
	/// The gifts granted for this reward day.
	/// </summary>
	public Gift[] gifts;
}
