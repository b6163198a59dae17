/// <summary>
/// String constants shared by analytics code. SessionNumber doubles as the PlayerPrefs key that
/// holds the last session number across launches.
/// </summary>
public class AnalyticsEventTypes
{
    public const string SessionNumber = "SessionNumber";
    public const string LevelUp = "Level_Up";
    public const string Notification = "Notification_Clicked";

    public const string AdShown = "Ad_Shown";
    public const string AdClicked = "Ad_Clicked";
    public const string RVShown = "RV_Shown";
    public const string RVCompleted = "RV_Completed";
}
