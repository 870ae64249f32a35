/*
 * Data assets that pair a numeric condition with a Gift, plus a component that exposes the
 * serialized list; no logic acts on them here.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;



[CreateAssetMenu(fileName = "ActivityBonus", menuName = "ScriptableObject/ActivityBonus", order = 1)]
public class ActivityBonus : ScriptableObject
{
    public int id;
    public ObscuredFloat condition;
    public Gift gift;
}


public class ActivityBonusManager : MonoBehaviour
{
    [SerializeField]
    private ActivityBonus[] activityBonuses;

    public ActivityBonus[] ActivityBonuses { get { return activityBonuses; } }
}
