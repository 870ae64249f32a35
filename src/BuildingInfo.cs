/*
 * A Unity asset holding a building's star count and its list of stat effects.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BuildingInfo", menuName = "ScriptableObject/BuildingInfo", order = 1)]
public class BuildingInfo : ScriptableObject
{
    public int stars;
    public Effect[] effects;
}
