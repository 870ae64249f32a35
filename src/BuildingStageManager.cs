/*
 * A stage manager variant that never reports a boss stage and stores its location id as an
 * ObscuredInt.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


public class BuildingStageManager : StageManager
{
    public   override bool IsBoss { get { return false; } }

    public override int CurrentLocationId
    {
        get { return (int)currentLocationId; }
        set { currentLocationId = value; }
    }

    private ObscuredInt currentLocationId = 0;
}
