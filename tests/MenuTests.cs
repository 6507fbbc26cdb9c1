using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The Menu scene (jobs 2-14, the menu side of 27-29, and its small scripts of 30), started from a
// prepared save and driven through its controls.
public class MenuTests
{
    static void named(SaveState s)
    {
        s.name = "Bob";
        s.randomId = "00000042Bob";
    }

    static Action<SaveState> named(Action<SaveState> more)
    {
        return s => { named(s); more(s); };
    }

    static bool shown(string name)
    {
        return Game.Find(name).activeInHierarchy;
    }

    static string text(string name)
    {
        return Game.Find(name).GetComponent<Text>().text;
    }

    static void type(string field, string text)
    {
        InputField f = Game.Find(field).GetComponent<InputField>();
        f.text = text;
        f.onEndEdit.Invoke(text);
        Host.Step();
    }

    static string output(Action run)
    {
        StringWriter w = new StringWriter();
        TextWriter before = Console.Out;
        Console.SetOut(w);
        try { run(); }
        finally { Console.SetOut(before); }
        return w.ToString();
    }

    static SaveState save { get { return SaveManager.instance.saveState; } }

    [Fact]
    public void FirstRunAsksForANameThenMakesTheIdAndReloads()
    {
        Game.Start(2);
        MenuManager first = MenuManager.instance;
        Assert.True(shown("NamePanel"));

        type("NameField", "");
        Host.Wait(1);
        Assert.Same(first, MenuManager.instance);
        Assert.Equal(string.Empty, save.randomId);

        type("NameField", "Bob");
        Host.Wait(1);
        Assert.NotSame(first, MenuManager.instance);
        Assert.Matches("^[0-9]{8}Bob$", save.randomId);
        Assert.False(shown("NamePanel"));
    }

    [Fact]
    public void AnOldSaveIsMigratedAndDeleteProgressionResetsIt()
    {
        Game.Start(2);
        PlayerPrefs.DeleteKey("save");
        PlayerPrefs.SetInt("MaxLevel", 21);
        PlayerPrefs.SetInt("StarLevel2", 3);
        PlayerPrefs.SetInt("StatJump", 7);
        PlayerPrefs.SetString("name", "Old");
        PlayerPrefs.SetString("randomId", "12345678Old");
        Game.Restart(2);
        Assert.Equal(21, save.maxLevel);
        Assert.True(save.unlocked);
        Assert.Equal(3, save.starLevel[2]);
        Assert.Equal(7, save.stats[2]);
        Assert.Equal("Old", save.name);
        Assert.True(MenuManager.instance.logo.activeSelf);
        Assert.False(MenuManager.instance.demoLogo.activeSelf);

        Game.Click("LevelSelectionBackButton");
        Game.Click("OptionsButton");
        Game.Click("DeleteProgressionButton");
        Host.Wait(1);
        Game.Restart(2);
        Assert.Equal(1, save.maxLevel);
        Assert.False(save.unlocked);
        Assert.Equal(0, save.starLevel[2]);
        Assert.Equal(0, save.stats[2]);
    }

    [Fact]
    public void PanelsStatisticsTrophyListStoreEverySixthLoadAndExit()
    {
        Game.Start(2, named(s => { s.stats[0] = 3725; s.stats[1] = 42; s.trophiesAchievements[1] = true; s.store = 4; }));
        Assert.True(shown("MainPanel"));
        Assert.Equal(5, save.store);

        Game.Click("OptionsButton");
        Assert.True(shown("OptionsPanel"));
        Game.Click("OptionsBackButton");
        Game.Click("CreditsButton");
        Assert.True(shown("CreditsPanel"));
        Game.Click("CreditsBackButton");
        Game.Click("StatisticsButton");
        Assert.True(shown("StatisticsPanel"));
        Assert.False(shown("MainPanel"));
        Assert.StartsWith("Time played:\nMove:\n", text("StatsLabels"));
        Assert.StartsWith("1:02:05\n42\n0\n", text("StatsValues"));

        // 22 of the 28 are offered; the second (World 2) is earned, so its "not earned" mark is hidden.
        Transform list = Game.Find("TrophyList").transform;
        Assert.Equal(22, list.childCount);
        Assert.Equal("World 1", list.GetChild(0).GetComponentsInChildren<Text>()[0].text);
        Assert.True(list.GetChild(0).GetChild(1).gameObject.activeSelf);
        Assert.Equal("World 2", list.GetChild(1).GetComponentsInChildren<Text>()[0].text);
        Assert.False(list.GetChild(1).GetChild(1).gameObject.activeSelf);

        // The sixth load (here a rename reloads the menu) shows the store panel and restarts the count.
        Game.Click("StatisticsBackButton");
        Game.Click("OptionsButton");
        Game.Click("ChangeNameButton");
        type("NameField", "Ann");
        Host.Wait(1);
        Assert.True(shown("StorePanel"));
        Assert.Equal(0, save.store);
        Assert.Equal("00000042Bob", save.randomId);

        Game.Click("StoreBackButton");
        Assert.False(Host.quit);
        Game.Click("ExitButton");
        Assert.True(Host.quit);
    }

    static bool musicPlaying()
    {
        return Array.Exists(MusicManager.instance.audioSources, a => a.isPlaying);
    }

    [Fact]
    public void OptionsMusicSoundControlsAndLanguage()
    {
        Game.Start(2, named(s => s.language = 0));
        Game.Click("OptionsButton");
        Assert.True(musicPlaying());
        Game.Click("MusicToggle");
        Assert.False(musicPlaying());
        Assert.False(save.music);
        Game.Click("MusicToggle");
        Assert.True(musicPlaying());

        Slider music = Game.Find("MusicSlider").GetComponent<Slider>();
        music.value = 0;
        Assert.False(musicPlaying());
        music.value = 0.8f;
        Assert.True(musicPlaying());
        Assert.Equal(0.8f, save.musicVol);

        Game.Find("SoundSlider").GetComponent<Slider>().value = 0;
        Assert.False(save.sound);
        Game.Click("SoundToggle");
        Game.Click("SoundToggle");
        Assert.True(save.sound);

        Assert.Equal(1, save.controleMode);
        Game.Click("JoystickToggle");
        Assert.Equal(0, save.controleMode);

        Assert.Equal("Play", text("PlayText"));
        Game.Click("LanguageButton");
        Host.Wait(1);
        Assert.True(shown("MainPanel"));
        Assert.Equal("Jouer", text("PlayText"));
        Assert.Equal(1, save.language);
        Assert.Equal(0, save.controleMode);
    }

    static void swipe(float dx)
    {
        Vector2 start = new Vector2(400, 300);
        Host.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = start });
        Host.Step();
        Host.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Moved, position = start + new Vector2(dx, 0) });
        Host.Step();
        Host.SetTouches();
        Host.Step();
    }

    [Fact]
    public void LevelSelectionWorldsStarsLocksAndALevelButton()
    {
        // 12 stars open world 2; two cups (starLevel 4) open world 3.
        Game.Start(2, named(s => { s.maxLevel = 5; s.starLevel[1] = 4; s.starLevel[2] = 4; s.starLevel[3] = 3; s.starLevel[4] = 1; s.starLevel[5] = 2; }));
        Game.Click("PlayButton");
        Host.Wait(0.5f);
        Assert.Equal("World 1", text("WorldName"));
        Color world1 = MenuScene.worldColors[0];
        Assert.Equal(new Color(world1.r, world1.g, world1.b, 0.6f), MenuManager.instance.bg.color);
        Assert.Equal(world1, Game.Find("Level1Button").GetComponent<Image>().color);
        Assert.Equal("1-3", text("Level3Text"));
        Assert.True(shown("Level1Cup"));
        Assert.True(shown("Level3Star3"));
        Assert.False(shown("Level3Star2"));
        Assert.True(shown("Level5Star2"));
        Assert.True(shown("Level4Star1"));
        Assert.False(shown("Level5Lock"));
        Assert.True(shown("Level6Lock"));
        Assert.False(Game.Find("Level6Button").GetComponent<Button>().interactable);

        Host.PressButton("Switch");
        Host.Wait(0.5f);
        Assert.Equal("World 2", text("WorldName"));
        Assert.Equal("2-1", text("Level1Text"));
        Assert.Equal(MenuScene.worldColors[1], Game.Find("Level1Button").GetComponent<Image>().color);
        Assert.True(shown("NextWorldCup"));
        Assert.True(Game.Find("NextWorldButton").GetComponent<Button>().interactable);

        // World 3 would hold levels 17-24, past the 16 there are: no buttons.
        swipe(-100);
        Assert.Equal(3, MenuManager.instance.currentWorld);
        Assert.False(shown("Level1Button"));
        Assert.Equal(Vector3.zero, Game.Find("NextWorldButton").transform.localScale);
        swipe(100);
        Assert.Equal(2, MenuManager.instance.currentWorld);
        Assert.True(shown("Level1Button"));
        Host.PressButton("SwitchInverse");
        Host.Step();
        Assert.Equal("World 1", text("WorldName"));

        // Without its 12 stars the next world stays locked.
        Game.Restart(2, named(s => s.starLevel[1] = 3));
        Game.Click("PlayButton");
        Assert.False(Game.Find("NextWorldButton").GetComponent<Button>().interactable);
        Assert.True(shown("NextWorldLock"));
        Assert.Equal("3/12", text("NextWorldText"));
        Host.PressButton("Switch");
        Host.Step();
        swipe(-100);
        Assert.Equal(1, MenuManager.instance.currentWorld);

        Game.Click("Level1Button");
        Host.Wait(1);
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.Equal(1, save.loadedLevel);
    }

    [Fact]
    public void SelectorMarkersMoveTheCameraAndOpenTheirLevel()
    {
        Game.Start(2, named(s => s.maxLevel = 3));
        Game.Click("Selector3DButton");
        Assert.True(shown("LevelSelectionPanel"));
        Assert.True(shown("Level3Marker"));
        Assert.False(shown("Level4Marker"));

        Game.Click("Level3Marker");
        Host.Wait(0.3f);
        Assert.Equal(new Vector3(6, 0, -10), Camera.main.transform.position);
        Host.Wait(1);
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.Equal(3, save.loadedLevel);
    }

    [Fact]
    public void BuyingALevelSpendsACredit()
    {
        // A level's "next level" button comes back to the menu's buy panel (fromLevel -1).
        Game.Start(2, named(s => { s.maxLevel = 3; s.fromLevel = -1; }));
        Assert.True(shown("BuyLevelPanel"));
        Assert.Equal("Credit(s) : 1", text("BuyLevelCredits"));
        Game.Click("ConfirmBuyLevelButton");
        Assert.Equal(4, save.maxLevel);
        Assert.Equal(0, save.creditForBuyinglevel);
        Assert.True(shown("LevelSelectionPanel"));
        Assert.False(shown("Level4Lock"));

        Assert.False(Host.Click(Game.Find("Level6Lock")));
        Game.Click("Level5Lock");
        Assert.Equal("Credit(s) : 0", text("BuyLevelCredits"));
        Assert.False(Host.Click(Game.Find("ConfirmBuyLevelButton")));
        Game.Click("BuyCreditsButton");
        Assert.True(shown("ShopPanel"));
    }

    [Fact]
    public void ShopPurchasesAreUnpaidAndRestoreIsNotSupported()
    {
        Game.Start(2, named);
        Game.Click("ShopButton");
        Assert.Equal("Credit(s) : 1", text("ShopCredits"));
        string log = output(() =>
        {
            Game.Click("BuyCredits5Button");
            Game.Click("BuyFullButton");
            Game.Click("BuyFullNoAdsButton");
            Host.Step();
        });
        Assert.Equal(3, log.Split("OnPurchaseFailed").Length - 1);
        Assert.Equal(1, save.creditForBuyinglevel);
        Assert.False(save.unlocked);
        Assert.False(save.noAds);
        Assert.True(shown("ShopPanel"));

        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", output(() => Game.Click("RestorePurchasesButton")));

        // A paid answer (only a test makes one) grants the credits.
        UnityEngine.Purchasing.UnityPurchasing.PayNextPurchase();
        Game.Click("BuyCredits5Button");
        Host.Step();
        Assert.Equal(6, save.creditForBuyinglevel);
        Assert.Equal("Credit(s) : 6", text("ShopCredits"));
    }

    [Fact]
    public void PromoCodesAreRefused()
    {
        Game.Start(2, named);
        Game.Click("ShopButton");
        type("PromoCodeField", "FREEGAME");
        Host.Wait(0.1f);
        Assert.Equal("Invalid promo code", text("PromoCodeMessage"));

        Game.Find("PromoCodeMessage").GetComponent<Text>().text = "";
        type("PromoCodeField", "");
        Game.Click("PromoCodeButton");
        Host.Wait(0.1f);
        Assert.Equal("Invalid promo code", text("PromoCodeMessage"));
        Assert.False(save.unlocked);
    }

    [Fact]
    public void EachMenuStartUploadsToTheLeaderboard()
    {
        string log = output(() => { Game.Start(2, named(s => s.stats[0] = 90)); Host.Step(); });
        Assert.Contains("Leaderboard upload: 00000042Bob/90/0/1;16;0;Bob", log);
        Assert.Contains("Upload Successful:90", log);

        log = output(() => { Game.Restart(2, null, "127.0.0.1:1"); Host.Step(); });
        Assert.Contains("Error uploading", log);
    }

    [Fact]
    public void ShareWritesAScreenshotAndSendsTheIntent()
    {
        Game.Start(2, named);
        string log = output(() => { Game.Click("ShareButton"); Host.Step(); });
        Assert.Contains("Progress in", log);
        Assert.Contains("startActivity", log);
        string[] shots = Directory.GetFiles(Game.folder, "*.png");
        Assert.Single(shots);
        Assert.Equal(0x89, File.ReadAllBytes(shots[0])[0]);
        Assert.Contains("file://" + shots[0], log);

        Game.Click("StatisticsButton");
        Assert.Contains("My Stats of", output(() => { Game.Click("SharePercentButton"); Host.Step(); }));
    }

    [Fact]
    public void LinksOpenTheirAddress()
    {
        Game.Start(2, named(s => s.store = 5));
        Assert.True(shown("StorePanel"));
        string log = output(() =>
        {
            Game.Click("RateButton");
            Game.Click("OtherGamesButton");
            Game.Click("StoreBackButton");
            Game.Click("CreditsButton");
            Game.Click("SoundCreditButton");
        });
        Assert.Contains("OpenURL: market://details?id=com.cymevo.Tetra", log);
        Assert.Contains("OpenURL: market://search?q=cymevo", log);
        Assert.Contains("OpenURL: http://www.sound-artist.example", log);
    }

    [Fact]
    public void UnlockAllLevelsReachesTheLastLevel()
    {
        Game.Start(2, named);
        Game.Click("CreditsButton");
        Game.Click("UnlockAllLevelsButton");
        Host.Wait(1);
        Assert.Equal(24, save.maxLevel);
        Game.Click("PlayButton");
        Assert.False(shown("Level8Lock"));
        Assert.True(Game.Find("NextWorldButton").GetComponent<Button>().interactable);
    }

    [Fact]
    public void TrophyPopupsShowOnceInTurnAndAreSaved()
    {
        Game.Start(2, named);
        TrophiesAchievementsManager trophies = TrophiesAchievementsManager.instance;
        trophies.unlockTrophiesAchievements(0);
        trophies.unlockTrophiesAchievements(8);
        trophies.unlockTrophiesAchievements(0);
        trophies.unlockTrophiesAchievements(3);
        Host.Step();
        Assert.True(shown("TrophyPopup"));
        Assert.Equal("World 1", text("TrophyPopupText"));
        Host.Wait(3.2f);
        Assert.True(shown("TrophyPopup"));
        Assert.Equal("Stars - 25%", text("TrophyPopupText"));
        Host.Wait(3);
        Assert.False(shown("TrophyPopup"));
        Assert.True(save.trophiesAchievements[0] && save.trophiesAchievements[8]);
        Assert.False(save.trophiesAchievements[3]);
    }

    [Fact]
    public void MenuMusicPlaysTheMenuTrack()
    {
        Game.Start(2, named);
        AudioSource playing = Array.Find(MusicManager.instance.audioSources, a => a.isPlaying);
        Assert.Equal("MenuTheme", playing.clip.name);
        Assert.Equal(0.5f, playing.volume);

        Game.Restart(2, named(s => s.music = false));
        Assert.False(musicPlaying());
    }

    [Fact]
    public void TheBannerIsRequestedUnlessAdsWereRemoved()
    {
        Assert.Contains("Ad banner requested", output(() => Game.Start(2, named)));
        Assert.DoesNotContain("Ad banner requested", output(() => Game.Restart(2, named(s => s.noAds = true))));
    }

    [Fact]
    public void SmallScriptsOfTheMenu()
    {
        Game.Start(2, named);
        Assert.True(shown("ShareButton"));
        Assert.False(shown("ExitKeyText"));
        Game.Click("OptionsButton");
        Assert.False(Game.Find("KeyboardHelp").activeSelf);
        Game.Click("OptionsBackButton");
        Game.Click("PlayButton");
        Assert.False(Game.Find("SwitchKeyIcon").GetComponent<Image>().enabled);
        Assert.False(Game.Find("SwitchKeyText").activeSelf);

        GameObject deco = Game.Find("Deco");
        tap(deco);
        Host.Wait(0.5f);
        Assert.Contains(deco.GetComponent<SpriteRenderer>().sprite, deco.GetComponent<DecoBlinking>().decoSprites);

        Transform star = Game.Find("Star").transform;
        tap(star.gameObject);
        Host.Wait(0.5f);
        Assert.False(star.localRotation == Quaternion.identity);
        Host.Wait(1);
        Assert.True(star.localRotation == Quaternion.identity);
    }

    static void tap(GameObject target)
    {
        Host.SetMouse(target.transform.position, true);
        Host.Step();
        Host.SetMouse(target.transform.position, false);
        Host.Step();
    }
}
