/*
 * A persistent singleton that schedules and cancels local Android notifications through
 * SimpleAndroidNotifications.
 */
using UnityEngine;
using Assets.SimpleAndroidNotifications;
using System;

public class NotificationHandler : SingletonMonoBehaviour<NotificationHandler>
{
	protected override void Awake()
	{
		base.Awake();

		DontDestroyOnLoad(gameObject);
		NotificationHandler.Instance.Init();
	}

	private void Init()
	{

	}

	public void RegisterForPushNotifications()
	{
	}

	public void UnregisterForPushNotifications()
	{
	}

	public void ClearLocalNotifications()
	{
		NotificationManager.CancelAll();
	}

	public void ScheduleLocalNotification(string message, int seconds)
	{
		// The delay is given in seconds, so 3600 fires after one hour. The product name is used as
		// the title and the text is tinted white.
		NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(seconds), Application.productName, message, Color.white, (NotificationIcon)5);
	}
}
