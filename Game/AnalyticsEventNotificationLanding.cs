/// <summary>
/// Event for opening the app from a notification: Data appends the notification's numeric id and
/// its text to the base properties.
/// </summary>
public class AnalyticsEventNotificationLanding : AnalyticsEventBase
{
    public int notificationID;
    public string text;

    public override string EventName { get { return "Notification_Clicked"; } }

    public override System.Collections.Generic.Dictionary<string, object> Data
    {
        get
        {
            var data = base.Data;

            data.Add("Notification_ID", notificationID);

            data.Add("Text", text);

            return data;
        }
    }
}
