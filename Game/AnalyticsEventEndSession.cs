/// <summary>
/// Session end event. Data appends SessionLength, in whole seconds, which the manager computes from
/// the session start time minus any ad wait.
/// </summary>
public class AnalyticsEventEndSession : AnalyticsEventBase
{
    public int SessionLength { get; set; }

    public override string EventName { get { return "Session_End"; } }

    public override System.Collections.Generic.Dictionary<string, object> Data
    {
        get
        {
            var data = base.Data;

            data.Add("SessionLength", SessionLength);

            return data;
        }
    }
}
