/// <summary>
/// Ad click event: takes the dictionary built by the base Data and appends Ad_Type and Ad_Number to
/// that same instance before returning it.
/// </summary>
public class AnalyticsEventAdClicked : AnalyticsEventBase
{
    public int adNumber;
    public string adType;

    public override string EventName { get { return "Ad_Clicked"; } }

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
