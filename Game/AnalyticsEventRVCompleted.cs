/// <summary>
/// Rewarded video completion event. Ad_Number carries the current rewarded counter without
/// advancing it, so it matches the preceding RV_Shown event's number.
/// </summary>
public class AnalyticsEventRVCompleted : AnalyticsEventBase
{
    public int adNumber;
    public string adType;

    public override string EventName { get { return "RV_Completed"; } }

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
