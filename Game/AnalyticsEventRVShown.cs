/// <summary>
/// Rewarded video impression event. Ad_Number is the session's rewarded counter, which the manager
/// advances just before this event is built.
/// </summary>
public class AnalyticsEventRVShown : AnalyticsEventBase
{
    public int adNumber;
    public string adType;

    public override string EventName { get { return "RV_Shown"; } }

    public override System.Collections.Generic.Dictionary<string, object> Data
    {
        get
        {
            var data = base.Data;

            data.Add("Ad_Type", adType);
            data.Add("Ad_Number", adNumber);

            return data;
        }
    }
}
