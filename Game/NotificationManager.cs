/*
 * Schedules the game's local push notifications through UTNotifications, on Android and iOS only.
 * Setup runs in the static constructor on first access, and calling the empty Initialize triggers
 * it. Setup subscribes to scene changes, notification clicks and application pause, initializes
 * the plugin and clears pending notifications. On each pause, all pending notifications are
 * cancelled and three return reminders are rescheduled for one, two and seven days ahead, so the
 * countdown restarts with every pause. Clicks go to analytics, and GetNotificationText resolves
 * texts by key.
 */
using System;
using System.Collections.Generic;
using JellyTools.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UTNotifications;

public static class NotificationManager
{
	/// <summary>
	/// Looked up by the enum key's name before the fallback table; while it is null, only the
	/// fallback is consulted.
	/// </summary>
	private static Dictionary<string, NotificationText> _localNotifications;
	/// <summary>
	/// Built-in texts per key; entries containing {0} are format templates for the caller to fill.
	/// </summary>
	private static readonly Dictionary<NotificationTextKey, NotificationText> _localNotificationFallback = new Dictionary
		<NotificationTextKey, NotificationText>
		{
			{
				NotificationTextKey.Return1, new NotificationText
				{
					Title = "Help! Monsters are attacking the city!",
					Text = "🐲 Come back and save it 🐲",
				}
			},
			{
				NotificationTextKey.Return3, new NotificationText
				{
					Title = "The city needs you!",
					Text = "🔥 Save it now! 🔥",
				}
			},
			{
				NotificationTextKey.Return4, new NotificationText
				{
					Title = "Feeling monstrous?!",
					Text = "🐲 Turn the city to rubble. Destroy now! 🐲",
				}
			},
			{
				NotificationTextKey.ArmyChestReady, new NotificationText
				{
					Title = "{0} chest ready!",
					Text = "Your {0} chest is ready! Open now!",
				}
			},
			{
				NotificationTextKey.ArmyChestUnlock, new NotificationText
				{
					Title = "Uh-oh!",
					Text = "You forgot to unlock your chest! Unlock now!",
				}
			},
			{
				NotificationTextKey.FreeChestReady, new NotificationText
				{
					Title = "Free chest!",
					Text = "🎁 FREE Chest just for you! Open it now! 🎁",
				}
			},
			{
				NotificationTextKey.DailyChestReady, new NotificationText
				{
					Title = "{0} ready!",
					Text = "{0} is ready! Open now!",
				}
			},
			{
				NotificationTextKey.EnergyFull, new NotificationText
				{
					Title = "Full Energy!",
					Text = "You have full energy! Enter to join the battle!",
				}
			},
		};

	static NotificationManager()
	{
		Debug.Log($"Initializing {nameof(NotificationManager)}");
		// On other platforms nothing is subscribed, so pausing never schedules anything there.
		if (!IsActive)
			return;

		SceneManager.activeSceneChanged += OnSceneManagerActiveSceneChanged;
		Manager.Instance.OnNotificationClicked += OnNotificationClicked;
		Manager.Instance.Initialize(true, 0, false);
		// Clears anything scheduled in an earlier session, so only the schedule made at the next
		// pause remains.
		Manager.Instance.CancelAllNotifications();
		JBMonoHelper.HelperGameObject.ApplicationPause += OnApplicationPause;
	}

	public static event Action<string> OnInitialized;

	private static void OnSceneManagerActiveSceneChanged(Scene scene1, Scene scene2)
	{
		// Every subscriber is dropped whenever the active scene changes, so listeners must
		// subscribe again after each scene switch.
		OnInitialized = null;
	}

	public static void Initialize()
	{
	}


	private static void OnNotificationClicked(ReceivedNotification receivedNotification)
	{
		AnalyticsManager.SendNotificationClickedEvent(receivedNotification.id, receivedNotification.text);
	}

	private static bool IsActive => Application.platform == RuntimePlatform.Android ||
	                                Application.platform == RuntimePlatform.IPhonePlayer;

	private static void ScheduleNotification(NotificationData notificationData)
	{
		// A trigger time already past is rejected with a warning instead of being scheduled.
		if (DateTime.Now > notificationData.TriggerWhen)
		{
			Debug.LogWarning("Attempted to register notification at the past!");
			return;
		}

		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			var payload = new Dictionary<string, string>();
			// Every notification carries the same group summary; the image URL is added only on
			// Android.
			payload.Add("notification_group_summary", "Hyper");
			if (!string.IsNullOrEmpty(notificationData.ImageUrl) && Application.platform == RuntimePlatform.Android)
				payload.Add("image_url", notificationData.ImageUrl);
			Manager.Instance.ScheduleNotification(notificationData.TriggerWhen, notificationData.Title,
				notificationData.Text, notificationData.Number, payload);
		}
	}

	private static void OnApplicationPause(bool didPause)
	{
		// Only the transition into pause schedules; resuming does nothing.
		if (!didPause)
			return;

		SetupLocalNotifications();
	}

	public enum NotificationTextKey
	{
		Return1,
		Return2,
		Return3,
		Return4,
		ArmyChestReady,
		ArmyChestUnlock,
		FreeChestReady,
		DailyChestReady,
		EnergyFull,
	}

	private static void SetupLocalNotifications()
	{
		if (!IsActive)
			return;

		// Cancelling first keeps repeated pauses from stacking duplicate reminders.
		Manager.Instance.CancelAllNotifications();

		var notifications = new List<NotificationData>();

		// Each reminder's number equals its day offset: 1, 2 and 7.
		notifications.Add(new NotificationData(TimeSpan.FromDays(1d),
			"Bumpi.io", "🏎\uFE0F Take a break and bump! 🏎\uFE0F", 1));

		notifications.Add(new NotificationData(TimeSpan.FromDays(2d),
			"Bumpi.io", "🏎\uFE0F Bump your way to victory! 🏎\uFE0F", 2));

		notifications.Add(new NotificationData(TimeSpan.FromDays(7d),
			"Bumpi.io", "🏎\uFE0F Best bumper cars game ever! 🏎\uFE0F", 7));

		foreach (var notification in notifications)
			ScheduleNotification(notification);
	}

	private static UTNotifications.ReceivedNotification _cachedReceivedNotification;

	public static NotificationText GetNotificationText(NotificationTextKey key)
	{
		// The runtime table wins over the built-in texts when both contain the key.
		if (_localNotifications != null && _localNotifications.TryGetValue(key.ToString(), out var text))
			return text;

		if (_localNotificationFallback.TryGetValue(key, out text))
			return text;

		// A key found in neither table, such as Return2, logs an error and yields a
		// NotificationText whose Title and Text are null.
		Debug.LogError($"Couldn't find notification text for {key}");
		return new NotificationText();
	}
}

public struct NotificationText
{
	public string Title;
	public string Text;
}
