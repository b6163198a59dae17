/// <summary>
/// Ad impression event: extends the base property dictionary with Ad_Type and Ad_Number, which is
/// the session's interstitial count including this one.
/// </summary>
public class AnalyticsEventAdShown : AnalyticsEventBase
{
    public int adNumber;
    public string adType;

    public override string EventName { get { return "Ad_Shown"; } }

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
