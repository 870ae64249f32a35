/*
 * Data asset that gives a passive skill an id and the effect type it applies.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PassiveSkill", menuName = "ScriptableObject/PassiveSkill", order = 1)]
public class PassiveSkill : ScriptableObject
{
	public int id;
	public E_EffectType effectType;
}
