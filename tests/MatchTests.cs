/// <summary>
/// Plays matches in the game scene: StartGame opens it on the arena set in Progress, Run and Frame
/// advance time or send press, release, click and name inputs, and the tests check positions,
/// private bot fields through Field, UI texts and saved progress. Covered are arena setup, the
/// countdown, driving, bots and bumpers, winning or losing an arena, shrinking and the level
/// buttons.
/// </summary>
public class MatchTests : GameTest
{
    [Fact]
    public void MatchStartsOnTheSavedArena()
    {
        Progress.Arena = 2;
        StartGame();
        Assert.Equal((30f, Stage.StageTypes.Icy, false, true), (Stage.StageSize, Stage.CurrentStageType, Find("NormalStage").activeSelf, Find("IcyStage").activeSelf));
        Assert.Equal(new Color(0.7f, 0.9f, 1f), Get<Renderer>("IcyStage").material.GetColor("_Color"));
        // The four bots stand 24 units out at 72° steps, sized 0.25, 0.25, 0.5 and 1, with
        // difficulty 0.5 ± 0.075.
        float[] sizes = { 0.25f, 0.25f, 0.5f, 1f };
        for (int i = 0; i < 4; i++)
        {
            Vector3 at = Quaternion.Euler(0, 72 * (i + 1), 0) * new Vector3(0, 0, -24);
            Oponent bot = Bots.Single(b => Vector3.Distance(b.transform.position, at) < 0.01f);
            Assert.Equal(sizes[i], bot.transform.localScale.x);
            Assert.InRange((float) Field(bot, "_difficulty"), 0.425f, 0.575f);
        }

        Assert.Equal(3, Object.FindObjectsOfType<Bumper>().Length);
        Assert.Equal(4, Bots.Select(b => b.PlayerName.Name).Distinct().Count());
        var tags = Object.FindObjectsOfType<NicknameOverlay>();
        // Five tags: four bots and the player, whose tag is yellow.
        Assert.Equal(5, tags.Length);
        Assert.All(tags, t => Assert.Equal(t.Target.Name, t.GetComponent<Text>().text));
        Assert.Equal(Color.yellow, PlayerTag.color);
        var skins = CarSkins.instance.Skins.Select(s => s.Texture).ToList();
        Assert.All(Object.FindObjectsOfType<Turn>(), car => Assert.Contains(car.GetComponentsInChildren<Renderer>()[0].material.mainTexture, skins));

        var shown = new List<string>();
        // Collects each distinct countdown text with the live flag over 4 s of frames, the first
        // read before any frame; empty text while not live reads False and is skipped. So 3, 2, 1
        // show before the game is live and Bump! once it is.
        for (int frame = 0; frame < 240; frame++, Frame(1 / 60f))
        {
            string text = Get<Text>("Countdown").text + GameManager.GameIsLive;
            if (Find("Countdown").activeSelf && text != "False" && !shown.Contains(text))
            {
                shown.Add(text);
            }
        }

        Assert.Equal(new[] { "3False", "2False", "1False", "Bump!True" }, shown);
        Assert.False(Find("Countdown").activeSelf);
    }

    [Fact]
    public void PressDrivesForwardAndReleaseTurnsInPlace()
    {
        StartGame();
        Run(3);
        Transform car = Player.instance.transform;
        // Pressing hides the lobby buttons and upgrades panel; held for 1 s, the car keeps its
        // heading and goes over 5 units forward, and a released second turns it about 90°.
        Run("press");
        Assert.False(Find("LobbyButtons").activeSelf);
        Assert.Equal("Hide", Get<Animator>("UpgradesPanel").LastTrigger);
        Vector3 from = car.position;
        Quaternion heading = car.rotation;
        Run(1);
        Assert.True(Quaternion.Angle(heading, car.rotation) < 0.1f);
        Assert.True(Vector3.Dot(car.position - from, car.forward) > 5);

        Run("release");
        heading = car.rotation;
        Run(1);
        Assert.InRange(Quaternion.Angle(heading, car.rotation), 89f, 91f);
    }

    [Fact]
    public void InputBeforeTheFirstFrameReachesTheSceneAfterItsStart()
    {
        Launch();
        RegisterScene(SceneConsts.Game, Scenes.Game);
        LoadScene(SceneConsts.Game);
        // Both inputs come before the new scene's first frame and still apply once its objects
        // start.
        Run("name Ana");
        Run("press");
        Vector3 from = Player.instance.transform.position;
        Run(4);
        Assert.Equal("Ana", PlayerTag.text);
        Assert.True(Vector3.Distance(from, Player.instance.transform.position) > 5);
    }

    [Fact]
    public void BotsRestAttackACarInTheirConeTurnBackNearTheEdgeAndBumpersThrowCarsBack()
    {
        StartGame();
        Oponent[] bots = Bots;
        Assert.All(bots, b => Assert.True(b.IsResting));
        Run(3.7f);
        Assert.All(bots, b => Assert.False(b.IsResting));

        Transform bumper = Object.FindObjectOfType<Bumper>().transform;
        Transform car = Player.instance.transform;
        // The car starts 4 units nearer the centre than a bumper, facing it, and after driving
        // into it ends over 10 units away.
        car.position = bumper.position - bumper.position.normalized * 4;
        car.rotation = Quaternion.LookRotation(bumper.position - car.position);
        Run("press");
        Run(1);
        Run("release");
        Assert.True(Vector3.Distance(car.position, bumper.position) > 10);

        // Alone with the player, the bot can only pick the player's car.
        Oponent bot = bots[0];
        foreach (Component other in bots.Skip(1).Concat<Component>(Object.FindObjectsOfType<Bumper>()))
        {
            Object.Destroy(other.gameObject);
        }

        bot.transform.position = Vector3.zero;
        var turn = bot.GetComponent<Turn>();
        bool attacked = false;
        // Up to 10 s of frames until the bot touches the player, noting any frame spent attacking.
        for (int i = 0; i < 600 && turn.LastTouchedCompetitorTag != "Player"; i++)
        {
            Frame(1 / 60f);
            attacked |= (bool) Field(bot, "_isAttacking");
        }

        Assert.True(attacked);
        Assert.Equal("Player", turn.LastTouchedCompetitorTag);

        // A target that gets more than 5 units from where the attack began has escaped it.
        for (int i = 0; i < 600 && !(bool) Field(bot, "_isAttacking"); i++)
        {
            Frame(1 / 60f);
        }

        // A 6-unit sideways step, square to the bot-to-car line, takes the car past the 5-unit
        // limit; one frame later the bot stops attacking and centres.
        car.position += Vector3.Cross(car.position - bot.transform.position, Vector3.up).normalized * 6;
        Frame(1 / 60f);
        Assert.Equal((false, true), ((bool) Field(bot, "_isAttacking"), (bool) Field(bot, "_isCentering")));

        // Set clears centring and the still bot is put at 90% of the radius; one frame later it
        // centres toward a point within 30% of the radius and is within that plus 5 units after 5
        // s.
        bot.Set("_isCentering", false).transform.position = new Vector3(0, 0, 0.9f * Stage.StageSize);
        bot.transform.rotation = Quaternion.identity;
        turn.RB.velocity = Vector3.zero;
        Frame(1 / 60f);
        Assert.True((bool) Field(bot, "_isCentering"));
        Assert.InRange(((Vector3) Field(bot, "_destination")).magnitude, 0, 0.3f * Stage.StageSize);
        Run(5);
        Assert.InRange(bot.transform.position.magnitude, 0, 0.3f * Stage.StageSize + 5);
    }

    [Fact]
    public void BumpingOutEveryBotStartsTheNextArenaAndPaysForThePlayersBumps()
    {
        StartGame();
        Run(4);
        Oponent[] bots = Bots;
        // With tags cleared, only the bot 2 units ahead of the player gets bumped and tagged by
        // it.
        Array.ForEach(bots, b => b.GetComponent<Turn>().LastTouchedCompetitorTag = null);
        Player.instance.transform.position = new Vector3(0, 0, -10);
        Player.instance.transform.rotation = Quaternion.identity;
        bots[0].transform.position = new Vector3(0, 0, -8);
        Run("press");
        Run(0.5f);
        Run("release");
        Assert.Equal("Player", bots[0].GetComponent<Turn>().LastTouchedCompetitorTag);

        // Puts the three bots 5 units outside the edge at 120° steps.
        for (int i = 0; i < bots.Length; i++)
        {
            bots[i].transform.position = Quaternion.Euler(0, 120 * i, 0) * new Vector3(0, 0, Stage.StageSize + 5);
        }

        // After 0.5 s the player's one bump has paid 10, saved and in the wallet, yet Level_Up
        // waits 0.6 s more; arena 2 then stands icy with 4 bots and 5 tags, live only 2.5 s later.
        Run(0.5f);
        Assert.Equal((10, "10"), (Saved.Currency, Get<Text>("Wallet").text));
        Assert.Empty(Sent("Level_Up"));
        Run(0.6f);
        Assert.Equal(2, Saved.Arena);
        Assert.Equal(2, (int) Sent("Level_Up").Single()["Level"]);
        Assert.Equal((Stage.StageTypes.Icy, 4, 5, false), (Stage.CurrentStageType, Bots.Length, Object.FindObjectsOfType<NicknameOverlay>().Length, GameManager.GameIsLive));
        Run(2.5f);
        Assert.True(GameManager.GameIsLive);
    }

    [Fact]
    public void PlayerOutOfTheRingEndsTheMatchAndRestartsTheSameArena()
    {
        Progress.Arena = 2;
        StartGame();
        Run(3);
        Player first = Player.instance;
        // One unit past the edge kills the player on the next frame and stops the game; 1.6 s
        // later that player is gone and arena 2 is rebuilt at the same size.
        first.transform.position = new Vector3(Stage.StageSize + 1, 0, 0);
        Frame(1 / 60f);
        Assert.True(first.IsDead);
        Assert.False(GameManager.GameIsLive);
        Run(1.6f);
        Assert.True(first == null);
        Assert.Equal((30f, 4), (Stage.StageSize, Bots.Length));
        Run(2.5f);
        Assert.True(GameManager.GameIsLive);
    }

    [Fact]
    public void ArenaShrinksOnlyWhileLiveDownToItsMinimum()
    {
        StartGame();
        // The size holds at 25 through the countdown, then shrinks once live, to 24.92 after 1.7 s
        // more.
        Run(2.3f);
        Assert.Equal(25f, Stage.StageSize);
        Run(1.7f);
        Assert.Equal(24.92f, Stage.StageSize, 2);
        // From a stage scale of 40.02, 0.8 s more brings the size to between 19.99 and 20, where
        // it stops.
        Player.instance.transform.position = Vector3.zero;
        Stage.instance.transform.localScale = new Vector3(40.02f, 1, 40.02f);
        Run(0.8f);
        Assert.InRange(Stage.StageSize, 19.99f, 20f);
    }

    [Fact]
    public void LevelButtonsChangeAndSaveTheArena()
    {
        StartGame();
        // A frame after each click lets the arena rebuild before the checks; each change is saved,
        // and going up also sends Level_Up.
        Run("click LevelUp");
        Frame(1 / 60f);
        Assert.Equal(2, Saved.Arena);
        Assert.Equal(2, (int) Sent("Level_Up").Single()["Level"]);
        Assert.Equal((30f, Stage.StageTypes.Icy, 4, 3), (Stage.StageSize, Stage.CurrentStageType, Bots.Length, Object.FindObjectsOfType<Bumper>().Length));

        Run("click LevelDown");
        Frame(1 / 60f);
        Assert.Equal(1, Saved.Arena);
        Assert.Equal((25f, Stage.StageTypes.Normal, 3, 2), (Stage.StageSize, Stage.CurrentStageType, Bots.Length, Object.FindObjectsOfType<Bumper>().Length));
    }

    [Fact]
    public void ArenasPastTheLastReuseItWithCycledColourAndFullDifficultyAndLeaveItAsItWas()
    {
        // Arena 4 is past the last arena: 35 units, a cycled colour and difficulty 1 ± 15%; back
        // on arena 3 the colour differs and difficulty is 0.7 ± 15%.
        Progress.Arena = 4;
        StartGame();
        Assert.Equal((35f, 4), (Stage.StageSize, Bots.Length));
        Assert.Equal(new Color(0.3f, 0.6f, 1f), Get<Renderer>("NormalStage").material.GetColor("_Color"));
        Assert.All(Bots, b => Assert.InRange((float) Field(b, "_difficulty"), 0.85f, 1.15f));

        Run("click LevelDown");
        Frame(1 / 60f);
        Assert.Equal(new Color(1f, 0.5f, 0.3f), Get<Renderer>("NormalStage").material.GetColor("_Color"));
        Assert.All(Bots, b => Assert.InRange((float) Field(b, "_difficulty"), 0.595f, 0.805f));
    }
}
