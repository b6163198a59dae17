/// <summary>
/// Level-up event whose Data appends the reached level under Level. The manager stores that level
/// as the current PlayerLevel first.
/// </summary>
public class AnalyticsEventLevelUp : AnalyticsEventBase
{
    public int level;

    public override string EventName { get { return "Level_Up"; } }

    

    public override System.Collections.Generic.Dictionary<string, object> Data
    {
        get
        {
            var data = base.Data;

            data.Add("Level", level);

            return data;
        }
    }
}
