/*
 * Each test drives a running game scene through the helpers inherited from GameTest. It seeds
 * `Progress`, calls `StartGame`, and looks up objects with `Find` or `Get`. It then advances play
 * with `Run`, either by seconds or by commands such as "click X", "press" or "name X". Persistence
 * is checked through `Saved` or by calling `Restart` and starting again.
 */
using Assets.Scripts.PostProcess;
using Assets.Scripts.UI;

public class ScreenTests : GameTest
{
    [Fact]
    public void ShopBarsShowLevelValueAndPriceAndABuyChangesTheCar()
    {
        Progress.Currency = 150;
        StartGame();
        Text[] mass = Find("MassBar").GetComponentsInChildren<Text>();
        // The 150 coins cover the level-1 price of 100, so the badge is expected to be visible.
        Assert.Equal(("150", "LVL 1 - 1,000", "100", true), (Get<Text>("Wallet").text, mass[0].text, mass[2].text, Find("Badge").activeSelf));

        Button buy = Find("MassBar").GetComponentsInChildren<Button>()[0];
        Assert.True(Click(buy.gameObject));
        // 150 minus the 100 price leaves 50, and the mass level rises from 1 to 2.
        Assert.Equal((50, 2), (Saved.Currency, Saved.Upgrades.MassLevel));
        Assert.Equal(("50", "LVL 2 - 1,050", "200", false), (Get<Text>("Wallet").text, mass[0].text, mass[2].text, Find("Badge").activeSelf));
        // The body mass 1.05 corresponds to the "1,050" label shown for level 2, compared to four
        // decimal places.
        Assert.Equal(1.05f, Player.instance.GetComponent<Rigidbody>().mass, 4);
        // The 50 coins left are below the new price of 200, so buying is disabled.
        Assert.False(buy.interactable);

        Run("click GarageTab");
        Assert.Equal((true, false), (Find("Garage").activeSelf, Find("Upgrades").activeSelf));
        // The selected tab turns white and the other turns gray.
        Assert.Equal((Color.gray, Color.white), (Get<Image>("UpgradesTab").color, Get<Image>("GarageTab").color));
    }

    [Theory]
    [InlineData(99, 1)]
    [InlineData(100, 2)]
    public void AnUpgradeIsBoughtOnlyWhenTheWalletCoversItsPrice(int coins, int level)
    {
        Progress.Currency = coins;
        StartGame();
        Assert.Equal(level == 2, Get<Button>("Buy").interactable);
        // `Purchase` is called directly, skipping the button, so the wallet check must happen
        // inside `Purchase` itself.
        Get<UpgradeBar>("SpeedBar").Purchase();
        // A purchase costs 100, so 100 coins become 0 at level 2, while 99 coins stay 99 at level
        // 1.
        Assert.Equal((level, coins - (level - 1) * 100), (Progress.Upgrades.SpeedLevel, Progress.Currency));
    }

    [Fact]
    public void DebugShopButtonsOnlyInDebugModeAddCoinsAndReset()
    {
        StartGame();
        // Without `Local(true)` the debug buttons are never created.
        Assert.Equal((null, null), (Find("AddCoins"), Find("Reset")));

        Restart();
        StartGame(Local(true));
        // Raising the level first gives Reset something to undo.
        Progress.Upgrades.SpeedLevel = 3;
        Run("click AddCoins");
        Assert.Equal((1000, "1,000"), (Saved.Currency, Get<Text>("Wallet").text));
        Run("click Reset");
        Assert.Equal((0, 1, "LVL 1 - 100"), (Saved.Currency, Saved.Upgrades.SpeedLevel, Find("SpeedBar").GetComponentsInChildren<Text>()[0].text));
    }

    [Fact]
    public void LobbySoundRateUsAndBreathingAreKeptAcrossStarts()
    {
        StartGame();
        // After 2.5 seconds the rate-us button is expected to be mid-pulse, not at rest scale.
        Run(2.5f);
        Transform rateUs = Find("RateUs").transform;
        Assert.NotEqual(Vector3.one, rateUs.localScale);
        Run("click Sound");
        Assert.Equal((0f, "SoundOff"), (AudioListener.volume, Get<Image>("Sound").sprite.name));
        // Console output is captured so the OpenURL log can be checked, and `finally` restores the
        // console even if the click throws.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Run("click RateUs");
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.Contains("[Application] OpenURL https://www.social.example/sample-studio-page", output.ToString());
        Run(1);
        // Once rate-us has been clicked, the pulse stops at unit scale.
        Assert.Equal(Vector3.one, rateUs.localScale);

        Restart();
        StartGame();
        Run(3);
        // After the restart, the muted sound and the stopped pulse are still in effect.
        Assert.Equal((0f, "SoundOff", Vector3.one), (AudioListener.volume, Get<Image>("Sound").sprite.name, Find("RateUs").transform.localScale));
        Run("click Sound");
        Assert.Equal((1f, "SoundOn"), (AudioListener.volume, Get<Image>("Sound").sprite.name));
    }

    [Fact]
    public void RenamingChangesTheNameTagAndKeepsTheNameForTheNextStart()
    {
        StartGame();
        Run("name Ace");
        Assert.Equal("Ace", PlayerTag.text);

        Restart();
        StartGame();
        Assert.Equal("Ace", PlayerTag.text);
    }

    [Fact]
    public void CameraTrailShadowBloomAndAppearancesFollowTheGame()
    {
        StartGame();
        Transform camera = Find("Main Camera").transform;
        // The logo starts small and grows to full size by 2.3 seconds.
        Assert.InRange(Find("Logo").transform.localScale.x, 0f, 0.3f);
        Assert.False(Get<PostProcessBloom>("Main Camera").enabled);
        Assert.Contains(Get<SpriteRenderer>("Confetti").sprite, Get<RandomSprite>("Confetti").sprites);
        Run(2.3f);
        Assert.InRange(camera.position.y, 45f, 60f);
        Assert.Equal(Vector3.one, Find("Logo").transform.localScale);
        Assert.InRange(Get<TrailRenderer>("Trail").positionCount, 0, 1);

        Run("press");
        Run(2);
        // Pressing to start moves the camera from the lobby height of 45–60 down to about 30.
        Assert.InRange(camera.position.y, 29.9f, 30.5f);
        Assert.True(Get<TrailRenderer>("Trail").positionCount > 10);
        Vector3 car = Player.instance.transform.position;
        // The shadow tracks the car's x and z at a fixed height of 0.01.
        Assert.Equal(new Vector3(car.x, 0.01f, car.z), Find("PlayerShadow").transform.position);
        Shakeable.instance.Shake(1);
        Run(0.1f);
        // The precision of 1 means the shake must move the camera away from 30 at the first
        // decimal place.
        Assert.NotEqual(30, camera.position.y, 1);
        Run(1);
        Assert.False(Shakeable.instance.shouldShake);

        // Teleporting the car 40 units clears the trail rather than drawing a long streak.
        Player.instance.transform.position = Vector3.right * 40;
        Run(0.1f);
        Assert.InRange(Get<TrailRenderer>("Trail").positionCount, 0, 1);
    }

    [Fact]
    public void ScoreTextDriftsFadesAndRemovesItself()
    {
        var score = new GameObject("Score");
        Text text = score.AddComponent<Text>();
        // `Set` takes a field name and a value, and returns the component so calls can be chained
        // before `Show`.
        score.AddComponent<InstantScoreDisplay>().Set("scoreText", score.AddComponent<TextAdapter>())
            .Set("generalMoveDirection", Vector3.up * 2).Show("+10");
        Assert.Equal("+10", text.text);
        Run(0.35f);
        // At 0.35 seconds the text is partly faded and has drifted upward.
        Assert.InRange(text.color.a, 0.1f, 0.9f);
        Assert.InRange(score.transform.position.y, 0.1f, 2.5f);
        Run(0.4f);
        // By 0.75 seconds it is fully transparent.
        Assert.Equal(0f, text.color.a);
        Assert.InRange(score.transform.position.y, 1.4f, 2.6f);
        Run(0.7f);
        // After 1.45 seconds in total the object is destroyed, and Unity's overloaded `==` reports
        // a destroyed object as null.
        Assert.True(score == null);
    }
}
