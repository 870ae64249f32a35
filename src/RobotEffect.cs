/*
 * Data asset for one robot effect: its effect type, obscured probability and value, the isPerAds
 * and isVariableInteger flags, and an active skill id.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "RobotEffect", menuName = "ScriptableObject/RobotEffect", order = 1)]
public class RobotEffect : ScriptableObject
{
	public int id;
	public E_EffectType effectType;
	public bool isPerAds;
	public ObscuredFloat probability;
	public ObscuredFloat value;
	public bool isVariableInteger;
	public int activeSkillId;
}
