/*
 * Exposes the inspector-assigned Location assets as a read-only array.
 */
using UnityEngine;

/// <summary>
/// 地图管理器
/// </summary>
public class LocationManager : MonoBehaviour
{
    [SerializeField]
    private Location[] locations = null;
    public Location[] Locations { get { return locations; } }
}
