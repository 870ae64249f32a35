/*
 * Schedules the game's local reminders whenever the app goes to the background. Each pause or
 * resume first clears the pending local notifications. On pause it rebuilds the whole set from the
 * current game state and then saves PlayerPrefs. That state covers offline gold, downed
 * supporters, return reminders, the current event and a joined siege. Every delay passed to
 * ScheduleLocalNotification is a count of seconds from now.
 */
using UnityEngine;

public class NotificationController : MonoBehaviour
{
	void Start()
	{
		// Push registration is requested once, when this component starts.
		SingletonMonoBehaviour<NotificationHandler>.Instance.RegisterForPushNotifications();
	}

	void OnApplicationPause(bool isPause)
	{
		// This also runs on resume, so reminders scheduled at the last pause are dropped once the
		// player is back.
		SingletonMonoBehaviour<NotificationHandler>.Instance.ClearLocalNotifications();

		if (isPause)
		{
			SetupNotification();

			// PlayerPrefs are flushed to disk while paused, because the app may be killed in the
			// background without a normal quit.
			PlayerPrefs.Save();
		}
	}

	void SetupNotification()
	{
		// The leave time is stamped only when no offline gold is already pending. This runs before
		// the settings check, so it happens even with notifications switched off.
		if (DataCenter.OfflineBonusGold == 0)
		{
			SingletonResources<DataCenter>.Instance.OfflineTime = System.DateTime.UtcNow.Ticks;
		}

		try
		{
			if (!GameSettings.Notification)
			{
				return;
			}

			// Push notification offline gold
			if (DataCenter.OfflineBonusGold == 0)
			{
				// Each configured offset is added to GetOfflineTimeSeconds(). For example, 600
				// with offsets {3600, 7200} schedules reminders in 4200 and 7800 seconds, each
				// quoting the bonus CalculateOfflineBonus gives for that many seconds.
				int timeInSeconds = SingletonResources<DataCenter>.Instance.GetOfflineTimeSeconds();

				for (int i = 0; i < SingletonScriptableObject<GameConfig>.Instance.notificationOfflineBonusTimes.Length; i++)
				{
					int offlineTime = timeInSeconds + SingletonScriptableObject<GameConfig>.Instance.notificationOfflineBonusTimes[i];
					string message = string.Format(Localization.Instance.Get("notification_collect_gold"), SingletonResources<DataCenter>.Instance.CalculateOfflineBonus(offlineTime).ToDecimalDisplay());
					SingletonMonoBehaviour<NotificationHandler>.Instance.ScheduleLocalNotification(message, offlineTime);
				}
			}

			// Push notification supporter recovered
			foreach (SupporterData supporter in SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData)
			{
				if (supporter.IsAvaliable && !supporter.IsAlive)
				{
					// DeadTime is truncated to whole seconds and used directly as the delay.
					int recoverTime = (int)supporter.DeadTime;
					string message = string.Format(Localization.Instance.Get("notification_recovered"), Localization.Instance.Get("supporter_name_" + supporter.id));
					SingletonMonoBehaviour<NotificationHandler>.Instance.ScheduleLocalNotification(message, recoverTime);
				}
			}

			// Push notification come back
			for (int i = 0; i < SingletonScriptableObject<GameConfig>.Instance.notificationComeBackTimes.Length; i++)
			{
				int comeBackTime = SingletonScriptableObject<GameConfig>.Instance.notificationComeBackTimes[i];
				// The localization key is built from the loop index, so each entry in
				// notificationComeBackTimes needs a notification_come_back_ key with the same
				// index.
				string message = Localization.Instance.Get("notification_come_back_" + i);
				SingletonMonoBehaviour<NotificationHandler>.Instance.ScheduleLocalNotification(message, comeBackTime);
			}

			// Event
			if (SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent != null)
			{
				MyEvent currentEvent = SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent;
				switch (currentEvent.EventStatus)
				{
					case E_EventStatus.Wait:
						// This is the number of seconds until the event starts. The end reminder
						// below is scheduled only when the player is a member.
						int eventStart = (int)currentEvent.StartTime.Subtract(System.DateTime.UtcNow).TotalSeconds;
						string messageStart = Localization.Instance.Get("notification_event_start");
						SingletonMonoBehaviour<NotificationHandler>.Instance.ScheduleLocalNotification(messageStart, eventStart);

						break;
					case E_EventStatus.Start:
						if (currentEvent.IsMemeber)
						{
							int eventEnd = (int)currentEvent.EndTime.Subtract(System.DateTime.UtcNow).TotalSeconds;
							string message = Localization.Instance.Get("notification_event_end");
							SingletonMonoBehaviour<NotificationHandler>.Instance.ScheduleLocalNotification(message, eventEnd);
						}

						break;
				}
			}

			// Siege
			if (SingletonResources<DataCenter>.Instance.SiegeManager.CheckIsJoin())
			{
				Siege siege = SingletonResources<DataCenter>.Instance.SiegeManager.Siege;
				switch (siege.Status)
				{
					case E_SiegeStatus.Wait:
						int siegeStart = (int)siege.StartTime.Subtract(System.DateTime.UtcNow).TotalSeconds;
						string messageStart = Localization.Instance.Get("notification_siege_start");
						SingletonMonoBehaviour<NotificationHandler>.Instance.ScheduleLocalNotification(messageStart, siegeStart);

						break;
					case E_SiegeStatus.Start:
						int siegeEnd = (int)siege.EndTime.Subtract(System.DateTime.UtcNow).TotalSeconds;
						string message = Localization.Instance.Get("notification_siege_end");
						SingletonMonoBehaviour<NotificationHandler>.Instance.ScheduleLocalNotification(message, siegeEnd);

						if (siege.RemainsAttack > 0)
						{
							// RollbackSiegeAttackDateTime holds ticks, compared here with
							// UtcNow.Ticks. The attack reminder is scheduled only while attacks
							// remain and that moment is still ahead.
							if (System.DateTime.UtcNow.Ticks < siege.RollbackSiegeAttackDateTime)
							{
								siegeEnd = (int)siege.RollbackSiegeAttackDateTime.ToDateTime().Subtract(System.DateTime.UtcNow).TotalSeconds;
								message = Localization.Instance.Get("notification_siege_attack");
								SingletonMonoBehaviour<NotificationHandler>.Instance.ScheduleLocalNotification(message, siegeEnd);
							}
						}

						break;
				}
			}
		}
		catch (System.Exception)
		{
			// Any exception stops the remaining scheduling steps, and only this log line records
			// it.
			Debug.Log("Notifications: Requried object may destroy when call!");
		}
	}
}
