/// <summary>
/// Session start event that adds nothing beyond the base properties.
/// </summary>
public class AnalyticsEventStartSession : AnalyticsEventBase
{
    public override string EventName { get { return "Session_Start"; } }
}
