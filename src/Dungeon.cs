/*
 * Designer-made asset for one dungeon: its id, crystal reward, location and the range of enemy
 * stages it covers.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "Dungeon", menuName = "ScriptableObject/Dungeon", order = 1)]
public class Dungeon : ScriptableObject {
  public int id;
  public ObscuredInt reward;
  public int locationId;
  [Space]
  public int minStage;
  public int maxStage;
}
