/*
 * A Unity asset that pairs a building's numeric id with its info asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Building", menuName = "ScriptableObject/Building", order = 1)]
public class Building : ScriptableObject
{
    public  int          id;
    public  BuildingInfo buildingInfo;
}
