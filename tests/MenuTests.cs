/*
 * Exercises the Menu scene from a prepared save. Each test starts it with Game.Start(2, edit),
 * acts through named clicks, presses, swipes and typing in Game.Do, and checks panels, texts and
 * the SaveState held by SaveManager.instance. The named overloads give a save the same name and
 * eight-digit id; the second overload also runs a further edit after them. Game.Restart reloads
 * with a new edit while PlayerPrefs persists, which lets the migration and delete tests check what
 * a reload keeps. Purchases, uploads, shares and opened links are checked through the log text
 * returned by Game.Do and Game.Output.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The Menu scene, started from a prepared save and driven through its controls.
public class MenuTests
{
    /// <summary>
    /// Writes a name and an id of eight digits followed by that name, the shape the first-run test
    /// expects the game to make. With these set, the menu opens on MainPanel rather than NamePanel.
    /// </summary>
    static void named(SaveState s)
    {
        s.name = "Bob";
        s.randomId = "00000042Bob";
    }

    /// <summary>
    /// Runs named before more, so more can still change name or randomId.
    /// </summary>
    static Action<SaveState> named(Action<SaveState> more)
    {
        return s => { named(s); more(s); };
    }

    /// <summary>
    /// Reads the live in-memory state, so checks see a change as soon as the game makes it.
    /// </summary>
    static SaveState save { get { return SaveManager.instance.saveState; } }

    [Fact]
    public void FirstRunAsksForANameThenMakesTheIdAndReloads()
    {
        Game.Start(2);
        MenuManager first = MenuManager.instance;
        Assert.True(Game.Shown("NamePanel"));

        Game.Do("type NameField\nwait 1");
        Assert.Same(first, MenuManager.instance);
        // An empty name neither reloads the menu nor makes an id.
        Assert.Equal(string.Empty, save.randomId);

        Game.Do("type NameField Bob\nwait 1");
        Assert.NotSame(first, MenuManager.instance);
        // A real name reloads the menu and makes an id of eight digits followed by the name.
        Assert.Matches("^[0-9]{8}Bob$", save.randomId);
        Assert.False(Game.Shown("NamePanel"));
    }

    [Fact]
    public void AnOldSaveIsMigratedAndDeleteProgressionResetsIt()
    {
        Game.Start(2);
        // Without the "save" key, the next load reads the older separate keys.
        PlayerPrefs.DeleteKey("save");
        PlayerPrefs.SetInt("MaxLevel", 21);
        PlayerPrefs.SetInt("StarLevel2", 3);
        PlayerPrefs.SetInt("StatJump", 7);
        PlayerPrefs.SetString("name", "Old");
        PlayerPrefs.SetString("randomId", "12345678Old");
        Game.Restart(2);
        // Each old key lands in its field: MaxLevel in maxLevel, StarLevel2 in starLevel[2] and
        // StatJump in stats[2]. After the migration, unlocked is true.
        Assert.Equal(21, save.maxLevel);
        Assert.True(save.unlocked);
        Assert.Equal(3, save.starLevel[2]);
        Assert.Equal(7, save.stats[2]);
        Assert.Equal("Old", save.name);
        Assert.True(MenuManager.instance.logo.activeSelf);
        // An unlocked save shows the full logo, not the demo one.
        Assert.False(MenuManager.instance.demoLogo.activeSelf);

        Game.Do("click LevelSelectionBackButton\nclick OptionsButton\nclick DeleteProgressionButton\nwait 1");
        Game.Restart(2);
        // Deleting progression resets these fields for the next load.
        Assert.Equal(1, save.maxLevel);
        Assert.False(save.unlocked);
        Assert.Equal(0, save.starLevel[2]);
        Assert.Equal(0, save.stats[2]);
    }

    [Fact]
    public void PanelsStatisticsTrophyListStoreEverySixthLoadAndExit()
    {
        Game.Start(2, named(s => { s.stats[0] = 3725; s.stats[1] = 42; s.trophiesAchievements[1] = true; s.store = 4; }));
        Assert.True(Game.Shown("MainPanel"));
        // Each menu load adds one to store, so 4 becomes 5.
        Assert.Equal(5, save.store);

        Game.Do("click OptionsButton");
        Assert.True(Game.Shown("OptionsPanel"));
        Game.Do("click OptionsBackButton\nclick CreditsButton");
        Assert.True(Game.Shown("CreditsPanel"));
        Game.Do("click CreditsBackButton\nclick StatisticsButton");
        Assert.True(Game.Shown("StatisticsPanel"));
        Assert.False(Game.Shown("MainPanel"));
        Assert.StartsWith("Time played:\nMove:\n", Game.Text("StatsLabels"));
        // stats[0] counts seconds, so 3725 reads 1:02:05, that is 1 h 2 min 5 s. The third value,
        // 0, is stats[2], the field StatJump migrates into.
        Assert.StartsWith("1:02:05\n42\n0\n", Game.Text("StatsValues"));

        // 22 of the 28 are offered; the second (World 2) is earned, so its "not earned" mark is hidden.
        Transform list = Game.Find("TrophyList").transform;
        Assert.Equal(22, list.childCount);
        Assert.Equal("World 1", list.GetChild(0).GetComponentsInChildren<Text>()[0].text);
        // Child 1 of each entry is the not-earned mark.
        Assert.True(list.GetChild(0).GetChild(1).gameObject.activeSelf);
        Assert.Equal("World 2", list.GetChild(1).GetComponentsInChildren<Text>()[0].text);
        Assert.False(list.GetChild(1).GetChild(1).gameObject.activeSelf);

        // The sixth load (here a rename reloads the menu) shows the store panel and restarts the count.
        Game.Do("click StatisticsBackButton\nclick OptionsButton\nclick ChangeNameButton\ntype NameField Ann\nwait 1");
        Assert.True(Game.Shown("StorePanel"));
        Assert.Equal(0, save.store);
        // A rename keeps the id made on the first run.
        Assert.Equal("00000042Bob", save.randomId);

        Game.Do("click StoreBackButton");
        Assert.False(Host.quit);
        Game.Do("click ExitButton");
        // Only ExitButton sets Host.quit; leaving the store panel does not.
        Assert.True(Host.quit);
    }

    [Fact]
    public void OptionsMusicSoundControlsAndLanguage()
    {
        Game.Start(2, named(s => s.language = 0));
        Game.Do("click OptionsButton");
        Assert.NotNull(Game.Playing());
        Game.Do("click MusicToggle");
        // Turning music off stops playback and saves music as false. A volume of 0 stops it too,
        // and 0.8 restarts it and is saved.
        Assert.Null(Game.Playing());
        Assert.False(save.music);
        Game.Do("click MusicToggle");
        Assert.NotNull(Game.Playing());

        Game.Do("set MusicSlider 0");
        Assert.Null(Game.Playing());
        Game.Do("set MusicSlider 0.8");
        Assert.NotNull(Game.Playing());
        Assert.Equal(0.8f, save.musicVol);

        Game.Do("set SoundSlider 0");
        // A sound volume of 0 saves sound as off; two clicks on the toggle end with it on.
        Assert.False(save.sound);
        Game.Do("click SoundToggle\nclick SoundToggle");
        Assert.True(save.sound);

        // The two control modes are one toggle group: each click switches, a click on the one on does nothing.
        Assert.Equal(1, save.controleMode);
        Game.Do("click JoystickToggle");
        Assert.Equal(0, save.controleMode);
        Assert.False(Game.Find("ButtonsToggle").GetComponent<Toggle>().isOn);
        Game.Do("click ButtonsToggle");
        Assert.Equal(1, save.controleMode);
        Assert.False(Game.Find("JoystickToggle").GetComponent<Toggle>().isOn);
        Game.Do("click ButtonsToggle");
        Assert.Equal(1, save.controleMode);
        Assert.True(Game.Find("ButtonsToggle").GetComponent<Toggle>().isOn);
        // Joystick mode is left on so the language check below can show that the mode survives the
        // reload.
        Game.Do("click JoystickToggle");

        Assert.Equal("Play", Game.Text("PlayText"));
        Game.Do("click LanguageButton\nwait 1");
        Assert.True(Game.Shown("MainPanel"));
        Assert.Equal("Jouer", Game.Text("PlayText"));
        // The language button swaps language 0 for 1 and reloads the menu with French texts.
        Assert.Equal(1, save.language);
        Assert.Equal(0, save.controleMode);
    }

    [Fact]
    public void LevelSelectionWorldsStarsLocksAndALevelButton()
    {
        // 12 stars open world 2, the last.
        Game.Start(2, named(s => { s.maxLevel = 5; s.starLevel[1] = 4; s.starLevel[2] = 4; s.starLevel[3] = 3; s.starLevel[4] = 1; s.starLevel[5] = 2; }));
        Game.Do("click PlayButton\nwait 0.5");
        Assert.Equal("World 1", Game.Text("WorldName"));
        Color world1 = MenuScene.worldColors[0];
        // The background takes the world colour at alpha 0.6, and the level buttons take it
        // unchanged.
        Assert.Equal(new Color(world1.r, world1.g, world1.b, 0.6f), MenuManager.instance.bg.color);
        Assert.Equal(world1, Game.Find("Level1Button").GetComponent<Image>().color);
        Assert.Equal("1-3", Game.Text("Level3Text"));
        Assert.True(Game.Shown("Level1Cup"));
        Assert.True(Game.Shown("Level3Star3"));
        // Only the icon matching a level's count is shown: level 3, saved with 3, shows Star3 and
        // not Star2, and level 1, saved with 4, shows the cup.
        Assert.False(Game.Shown("Level3Star2"));
        Assert.True(Game.Shown("Level5Star2"));
        Assert.True(Game.Shown("Level4Star1"));
        Assert.False(Game.Shown("Level5Lock"));
        Assert.True(Game.Shown("Level6Lock"));
        // Levels up to maxLevel 5 are open; level 6 is locked and its button is disabled.
        Assert.False(Game.Find("Level6Button").GetComponent<Button>().interactable);
        Assert.False(Game.Shown("NextWorldText"));

        Game.Do("press Switch\nwait 0.5");
        Assert.Equal("World 2", Game.Text("WorldName"));
        Assert.Equal("2-1", Game.Text("Level1Text"));
        Assert.Equal(MenuScene.worldColors[1], Game.Find("Level1Button").GetComponent<Image>().color);
        // World 2 is the last, so the next-world button is scaled to zero.
        Assert.Equal(Vector3.zero, Game.Find("NextWorldButton").transform.localScale);
        Game.Do("swipe -100 0");
        Assert.Equal(2, MenuManager.instance.currentWorld);
        Game.Do("swipe 100 0");
        // A left swipe on the last world stays put, and a right swipe goes back. Swipes and the
        // two switch keys move one world at a time.
        Assert.Equal(1, MenuManager.instance.currentWorld);
        Game.Do("swipe -100 0\npress SwitchInverse");
        Assert.Equal("World 1", Game.Text("WorldName"));

        // Without its 12 stars the next world stays locked and its lock shows the count; once every
        // level is reached the button opens it, and on the last world the count goes with the lock.
        Game.Restart(2, named(s => s.starLevel[1] = 3));
        Game.Do("click PlayButton");
        Assert.False(Game.Find("NextWorldButton").GetComponent<Button>().interactable);
        Assert.True(Game.Shown("NextWorldLock"));
        // The count compares the stars gathered against the 12 needed, so a single level saved
        // with 3 gives 3/12.
        Assert.Equal("3/12", Game.Text("NextWorldText"));
        Game.Do("press Switch\nswipe -100 0");
        // Neither the key nor a swipe leaves world 1 while the next world is locked.
        Assert.Equal(1, MenuManager.instance.currentWorld);
        Game.Restart(2, named(s => { s.starLevel[1] = 3; s.maxLevel = 16; }));
        Game.Do("click PlayButton");
        Assert.Equal("3/12", Game.Text("NextWorldText"));
        Game.Do("press Switch");
        // With maxLevel 16, the lock on world 1 still shows 3/12, but Switch opens world 2, where
        // the count is hidden.
        Assert.False(Game.Shown("NextWorldText"));

        Game.Do("press SwitchInverse\nclick Level1Button\nwait 1");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        // Level1Button of world 1 loads the Main scene with loadedLevel set to 1.
        Assert.Equal(1, save.loadedLevel);
    }

    [Fact]
    public void SelectorMarkersMoveTheCameraAndOpenTheirLevel()
    {
        Game.Start(2, named(s => s.maxLevel = 3));
        Game.Do("click Selector3DButton");
        Assert.True(Game.Shown("LevelSelectionPanel"));
        Assert.True(Game.Shown("Level3Marker"));
        Assert.False(Game.Shown("Level4Marker"));

        Game.Do("click Level3Marker\nwait 0.3");
        // Within 0.3 s the camera reaches its marker position, and a second later level 3 loads.
        Assert.Equal(new Vector3(6, 0, -10), Camera.main.transform.position);
        Game.Do("wait 1");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.Equal(3, save.loadedLevel);
    }

    [Fact]
    public void BuyingALevelSpendsACredit()
    {
        // A level's "next level" button comes back to the menu's buy panel (fromLevel -1).
        Game.Start(2, named(s => { s.maxLevel = 3; s.fromLevel = -1; }));
        Assert.True(Game.Shown("BuyLevelPanel"));
        Assert.Equal("Credit(s) : 1", Game.Text("BuyLevelCredits"));
        Game.Do("click ConfirmBuyLevelButton");
        // One credit buys the next level: maxLevel goes from 3 to 4 and credits from 1 to 0.
        Assert.Equal(4, save.maxLevel);
        Assert.Equal(0, save.creditForBuyinglevel);
        Assert.True(Game.Shown("LevelSelectionPanel"));
        Assert.False(Game.Shown("Level4Lock"));

        // Host.Click fails on a lock beyond the next level, and on the confirm button once no
        // credits are left.
        Assert.False(Host.Click(Game.Find("Level6Lock")));
        Game.Do("click Level5Lock");
        Assert.Equal("Credit(s) : 0", Game.Text("BuyLevelCredits"));
        Assert.False(Host.Click(Game.Find("ConfirmBuyLevelButton")));
        Game.Do("click BuyCreditsButton");
        Assert.True(Game.Shown("ShopPanel"));
    }

    [Fact]
    public void ShopPurchasesAreUnpaidAndRestoreIsNotSupported()
    {
        Game.Start(2, named);
        Game.Do("click ShopButton");
        Assert.Equal("Credit(s) : 1", Game.Text("ShopCredits"));
        string log = Game.Do("click BuyCredits5Button\nclick BuyFullButton\nclick BuyFullNoAdsButton\nwait 0.02");
        // Without a paid answer, each of the three purchases logs OnPurchaseFailed and nothing is
        // granted.
        Assert.Equal(3, log.Split("OnPurchaseFailed").Length - 1);
        Assert.Equal(1, save.creditForBuyinglevel);
        Assert.False(save.unlocked);
        Assert.False(save.noAds);
        Assert.True(Game.Shown("ShopPanel"));

        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", Game.Do("click RestorePurchasesButton"));

        // A paid answer (only a test makes one) grants the credits.
        UnityEngine.Purchasing.UnityPurchasing.PayNextPurchase();
        Game.Do("click BuyCredits5Button\nwait 0.02");
        // Five credits are added to the one already held, giving 6.
        Assert.Equal(6, save.creditForBuyinglevel);
        Assert.Equal("Credit(s) : 6", Game.Text("ShopCredits"));
    }

    [Fact]
    public void PromoCodesAreRefused()
    {
        Game.Start(2, named);
        Game.Do("click ShopButton\ntype PromoCodeField FREEGAME\nwait 0.1");
        Assert.Equal("Invalid promo code", Game.Text("PromoCodeMessage"));
        Assert.False(save.unlocked);
    }

    [Fact]
    public void EachMenuStartUploadsToTheLeaderboard()
    {
        string log = Game.Output(() => { Game.Start(2, named(s => s.stats[0] = 90)); Host.Step(); });
        // The upload line carries the id and stats[0], and the success line echoes the same value.
        Assert.Contains("Leaderboard upload: 00000042Bob/90/0/1;16;0;Bob", log);
        Assert.Contains("Upload Successful:90", log);

        log = Game.Output(() => { Game.Restart(2, null, true); Host.Step(); });
        // A restart with these arguments produces an error line instead.
        Assert.Contains("Error uploading", log);
    }

    [Fact]
    public void ShareWritesAScreenshotAndSendsTheIntent()
    {
        Game.Start(2, named);
        string log = Game.Do("click ShareButton\nwait 0.02");
        Assert.Contains("Progress in", log);
        Assert.Contains("startActivity", log);
        string[] shots = Directory.GetFiles(Game.folder, "*.png");
        Assert.Single(shots);
        Assert.Equal(0x89, File.ReadAllBytes(shots[0])[0]);
        Assert.Contains("file://" + shots[0], log);

        // Sharing from the statistics panel logs its own message.
        Assert.Contains("My Stats of", Game.Do("click StatisticsButton\nclick SharePercentButton\nwait 0.02"));
    }

    [Fact]
    public void LinksOpenTheirAddress()
    {
        Game.Start(2, named(s => s.store = 5));
        // A store count of 5 makes this the sixth load, so the store panel opens.
        Assert.True(Game.Shown("StorePanel"));
        string log = Game.Do("click RateButton\nclick OtherGamesButton\nclick StoreBackButton\nclick CreditsButton\nclick SoundCreditButton");
        Assert.Contains("OpenURL: market://details?id=com.cymevo.Tetra", log);
        Assert.Contains("OpenURL: market://search?q=cymevo", log);
        Assert.Contains("OpenURL: http://www.sound-artist.example", log);
    }

    [Fact]
    public void UnlockAllLevelsReachesTheLastLevelWhoseWinGoesBackToTheMenu()
    {
        Game.Start(2, named);
        Game.Do("click CreditsButton\nclick UnlockAllLevelsButton\nwait 1");
        // Unlocking sets maxLevel to 16, which covers every level of both worlds.
        Assert.Equal(16, save.maxLevel);
        Game.Do("click PlayButton\npress Switch");
        Assert.False(Game.Shown("Level8Lock"));
        Assert.Equal(Vector3.zero, Game.Find("NextWorldButton").transform.localScale);

        Game.Do("click Level8Button\nwait 2");
        // The eighth button of world 2 opens level 16, the last. Its win offers only
        // NextMenuButton, and Submit returns to level selection.
        Assert.Equal(16, GameManager.instance.levelID);
        Game.Play("HSRJRRSL");
        Game.Do("wait 2");
        Assert.True(Game.Shown("NextMenuButton") && !Game.Shown("NextButton"));
        Game.Do("press Submit\nwait 1");
        Assert.True(Game.Shown("LevelSelectionPanel"));
    }

    [Fact]
    public void TheBannerIsRequestedUntilNoAdsIsBought()
    {
        Assert.Contains("Ad banner requested", Game.Output(() => Game.Start(2, named)));
        // Each scene's banner goes with it: the menu's into a level, the level's back to the menu.
        string log = Game.Do("click PlayButton\nclick Level1Button\nwait 2\npress Menu\nwait 2\nclick LevelSelectionBackButton");
        // Splitting on the destroy-then-request pair gives one more piece than there are matches,
        // here two matches, one per scene change.
        Assert.Equal(2, log.Split("Ad banner destroyed\nAd banner requested").Length - 1);
        UnityEngine.Purchasing.UnityPurchasing.PayNextPurchase();
        Game.Do("click ShopButton\nclick BuyFullNoAdsButton\nwait 0.02");
        Assert.True(save.noAds);
        // With noAds saved, no banner is requested in either scene.
        Assert.DoesNotContain("Ad banner requested", Game.Do("click ShopBackButton\nclick PlayButton\nclick Level1Button\nwait 2\npress Menu\nwait 2"));
        Assert.True(Game.Shown("LevelSelectionPanel"));
    }

    [Fact]
    public void SmallScriptsOfTheMenu()
    {
        Game.Start(2, named);
        Assert.False(Game.Shown("ExitKeyText"));
        Game.Do("click OptionsButton");
        Assert.False(Game.Find("KeyboardHelp").activeSelf);
        Game.Do("click OptionsBackButton\nclick PlayButton");
        Assert.False(Game.Find("SwitchKeyIcon").GetComponent<Image>().enabled);
        Assert.False(Game.Find("SwitchKeyText").activeSelf);

        GameObject deco = Game.Find("Deco");
        Game.Do("tap Deco\nwait 0.5");
        // Tapping Deco swaps its sprite for one from decoSprites.
        Assert.Contains(deco.GetComponent<SpriteRenderer>().sprite, deco.GetComponent<DecoBlinking>().decoSprites);

        Transform star = Game.Find("Star").transform;
        Game.Do("tap Star\nwait 0.5");
        Assert.False(star.localRotation == Quaternion.identity);
        Game.Do("wait 1");
        // A tap rotates the star, and it returns to identity within 1.5 s.
        Assert.True(star.localRotation == Quaternion.identity);
    }
}
