/*
 * One local notification: an absolute trigger time, a title, text, a number and an optional image
 * URL.
 */
using System;

public class NotificationData
{
	public NotificationData(DateTime triggerWhen, string title, string text, int number)
	{
		TriggerWhen = triggerWhen;
		Title = title;
		Text = text;
		Number = number;
	}

	/// <summary>
	/// The delay is added to the local clock when the object is built, so TriggerWhen is fixed at
	/// that moment; for example, one day gives this time tomorrow.
	/// </summary>
	public NotificationData(TimeSpan triggerWhen, string title, string text, int number)
	{
		TriggerWhen = DateTime.Now.Add(triggerWhen);
		Title = title;
		Text = text;
		Number = number;
	}

	public int Number { get; private set; }
	public DateTime TriggerWhen { get; private set; }
	public string Title { get; private set; }
	public string Text { get; private set; }
	public string ImageUrl { get; set; }

	/// <summary>
	/// Appends the other notification's text on a new line; the title, time and number stay this
	/// one's.
	/// </summary>
	public void MergeNotifications(NotificationData notificationData)
	{
		Text = $"{Text}\n{notificationData.Text}";
	}
}
