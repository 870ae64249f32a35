/// <summary>
/// Numbered as the server sends the reward type; also the index into SiegeManager.SiegeRewards.
/// </summary>
public enum E_SiegeRewardType
{
    Winner,
    Participant
}
