/*
 * Tracks dungeon progress in ObscuredInt fields, starting at stage 1 and enemy 1.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class DungeonStageManager : StageManager {
  private ObscuredInt currentStage = 1;
  private ObscuredInt currentEnemyNumber = 1;
  private ObscuredInt currentLocationId = 0;

  public override int CurrentStage {
    get {
      return currentStage;
    }
    set {
      currentStage = value;
    }
  }

  public override int CurrentEnemyNumber {
    get {
      // Never reports more than one past the stage's enemy count, however high the stored number
      // goes.
      return Mathf.Min((int)currentEnemyNumber, EnemyCountInStage + 1);
    }
    set {
      currentEnemyNumber = value;
    }
  }

  public override int CurrentLocationId {
    get {
      return currentLocationId;
    }
    set {
      currentLocationId = value;
    }
  }

  public int GetEnemyStage() {
    Dungeon dungeon = SingletonResources<DataCenter>.Instance.DungeonManager.CurrentDungeon;
    // Interpolates across ten steps: with minStage 5 and maxStage 25, stage 3 gives 5 + 20*2/10 =
    // 9, and stage 11 reaches 25.
    return dungeon.minStage + ((dungeon.maxStage - dungeon.minStage) * ((int)currentStage - 1)) / 10;
  }
}
