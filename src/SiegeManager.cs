/*
 * Holds the siege in progress in a static field, so every SiegeManager instance sees the same one,
 * and advances its status once per second against UTC time, raising onSiegeStatusChanged on each
 * change.
 */
using System;
using UnityEngine;

public class SiegeManager : MonoBehaviour
{
	public static Action<E_SiegeStatus> onSiegeStatusChanged;  // 공성전 상태가 변경되었습니다.

	[SerializeField]
	Gift[] siegeRewards;

	static Siege siege; // 현재 진행 중인 공성전 데이터

	public Siege Siege
	{
		get { return siege; }
		private set { siege = value; }
	}

	public Gift[] SiegeRewards
	{
		get { return siegeRewards; }
	}

	void OnEnable()
	{
		TimeManager.onEverySecondUpdate += OnEverySecondUpdate;
	}

	void OnDisable()
	{
		TimeManager.onEverySecondUpdate -= OnEverySecondUpdate;
	}

	void OnEverySecondUpdate()
	{
		// Nothing is tracked until SetSiege has supplied a siege.
		if (siege == null)
			return;

		// The status only moves forward, PREPARE or Wait to Start to End, checked once per second
		// against UTC.
		switch (siege.Status)
		{
			case E_SiegeStatus.PREPARE:
			case E_SiegeStatus.Wait:
				if (DateTime.UtcNow > siege.StartTime)
					SetSiegeStatus(E_SiegeStatus.Start);
				break;
			case E_SiegeStatus.Start:
				if (DateTime.UtcNow > siege.EndTime)
					SetSiegeStatus(E_SiegeStatus.End);
				break;
			case E_SiegeStatus.End:
				break;
		}
	}

	public void SetSiege(Siege value)
	{
		siege = value;
	}

	public int GetLocationId()
    {
		var building = DataCenter.Instance.BuildingManager.GetBuilding(siege.Building.id);
		// One-star buildings map to index 0, so stars must run from 1 up to the table length.
		return GameConfig.Instance.siegeLocationIds[building.buildingInfo.stars - 1];
	}

	public void SetSiegeStatus(E_SiegeStatus siegeStatus)
	{
		Siege.SetStatus(siegeStatus);

		// Listeners are notified only after the status is stored on the siege.
		if (onSiegeStatusChanged != null)
			onSiegeStatusChanged(siegeStatus);
	}

	public bool CheckIsJoin()
	{
		// False when no siege is set.
		return Siege != null && Siege.IsJoin;
	}
}
