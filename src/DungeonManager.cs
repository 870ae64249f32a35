/*
 * Holds the dungeon asset list and picks the current dungeon by index; CurrentDungeonId must be a
 * valid index into dungeons. The id and the ad-continue count are static, and the rollback time is
 * kept in ObscuredPrefs, reading 0 when unset.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class DungeonManager : MonoBehaviour {
  [SerializeField]
  private Dungeon[] dungeons;

  public Dungeon[] Dungeons {
    get {
      return dungeons;
    }
  }

  public Dungeon CurrentDungeon {
    get {
      return dungeons[CurrentDungeonId];
    }
  }

  public static int AdsUsedCount {
    get; set;
  }

  public static int CurrentDungeonId {
    get; set;
  }

  public static long RollbackDateTime {
    get {
      return ObscuredPrefs.GetLong("dungeon_rollback_date_time", 0L);
    }
    set {
      ObscuredPrefs.SetLong("dungeon_rollback_date_time", value);
    }
  }
}
