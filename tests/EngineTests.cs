/*
 * Checks the game's engine services from outside: each test builds the persistent scene with
 * Launch, drives it with Run, given seconds or a named input such as an ad or a notification tap,
 * plus pause and quit calls, then reads back the analytics events the local server received, the
 * state the AppsFlyer, notification and vibration objects record, or the saved prefs. Pausing and
 * resuming starts a new session, which several tests use to check that per-session counters
 * restart.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.SQS;
using JellyTools.Appsflyer;
using JellyTools.Utils;
using ToolShed.Android.OS;
using UTNotifications;
using static NotificationManager;

public class EngineTests : GameTest
{
    [Fact]
    public void SessionsStartAtLaunchAndEndAtPauseAndQuitWithTheStoredNumber()
    {
        // The stored 4 makes launch start session 5 with EventID 0; the pause after 10 s ends it
        // with EventID 1 and length 10, resuming starts 6, and quitting ends 6 after 5 s. The
        // start's missing SessionLength leaves the empty part between the two colons.
        PlayerPrefs.SetInt("SessionNumber", 4);
        Launch();
        Run(10);
        Pause(true);
        Pause(false);
        Run(5);
        Quit();
        Assert.Equal(new[] { "Session_Start:5:0::bumpercars", "Session_End:5:1:10:bumpercars", "Session_Start:6:0::bumpercars", "Session_End:6:1:5:bumpercars" },
            Events.Select(e => Brief(e, "event", "SessionNumber", "EventID", "SessionLength", "GameID")));
    }

    [Fact]
    public void APauseWithinTwoSecondsOfAnAdKeepsTheSessionFor45Seconds()
    {
        // A pause 2.1 s after an ad ends session 1 at length 2, while pauses 1.9 s after an ad, or
        // right after one for up to 44.9 s, keep session 2; it ends only at 45.1 s, with length 10
        // for the 8 + 1.9 s played.
        Launch();
        Run("ad shown");
        Run(2.1f);
        Pause(true);
        Pause(false);
        Run(8);
        Run("ad shown");
        Run(1.9f);
        Pause(true);
        Pause(false);
        Run("ad shown");
        Pause(true);
        Run(44.9f);
        Assert.Equal((1, 2), (Sent("Session_End").Count, Sent("Session_Start").Count));
        Run(0.2f);
        Assert.Equal(new[] { 2, 10 }, Sent("Session_End").Select(e => (int) e["SessionLength"]));
    }

    [Fact]
    public void DebugModeSendsNothing()
    {
        // DebugMode from Local(true) keeps session and ad events off the server.
        Launch(Local(true));
        Run("ad shown");
        Pause(true);
        Pause(false);
        Quit();
        Assert.Empty(Events);
    }

    [Fact]
    public async Task EventsGoThroughSqsWhenAsked()
    {
        int port = FreePort();
        string service = "http://127.0.0.1:" + port;
        // A moto server on a free port serves as the SQS endpoint; finally kills it and its child
        // processes even when an assertion fails.
        var moto = Process.Start(new ProcessStartInfo("python3", "-m moto.server -p " + port) { RedirectStandardError = true, RedirectStandardOutput = true });
        try
        {
            using var http = new HttpClient();
            // Waits up to 300 × 100 ms for the server to answer; ContinueWith turns a refused
            // connection into false rather than an exception.
            for (int i = 0; i < 300 && !await http.GetAsync(service).ContinueWith(t => t.IsCompletedSuccessfully); i++)
            {
                await Task.Delay(100);
            }

            // With UseSqs the launch's Session_Start lands in the events queue and nothing is
            // posted to the local Url.
            Launch(new Settings { EventsUrl = Url, UseSqs = true, SqsServiceUrl = service, SqsQueue = "events" });
            Run(1.5f);
            var sqs = new AmazonSQSClient(new BasicAWSCredentials("test", "test"), new AmazonSQSConfig { ServiceURL = service, AuthenticationRegion = "us-east-1" });
            string queue = (await sqs.GetQueueUrlAsync("events")).QueueUrl;
            Assert.Equal("Session_Start", (string) Decode((await sqs.ReceiveMessageAsync(queue)).Messages.Single().Body)["event"]);
            Assert.Empty(Events);
        }
        finally
        {
            moto.Kill(true);
        }
    }

    [Fact]
    public void AdEventsCarryTheirNumbersAndGoToAppsFlyer()
    {
        string Shown(JObject e) => Brief(e, "event", "Ad_Type", "Ad_Number", "EventID", "PlayerLevel");
        Launch();
        AppsflyerExecuter flyer = AppsflyerExecuter.instance;
        // Level 3 reaches AppsFlyer as Level_Reached_3 and is the PlayerLevel of every later
        // event.
        AnalyticsManager.SendLevelUpEvent(3);
        Assert.Equal("Level_Reached_3", flyer.LastEventName);
        Run("ad clicked");
        Run("ad shown");
        Run("ad shown");
        Assert.Equal(("Interstitial Shown", "2"), (flyer.LastEventName, flyer.LastEventValues["Interstitial_Number"]));
        Run("ad clicked");
        Assert.Equal("Interstitial_clicked", flyer.LastEventName);
        Run("rv shown");
        Assert.Equal("Rewarded_shown", flyer.LastEventName);
        Run("rv completed");
        Assert.Equal(("Rewarded_completed", "1", "3"), (flyer.LastEventName, flyer.LastEventValues["RV_Number"], flyer.LastEventValues["Player_Level"]));
        // Skip(1) drops Session_Start, EventID 0. Interstitials and rewarded ads are counted
        // apart, a click carries the number of ads shown so far, 0 before any, and EventID rises
        // by one per event.
        Assert.Equal(new[]
        {
            "Level_Up:::1:3", "Ad_Clicked:Interstitial:0:2:3", "Ad_Shown:Interstitial:1:3:3", "Ad_Shown:Interstitial:2:4:3",
            "Ad_Clicked:Interstitial:2:5:3", "RV_Shown:Rewarded:1:6:3", "RV_Completed:Rewarded:1:7:3"
        }, Events.Skip(1).Select(Shown));

        // In the session begun by this pause and resume, the next ad is number 1 with EventID 1.
        Run(3);
        Pause(true);
        Pause(false);
        Run("ad shown");
        Assert.Equal("Ad_Shown:Interstitial:1:1:3", Shown(Events.Last()));
    }

    [Fact]
    public void PausingOnAPhoneSchedulesTheRemindersATapIsReportedAndTextsFallBack()
    {
        Platform = RuntimePlatform.Android;
        Launch();
        _ = JBMonoHelper.HelperGameObject; // the pause helper NotificationManager listens to, dropped by the reset
        // Pausing on Android schedules notifications 1, 2 and 7; tapping 2 reports its ID and the
        // text it was scheduled with.
        Pause(true);
        var scheduled = Manager.Instance.ScheduledNotifications;
        Assert.Equal(new[] { 1, 2, 7 }, scheduled.Select(n => n.id));
        Pause(false);
        Run("notification 2");
        JObject clicked = Sent("Notification_Clicked").Single();
        Assert.Equal((2, scheduled[1].text), ((int) clicked["Notification_ID"], (string) clicked["Text"]));

        // After cancelling, a pause on a desktop platform leaves the list fetched above empty.
        Manager.Instance.CancelAllNotifications();
        Platform = RuntimePlatform.LinuxPlayer;
        Pause(true);
        Assert.Empty(scheduled);
        Assert.Equal("The city needs you!", GetNotificationText(NotificationTextKey.Return3).Title);
        Assert.Null(GetNotificationText(NotificationTextKey.Return2).Title);
    }

    [Fact]
    public void RemoteConfigReplacesTheBuiltInOneAndIsKeptForFailedDownloads()
    {
        BaseGameConfiguration builtIn = ConfigManager.GetLoadedBaseConfig();
        Assert.Equal((1000, 60, 1000), (builtIn.BonusCurrencyAmount, builtIn.BonusDurationMinutes, builtIn.CollectiblePrice));
        // loaded calls the private generic loader with a URL and the built-in config, gives the
        // download one frame, and returns the config now loaded.
        MethodInfo load = typeof(ConfigManager).GetMethod("LoadConfigInternal", BindingFlags.NonPublic | BindingFlags.Static)
            .MakeGenericMethod(typeof(BaseGameConfiguration));
        Func<string, BaseGameConfiguration> loaded = url =>
        {
            load.Invoke(null, new object[] { url, builtIn });
            Frame(1 / 60f);
            return ConfigManager.GetLoadedBaseConfig();
        };
        // The probe port is closed again, so downloads from this address fail.
        string closed = $"http://127.0.0.1:{FreePort()}/";
        try
        {
            // Fields in the reply replace the built-in ones and the rest, like CollectiblePrice,
            // stay; a failed download and an unparsable reply both keep the last good 5.
            Reply = "{\"BonusCurrencyAmount\": 5, \"BonusDurationMinutes\": 7}";
            var remote = loaded(Url);
            Assert.Equal((5, 7, 1000), (remote.BonusCurrencyAmount, remote.BonusDurationMinutes, remote.CollectiblePrice));
            Assert.Equal(5, loaded(closed).BonusCurrencyAmount);
            Reply = "not json";
            Assert.Equal(5, loaded(Url).BonusCurrencyAmount);
            // After a reset onto fresh prefs, a failed download returns the built-in instance
            // itself rather than the earlier 5.
            Reset(Prefs + ".other");
            Assert.Same(builtIn, loaded(closed));
        }
        finally
        {
            Reply = "{}";
            // _loadedConfig is static, so it is set back for the tests that follow.
            typeof(ConfigManager).GetField("_loadedConfig", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, builtIn);
        }
    }

    [Fact]
    public void ProgressAndTheSoundsSettingAreSavedAndReadBack()
    {
        // Reset on the same prefs file starts the engine again, so the asserts show what was
        // stored there.
        var data = new PlayerProgressData { Arena = 3, Currency = 42, Name = "Ace" };
        data.Upgrades.MassLevel = 4;
        data.EnsureHasDefaultCollectible("Red");
        PlayerProgression.SavePlayerProgress(data);
        SettingsManager.Sounds.Value = false;
        Reset(Prefs);
        Assert.Equal((3, 42, "Ace", 4, "Red"), (Saved.Arena, Saved.Currency, Saved.Name, Saved.Upgrades.MassLevel, Saved.SelectedCollectible));
        Assert.True(Saved.HasCollectible("Red"));
        // A null Collectibles list answers false instead of throwing.
        Assert.False(new PlayerProgressData { Collectibles = null }.HasCollectible("Red"));
        Assert.False(SettingsManager.Sounds.Value);
        // Fresh prefs hold no Sounds value, so it reads as on.
        Reset(Prefs + ".other");
        Assert.True(SettingsManager.Sounds.Value);
    }

    [Fact]
    public void TheBonusPaysOnceThenWaitsTheConfiguredTime()
    {
        // The first claim pays the configured 1000 and saves it; the refused second claim leaves
        // the cached Progress at 1000 too.
        Assert.True(BonusManager.TryClaimBonus());
        Assert.Equal(1000, Saved.Currency);
        Assert.False(BonusManager.TryClaimBonus());
        Assert.Equal(1000, Progress.Currency);
        // The next bonus is due 60 configured minutes on, with a minute of slack.
        Assert.InRange(BonusManager.GetNextBonusTime(), DateTime.Now.AddMinutes(59), DateTime.Now.AddMinutes(60));
        // Backdating LastBonusTime by 61 minutes in the prefs makes the next claim pay another
        // 1000.
        PlayerPrefs.SetString("LastBonusTime", JsonConvert.SerializeObject(DateTime.Now.AddMinutes(-61)));
        Assert.True(BonusManager.TryClaimBonus());
        Assert.Equal(2000, Saved.Currency);
    }

    [Theory]
    [InlineData(RuntimePlatform.IPhonePlayer, 0.32f, "impactLight", 0)]
    [InlineData(RuntimePlatform.IPhonePlayer, 0.33f, "impactMedium", 0)]
    [InlineData(RuntimePlatform.IPhonePlayer, 0.66f, "impactHeavy", 0)]
    [InlineData(RuntimePlatform.Android, 0.2f, null, 51)]
    [InlineData(RuntimePlatform.LinuxPlayer, 1f, null, 0)]
    public void VibrationFollowsTheForceOnEachPhone(RuntimePlatform platform, float force, string haptic, int amplitude)
    {
        // Both records are static and would otherwise carry over between cases.
        iOSHapticFeedback.Instance.LastTriggered = null;
        Vibrator.LastAmplitude = 0;
        Platform = platform;
        // iPhone picks a haptic style by force, 0.32 still light, 0.33 medium, 0.66 heavy; Android
        // vibrates at amplitude 51 for force 0.2; a desktop player does neither.
        DeviceVibration.Vibrate(force);
        Assert.Equal((haptic, amplitude), (iOSHapticFeedback.Instance.LastTriggered?.ToString(), Vibrator.LastAmplitude));
    }

    [Fact]
    public void ScoreFormulas()
    {
        Assert.Equal(new[] { 0, 10, 90 }, new[] { 0, 1, 3 }.Select(ScoreLogic.GetScoreFromMatch));
        Assert.Equal(400, ScoreLogic.GetScoreFromClearedFish(4));
    }

    [Fact]
    public void LevelsNamerNamesTheDirectChildrenInOrder()
    {
        // Only the direct children become Arena 1 to 3, in sibling order; the grandchild named
        // Inner keeps its name.
        var holder = new GameObject("Levels");
        var levels = Enumerable.Range(0, 3).Select(i => new GameObject("Level")).ToArray();
        Array.ForEach(levels, level => level.transform.SetParent(holder.transform));
        new GameObject("Inner").transform.SetParent(levels[0].transform);
        holder.AddComponent<LevelsNamer>().NameChildLevels();
        Assert.Equal(new[] { "Arena 1", "Arena 2", "Arena 3" }, levels.Select(level => level.name));
        Assert.Equal("Inner", levels[0].transform.GetChild(0).name);
    }

    [Fact]
    public void TheEarningsUpgradeRaisesTheRewardForABotBumpedOut()
    {
        Progress.Upgrades.EarningsLevel = 3;
        Build(() => new GameObject().AddComponent<UpgradesManager>());
        // At EarningsLevel 3, the bot death reported here pays 11 into the saved currency.
        Oponent.Died("Player", "You", "Bot");
        Assert.Equal(11, Saved.Currency);
    }
}
