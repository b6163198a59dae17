/// <summary>
/// Common shape of every analytics event: the manager fills the identity and session properties
/// before reading Data, subclasses extend the dictionary that Data builds, and EventName labels the
/// payload.
/// </summary>
public abstract class AnalyticsEventBase
{
    public int EventID { get; set; }

    public int PlayerLevel { get; set; }

    public int SessionID { get; set; }

    public string Version { get; set; }

    public string GameID { get; set; }

    public string JellyID { get; set; }

    public string IP { get; set; }

    public string UDID { get; set; }

    public string IDFA { get; set; }

    public string AppsFlyerID { get; set; }

    public string OS { get; set; }

    public string ApplicationPlatform { get; set; }

    public abstract string EventName { get; }

    public virtual System.Collections.Generic.Dictionary<string, object> Data
    {
        get
        {
            // Each read builds a fresh dictionary, so subclass overrides can append to it without
            // touching other events. Add throws on a repeated key, so subclass keys must differ
            // from these twelve.
            System.Collections.Generic.Dictionary<string, object> result =
                new System.Collections.Generic.Dictionary<string, object>();

            result.Add("GameID", GameID);

            result.Add("JellyID", JellyID);

            result.Add("EventID", EventID);

            result.Add("PlayerLevel", PlayerLevel);

            // SessionID is published under the key SessionNumber.
            result.Add("SessionNumber", SessionID);

            result.Add("OperatingSystem", OS);

            result.Add("ApplicationPlatform", ApplicationPlatform);

            result.Add("Version", Version);

            result.Add("UDID", UDID);

            result.Add("IDFA", IDFA);

            result.Add("AppsflyerID", AppsFlyerID);

            result.Add("IP", IP);

            return result;
        }
    }


}
