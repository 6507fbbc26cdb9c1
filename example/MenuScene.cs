/*
 * Builds the menu scene in code: managers, camera, loader, a MenuManager holding nine panels by
 * index, each panel's buttons and labels, the 2D level slots and 3D markers, the trophies and two
 * decorations. Most buttons come from the local button helper, which adds a translated label whose
 * translation index is its int argument; label does the same for plain text. The callbacks are
 * bound to the menu, share, iap and promo instances created at the start, so these exist before
 * any panel is filled. worldColors is public so MainScene's level generator receives the same
 * array.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Scene 2 "Menu" as its scene file would hold it: MenuManager with its nine panels (0 main, 1 level
// selection with the 2D buttons and the 3D markers, 2 options, 3 credits, 4 statistics and trophy
// list, 5 buy a level, 6 shop, 7 name, 8 store), the managers the menu calls and a few decorations.
public static class MenuScene
{
    /// <summary>
    /// One colour per world; the count must agree with WorldNb below.
    /// </summary>
    public static readonly Color[] worldColors = { new Color(0.2f, 0.6f, 1f), new Color(0.3f, 0.8f, 0.3f) };

    public static void Build()
    {
        Ui.Managers();

        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);

        SceneLoader loader = Ui.Loader();
        GameObject managers = new GameObject("Managers");
        managers.AddComponent<TranslationContent>();
        managers.AddComponent<UpDlScoresManager>();
        IAPManager iap = managers.AddComponent<IAPManager>();
        PromocodesManager promo = managers.AddComponent<PromocodesManager>();
        ShareImageCanvas share = managers.AddComponent<ShareImageCanvas>();

        GameObject bgParticle = new GameObject("BGParticle");
        MenuManager menu = new GameObject("MenuManager").AddComponent<MenuManager>();
        // The world and level counts are kept consistent by hand: WorldNb 2 times levelByWorld 8
        // gives LevelNb 16.
        menu.WorldNb = 2;
        menu.levelByWorld = 8;
        menu.LevelNb = 16;
        menu.BGParticle = bgParticle.AddComponent<ParticleSystem>();
        menu.worldColors = worldColors;
        menu.bg = Ui.Image(null, "Background");
        // The menu uses the loader's own fade image, so both fade the same Image.
        menu.fadeImage = loader.fadeImage;
        menu.StatsToDisplay = new[] { "Time", "Move", "Jump", "Swap", "Transform", "Rotation", "Mirror", "Death", "WakeUp", "Restarted", "Finished", "Stars", "Trophies", "TetraSaved" };

        Transform canvas = Ui.Canvas().transform;
        Transform main = Ui.Panel(canvas, "MainPanel").transform;
        Transform select = Ui.Panel(canvas, "LevelSelectionPanel").transform;
        Transform options = Ui.Panel(canvas, "OptionsPanel").transform;
        Transform credits = Ui.Panel(canvas, "CreditsPanel").transform;
        Transform stats = Ui.Panel(canvas, "StatisticsPanel").transform;
        Transform buy = Ui.Panel(canvas, "BuyLevelPanel").transform;
        Transform shop = Ui.Panel(canvas, "ShopPanel").transform;
        Transform naming = Ui.Panel(canvas, "NamePanel").transform;
        Transform store = Ui.Panel(canvas, "StorePanel").transform;
        // The position in this array gives each panel's index: MainPanel 0 through StorePanel 8.
        menu.menuUIs = new[] { main.gameObject, select.gameObject, options.gameObject, credits.gameObject, stats.gameObject, buy.gameObject, shop.gameObject, naming.gameObject, store.gameObject };

        // 0 main
        menu.logo = Ui.Image(main, "Logo").gameObject;
        menu.demoLogo = Ui.Image(main, "DemoLogo").gameObject;
        // The label is named by replacing "Button" with "Text", giving "PlayText" with translation
        // index 2. GetComponentInChildren below picks up a Text under the button, such as that
        // label.
        Button play = button(main, "PlayButton", 2, menu.displayButton);
        menu.playtext = play.GetComponentInChildren<Text>();
        label(play.transform, "PlayKeyText", 84).gameObject.AddComponent<DeleteTextIfAndroid>();
        // Index -1 means the button gets no translated label.
        button(main, "Selector3DButton", -1, menu.loadLevelSelection3D);
        button(main, "OptionsButton", 3, () => menu.setUI(options.gameObject));
        button(main, "CreditsButton", 4, () => menu.setUI(credits.gameObject));
        button(main, "StatisticsButton", 39, () => menu.setUI(stats.gameObject));
        button(main, "ShopButton", 66, menu.displayMagasin);
        Button shareButton = button(main, "ShareButton", 82, share.Share);
        shareButton.gameObject.AddComponent<DeleteIfNotAndroid>();
        share.buttonShare = shareButton.GetComponent<Image>();
        Button exit = button(main, "ExitButton", 60, menu.exitGame);
        label(exit.transform, "ExitKeyText", 86).gameObject.AddComponent<DeleteTextIfAndroid>();

        // 1 level selection: the world's 8 buttons, the world buttons and the 3D markers
        menu.worldName = Ui.Text(select, "WorldName");
        button(select, "LevelSelectionBackButton", -1, () => menu.setUI(main.gameObject));
        LevelMenuManager levels = Ui.Object(select, "Levels").AddComponent<LevelMenuManager>();
        levels.levelButtons = new ButtonMenuManager[8];
        for (int n = 1; n <= 8; n++)
        {
            // slot is declared before the lambda so the closure can capture it, then assigned the
            // component right after. It is declared inside the loop, so each of the eight buttons
            // captures its own slot.
            ButtonMenuManager slot = null;
            Button b = Ui.Button(levels.transform, "Level" + n + "Button", () => slot.onClick());
            slot = b.gameObject.AddComponent<ButtonMenuManager>();
            slot.levelNb = n;
            slot.levelButton = b;
            slot.levelText = Ui.Text(b.transform, "Level" + n + "Text");
            slot.starsOK = new GameObject[4];
            for (int i = 0; i < 4; i++)
                slot.starsOK[i] = Ui.Image(b.transform, "Level" + n + (i < 3 ? "Star" + (i + 1) : "Cup")).gameObject;
            slot.StarButtonFX = Ui.Object(b.transform, "Level" + n + "FX");
            slot.cadenas = Ui.Button(b.transform, "Level" + n + "Lock", slot.onClickOnCadenas).gameObject;
            slot.newImage = Ui.Image(b.transform, "Level" + n + "New").gameObject;
            levels.levelButtons[n - 1] = slot;
        }
        Button next = button(select, "NextWorldButton", -1, () => menu.ChangeWorld(1));
        NextWorldButtonMenuManager nextWorld = next.gameObject.AddComponent<NextWorldButtonMenuManager>();
        // starUnlock and trophyUnlock are parallel arrays of two values each.
        nextWorld.starUnlock = new[] { 12, 24 };
        nextWorld.trophyUnlock = new[] { 0, 2 };
        nextWorld.cadenas = Ui.Image(next.transform, "NextWorldLock").gameObject;
        nextWorld.star = Ui.Image(next.transform, "NextWorldStar").gameObject;
        nextWorld.trophy = Ui.Image(next.transform, "NextWorldCup").gameObject;
        nextWorld.StarText = Ui.Text(nextWorld.cadenas.transform, "NextWorldText");
        menu.nextWorldButton = next;
        SY_UI_Multiplatform_Design_Switcher keyIcon = Ui.Image(next.transform, "SwitchKeyIcon").gameObject.AddComponent<SY_UI_Multiplatform_Design_Switcher>();
        keyIcon.keyboardText = Ui.Text(next.transform, "SwitchKeyText", "Tab").gameObject;
        button(select, "PreviousWorldButton", -1, () => menu.ChangeWorld(-1)).gameObject.AddComponent<PreviousWorldButtonMenuManager>();

        GameObject map = new GameObject("LevelMap");
        GameObject selector = Ui.Object(select, "Selector3D");
        selector.AddComponent<LevelSelector3DManager>().moveTime = 0.25f;
        // One marker per level across both worlds, 16 in all.
        for (int n = 1; n <= menu.LevelNb; n++)
        {
            ButtonSelector3DManager marker = null;
            // Uses the same capture pattern as the slots; a click calls moveCam and then
            // loadlevel, in that order.
            Button b = Ui.Button(selector.transform, "Level" + n + "Marker", () => { marker.moveCam(); marker.loadlevel(); });
            marker = b.gameObject.AddComponent<ButtonSelector3DManager>();
            marker.levelId = n;
            marker.cameraMarker = new GameObject("Level" + n + "CameraMarker").transform;
            marker.cameraMarker.SetParent(map.transform, false);
            // Integer division places levels 1 to 8 on row y 0 and levels 9 to 16 on row y 2. For
            // example, level 9 goes to (24, 2, -10).
            marker.cameraMarker.localPosition = new Vector3(3 * (n - 1), 2 * ((n - 1) / 8), -10);
        }

        // 2 options
        Button language = button(options, "LanguageButton", 1, menu.changeLanguage);
        label(language.transform, "LanguageName", 100);
        label(options, "MusicLabel", 7);
        Ui.Toggle(options, "MusicToggle", menu.musicToggleChange);
        menu.musicSlider = Ui.Slider(options, "MusicSlider", menu.musicSliderChange);
        label(options, "SoundLabel", 8);
        Ui.Toggle(options, "SoundToggle", menu.soundToggleChange);
        menu.soundSlider = Ui.Slider(options, "SoundSlider", menu.soundSliderChange);
        menu.controleToggle1 = Ui.Toggle(options, "JoystickToggle", menu.controleToggleChange);
        label(menu.controleToggle1.transform, "JoystickText", 30);
        menu.controleToggle2 = Ui.Toggle(options, "ButtonsToggle", menu.controleToggleChange2);
        label(menu.controleToggle2.transform, "ButtonsText", 31);
        // Both control toggles join one ToggleGroup, so the group keeps only one of them on at a
        // time.
        menu.controleToggle1.group = menu.controleToggle2.group = options.gameObject.AddComponent<ToggleGroup>();
        button(options, "DeleteProgressionButton", 6, menu.reset);
        button(options, "ChangeNameButton", 74, menu.displayEnterNameUI);
        Transform keys = Ui.Object(options, "KeyboardHelp").transform;
        keys.gameObject.AddComponent<DeleteIfNotStandAlone>();
        // Adds four labels, Key83 to Key86, whose translation index equals the number in their
        // name.
        for (int i = 83; i <= 86; i++)
            label(keys, "Key" + i, i);
        button(options, "OptionsBackButton", -1, () => menu.setUI(main.gameObject));

        // 3 credits; the author's line is also the hidden "unlock all levels" button
        button(credits, "UnlockAllLevelsButton", 88, menu.unlockAllLevels);
        label(credits, "ArtCredit", 89);
        button(credits, "SoundCreditButton", 90, () => menu.URLLink("http://www.sound-artist.example"));
        button(credits, "MusicCreditButton", 91, () => menu.URLLink("http://www.freesound.org"));
        button(credits, "CreditsBackButton", -1, () => menu.setUI(main.gameObject));

        // 4 statistics and trophy list
        label(stats, "StatisticsTitle", 39);
        menu.statsTextLib = Ui.Text(stats, "StatsLabels");
        menu.statsTextVal = Ui.Text(stats, "StatsValues");
        menu.percentText = Ui.Text(stats, "TotalPercent");
        menu.percentEtoileText = Ui.Text(stats, "StarPercent");
        menu.percentCoupeText = Ui.Text(stats, "CupPercent");
        label(stats, "AchievementsTitle", 87);
        // The explicit cast throws InvalidCastException if the object created by Ui.Object lacks a
        // RectTransform.
        menu.trophiesAchievementsContent = (RectTransform)Ui.Object(stats, "TrophyList").transform;
        // The trophy entry template has an icon, a not-earned overlay, a title and a description
        // as named children.
        GameObject entry = Host.Prefab("TrophyEntry");
        entry.AddComponent<RectTransform>();
        Host.Child(entry, "Icon").AddComponent<Image>();
        Host.Child(entry, "NotEarned").AddComponent<Image>();
        Host.Child(entry, "Title").AddComponent<Text>();
        Host.Child(entry, "Description").AddComponent<Text>();
        menu.trophiesAchievementsPrefab = entry;
        button(stats, "SharePercentButton", 82, share.SharePercent);
        button(stats, "StatisticsBackButton", -1, () => menu.setUI(main.gameObject));

        // 5 buy a level with a credit
        label(buy, "BuyLevelTitle", 62);
        menu.creditForBuyingLevelText = Ui.Text(buy, "BuyLevelCredits");
        menu.buyingLevelButton = button(buy, "ConfirmBuyLevelButton", 64, menu.confirmBuyNextlevel);
        button(buy, "BuyCreditsButton", 65, menu.displayMagasin);
        button(buy, "BuyLevelBackButton", -1, menu.displayButton);

        // 6 shop: the store through IAPManager, promo codes through PromocodesManager
        label(shop, "ShopTitle", 66);
        menu.creditInMagasinText = Ui.Text(shop, "ShopCredits");
        // The string passed to buyFromShop selects the product: "credits5", "full" or "fullnoads".
        button(shop, "BuyCredits5Button", 68, () => menu.buyFromShop("credits5"));
        button(shop, "BuyFullButton", 69, () => menu.buyFromShop("full"));
        menu.noAdsButton = button(shop, "BuyFullNoAdsButton", 70, () => menu.buyFromShop("fullnoads"));
        label(shop, "PricesNote", 72);
        button(shop, "RestorePurchasesButton", -1, iap.RestorePurchases);
        label(shop, "PromoCodeTitle", 67);
        // Two routes reach the promo check: the field's own callback, and the button, which reads
        // code.text at click time.
        InputField code = Ui.Input(shop, "PromoCodeField", promo.CheckPromocode);
        button(shop, "PromoCodeButton", 64, () => promo.CheckPromocode(code.text));
        promo.errorMessage = Ui.Text(shop, "PromoCodeMessage");
        button(shop, "ShopBackButton", -1, () => menu.setUI(main.gameObject));

        // 7 name, 8 store (every sixth menu load)
        label(naming, "NameTitle", 73);
        Ui.Input(naming, "NameField", menu.changeName);
        label(store, "StoreText", 59);
        button(store, "StoreBuyButton", 61, menu.displayMagasin);
        label(store, "RateText", 75);
        button(store, "RateButton", 76, menu.marketLinkGame);
        label(store, "OtherGamesText", 77);
        button(store, "OtherGamesButton", 78, menu.marketLinkDev);
        button(store, "StoreBackButton", -1, () => menu.setUI(main.gameObject));

        Ui.Trophies(canvas);

        // Decorations: a blinking sprite that changes when clicked and a star that spins when clicked
        GameObject deco = new GameObject("Deco");
        deco.transform.position = new Vector3(-4, 3, 0);
        deco.AddComponent<SpriteRenderer>();
        deco.AddComponent<BoxCollider2D>();
        // The blinking decoration gets the three "Deco" sprites. Its BoxCollider2D gives clicks
        // something to hit.
        deco.AddComponent<DecoBlinking>().decoSprites = Ui.Sprites("Deco", 3);
        GameObject star = new GameObject("Star");
        star.transform.position = new Vector3(4, 3, 0);
        star.AddComponent<BoxCollider2D>();
        star.AddComponent<StarClickSpinner>();
    }

    /// <summary>
    /// Creates a Text under the parent and attaches a TranslationScript with the given index.
    /// </summary>
    static Text label(Transform parent, string name, int index)
    {
        Text t = Ui.Text(parent, name);
        t.gameObject.AddComponent<TranslationScript>().translationIndex = index;
        return t;
    }

    // A button with its translated label (none for index -1).
    static Button button(Transform parent, string name, int index, UnityAction onClick)
    {
        Button b = Ui.Button(parent, name, onClick);
        // Replace changes every "Button" in the name. "ConfirmBuyLevelButton" becomes
        // "ConfirmBuyLevelText", and a name without "Button" would keep the button's own name for
        // its label.
        if (index >= 0)
            label(b.transform, name.Replace("Button", "Text"), index);
        return b;
    }
}
