/*
 * Drives the main menu scene. Start reads the shared SaveManager state to restore settings, stats,
 * the achievement list and the ad banner, then uses the saved fromLevel value to pick which
 * menuUIs panel to show. setUI switches panels by hiding every entry in menuUIs and activating
 * one. displayButton builds on setUI to show the world view in that world's colour and refresh the
 * level, next-world and previous-world buttons. Button and slider callbacks write straight into
 * SaveManager.instance.saveState, and several reload the Menu scene so Start rebuilds everything
 * from the changed state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;
using Random = UnityEngine.Random;

public class MenuManager : MonoBehaviour {

    /// <summary>
    /// World and level limits. In demo mode Start replaces both with the SaveManager demo limits;
    /// when the game is not unlocked it replaces only LevelNb.
    /// </summary>
    public int WorldNb = 3;
    public int LevelNb = 60;
    /// <summary>
    /// Levels per world. Multiplied by WorldNb it gives the maxLevel that counts as everything
    /// unlocked, both here and in NextWorldButtonMenuManager.
    /// </summary>
    public int levelByWorld;

    public ParticleSystem BGParticle;

    /// <summary>
    /// Panels toggled by setUI. The code fixes their roles: 1 is the world view, 5 level purchase,
    /// 6 the shop, 7 name entry, 0 the default and Cancel target, and 8 the panel shown by the
    /// store counter in Start.
    /// </summary>
    public GameObject[] menuUIs;

    public Slider musicSlider;
    public Slider soundSlider;
    public Toggle controleToggle1;
    public Toggle controleToggle2;

    public Text worldName;
    public Text playtext;
    /// <summary>
    /// Indexed by currentWorld - 1, so it needs at least WorldNb entries.
    /// </summary>
    public Color[] worldColors;
    public Image bg;
    public Image fadeImage;

    public Text statsTextLib;
    public Text statsTextVal;

    public Text creditForBuyingLevelText;
    public Button buyingLevelButton;

    public Text creditInMagasinText;
    public Button noAdsButton;

    public Text percentText;
    public Text percentEtoileText;
    public Text percentCoupeText;

    public int bonusStarCount;

    /// <summary>
    /// One-based world number, kept in step with saveState.currentWorld.
    /// </summary>
    public int currentWorld;

    public int[] newIndex;

    /// <summary>
    /// Only its length is read; it sets how many stat rows Start prints.
    /// </summary>
    public string[] StatsToDisplay;

    /// <summary>
    /// Number of languages changeLanguage cycles through.
    /// </summary>
    public int maxLanguage = 2;

    private const string AD_UNIT_ID = "ca-app-pub-0000000000000000/0000000000";
    private const string INTERSTITIAL_ID = "";
    BannerView bannerView;
    
    public Button nextWorldButton;

    public GameObject trophiesAchievementsPrefab;
    public RectTransform trophiesAchievementsContent;

    public GameObject logo;
    public GameObject demoLogo;

    /// <summary>
    /// Assigned in Awake so other managers can reach this menu; a later instance overwrites it.
    /// </summary>
    public static MenuManager instance;
    
    /// <summary>
    /// Touch point the current swipe is measured from. Update moves it forward after each world
    /// change.
    /// </summary>
    private Vector2 positionStart;
    private Vector2 positionEnd;
    
    private void Awake()
    {
        instance = this;

    }
    
    void Start ()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        BGParticle.startColor = Color.grey;

        // The banner is requested only while ads have not been removed; OnDestroy releases it.
        if (! SaveManager.instance.saveState.noAds)
        {
            bannerView = new BannerView(AD_UNIT_ID, GoogleMobileAds.Api.AdSize.SmartBanner, AdPosition.Bottom);
            AdRequest request = new AdRequest.Builder().Build();
            bannerView.LoadAd(request);
        }

        // An empty id means no name has been entered yet. Only the name panel is shown, and the
        // rest of setup waits until changeName reloads the scene.
        if (SaveManager.instance.saveState.randomId == string.Empty)
        {
            

            displayEnterNameUI();
        }
        else
        {
            currentWorld = SaveManager.instance.saveState.currentWorld;

            percentText.text = "" + SaveManager.instance.saveState.totalPercent + " %";
            percentEtoileText.text = "" + SaveManager.instance.saveState.starPercent + " %";
            percentCoupeText.text = "" + SaveManager.instance.saveState.trophiesPercent + " %";

            musicSlider.value = SaveManager.instance.saveState.musicVol;
            soundSlider.value = SaveManager.instance.saveState.soundVol;

            // The two toggles mirror each other: mode 0 turns on the first toggle, and any other
            // value turns on the second.
            if (SaveManager.instance.saveState.controleMode == 0)
            {
                controleToggle1.isOn = true;
                controleToggle2.isOn = false;
            }
            else
            {
                controleToggle1.isOn = false;
                controleToggle2.isOn = true;
            }

            statsTextLib.text = string.Empty;
            statsTextVal.text = string.Empty;

            // Labels and values are each built as one string, with ? between rows, and turned into
            // newlines after the loop. This keeps the two Text columns lined up row for row. Row i
            // takes its label from translation 40 + i and its value from stats[i].
            for (int i = 0; i < StatsToDisplay.Length; i++)
            {
                statsTextLib.text = statsTextLib.text + TranslationContent.instance.getTranslation(40 + i) + "?";

                if(i != 0) {
                    statsTextVal.text = statsTextVal.text + SaveManager.instance.saveState.stats[i] + "?";
                }
                else
                {
                    // Stat 0 is a number of seconds shown as h:mm:ss. For 3725 the code takes 1
                    // hour, leaving 125, then 2 minutes, leaving 5, and prints 1:02:05. Hours are
                    // neither padded nor capped.
                    int digit = SaveManager.instance.saveState.stats[i];

                    int hours = digit / 3600;
                    digit -= hours * 3600;
                    int minutes = digit / 60;
                    digit -= minutes * 60;
                    
                    statsTextVal.text = statsTextVal.text + hours + ":";
                    if(minutes < 10)
                        statsTextVal.text = statsTextVal.text + "0";
                    statsTextVal.text = statsTextVal.text + minutes + ":";
                    if (digit < 10)
                        statsTextVal.text = statsTextVal.text + "0";
                    statsTextVal.text = statsTextVal.text + digit + "?";
                }
            }
            statsTextLib.text = statsTextLib.text.Replace("?", "\n");
            statsTextVal.text = statsTextVal.text.Replace("?", "\n");

            UpDlScoresManager.instance.uploadHighscores();

            // store counts menu starts. At 5 it resets and panel 8 is shown instead of the normal
            // menu. That path skips the achievement list, the demo limits and the fromLevel
            // handling below.
            if(SaveManager.instance.saveState.store == 5)
            {
                SaveManager.instance.saveState.store = 0;
                setUI(menuUIs[8]);
            }
            else
            {
                SaveManager.instance.saveState.store++;

                // One prefab instance per available trophy or achievement. Its first Image gets
                // the sprite, and its first and second Text get translations i + 110 and i + 140.
                // Its second Image is hidden once saveState marks the entry as earned, so the
                // prefab needs at least two Images and two Texts in that child order.
                for (int i = 0; i < TrophiesAchievementsManager.instance.trophiesAchievementsAvailable.Length; i++)
                {
                    if (TrophiesAchievementsManager.instance.trophiesAchievementsAvailable[i])
                    {
                        GameObject go = Instantiate(trophiesAchievementsPrefab, trophiesAchievementsContent.gameObject.transform, false);

                        Image[] images = go.GetComponentsInChildren<Image>();
                        images[0].overrideSprite = TrophiesAchievementsManager.instance.trophiesAchievementsSprites[i];

                        Text[] texts = go.GetComponentsInChildren<Text>();
                        texts[0].text = TranslationContent.instance.getTranslation(i + 110);
                        texts[1].text = TranslationContent.instance.getTranslation(i + 140);

                        if (SaveManager.instance.saveState.trophiesAchievements[i])
                        {
                            images[1].gameObject.SetActive(false);
                        }
                    }
                }

                logo.SetActive(true);
                demoLogo.SetActive(false);

                // A demo build caps both levels and worlds. A full build that is not yet unlocked
                // keeps every world but caps levels. Both cases show the demo logo.
                if(SaveManager.instance.demo)
                {
                    logo.SetActive(false);
                    demoLogo.SetActive(true);

                    LevelNb = SaveManager.instance.demoLevelNb;
                    WorldNb = SaveManager.instance.demoWorldNb;
                }

                if(! SaveManager.instance.saveState.unlocked)
                {
                    logo.SetActive(false);
                    demoLogo.SetActive(true);

                    LevelNb = SaveManager.instance.demoLevelNb;
                }

                // fromLevel tells why the menu was loaded. A value of 1 or more returns to the
                // world view, -1 opens level purchase and -2 opens panel 6. Anything else,
                // including the -3 set by changeLanguage, shows the default panel. It is reset to
                // 0 so a later plain load lands on the default.
                if (SaveManager.instance.saveState.fromLevel >= 1)
                {
                    displayButton();
                }
                else if (SaveManager.instance.saveState.fromLevel == -1)
                {
                    buyNextlevel();
                }
                else if (SaveManager.instance.saveState.fromLevel == -2)
                {
                    setUI(menuUIs[6]);
                }
                else
                    setUI(menuUIs[0]);

                SaveManager.instance.saveState.fromLevel = 0;
            }
        }
    }

    // The next scene requests its own banner.
    void OnDestroy()
    {
        if (bannerView != null)
            bannerView.Destroy();
    }

    public void displayEnterNameUI()
    {
        setUI(menuUIs[7]);
    }

    void Update()
    {
        // Navigation input is read only while the world view panel is active.
        if (menuUIs[1].activeSelf)
        {
            if (Input.GetButtonDown("Cancel"))
            {
                setUI(menuUIs[0]);
            }

            if (Input.GetButtonDown("Switch"))
            {
                // Moving forward requires an interactable next-world button, so a locked world
                // cannot be reached by key or swipe. Moving back needs no check because
                // ChangeWorld stops at world 1.
                if (nextWorldButton.IsInteractable())
                    ChangeWorld(1);
            }

            if (Input.GetButtonDown("SwitchInverse"))
            {
                ChangeWorld(-1);
            }

            // Only one-finger gestures count. A drag of more than 60 pixels to the right goes to
            // the previous world, and to the left the next one. The start point then moves to the
            // current point, so a long drag steps one world per further 60 pixels.
            if (Input.touchCount == 1)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    if (Input.GetTouch(i).phase == TouchPhase.Began)
                    {
                        positionStart = Input.GetTouch(i).position;
                    }
                    else if (Input.GetTouch(i).phase == TouchPhase.Moved)
                    {
                        positionEnd = Input.GetTouch(i).position;

                        if (positionEnd.x - positionStart.x > 60)
                        {
                            ChangeWorld(-1);
                            positionStart = positionEnd;
                        }
                        else if (positionEnd.x - positionStart.x < -60)
                        {
                            if (nextWorldButton.IsInteractable())
                                ChangeWorld(1);
                            positionStart = positionEnd;
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Sets maxLevel to the full level count, or to the demo level count in demo mode, then reloads
    /// the menu so every screen reads the new value.
    /// </summary>
    public void unlockAllLevels()
    {
        if(SaveManager.instance.demo)
            SaveManager.instance.saveState.maxLevel = SaveManager.instance.demoLevelNb;
        else
            SaveManager.instance.saveState.maxLevel = levelByWorld * WorldNb;

        SceneLoader.instance.loadScene("Menu");
    }

    /// <summary>
    /// Before showing the panel, resets the background to white at 0.6 alpha and the particles to
    /// grey.
    /// </summary>
    public void setUI(GameObject UIactive)
    {
        bg.color = Color.white;
        bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, 0.6f);
        
        BGParticle.startColor = Color.grey;

        // Every panel is hidden first, so when UIactive belongs to menuUIs it is the only one left
        // active.
        for (int i = 0; i < menuUIs.Length; i++)
        {
            menuUIs[i].SetActive(false);
        }

        UIactive.SetActive(true);
    }

    /// <summary>
    /// Reads the world from saveState rather than from the field, so callers must store it there
    /// first. The level grid and both world arrows are refreshed last because
    /// NextWorldButtonMenuManager reads currentWorld from this instance.
    /// </summary>
    public void displayButton()
    {
        currentWorld = SaveManager.instance.saveState.currentWorld;

        setUI(menuUIs[1]);

        worldName.text = TranslationContent.instance.getTranslation(5) + " " + currentWorld;

        // The world colour has to come after the setUI call above, which resets the background to
        // white.
        bg.color = worldColors[currentWorld - 1];
        bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, 0.6f);

        BGParticle.startColor = worldColors[currentWorld - 1];

        LevelMenuManager.instance.updateButtons(worldColors[currentWorld - 1], currentWorld);
        NextWorldButtonMenuManager.instance.updateButton();
        PreviousWorldButtonMenuManager.instance.updateButton();
    }

    /// <summary>
    /// Steps the world by c and clamps it to 1..WorldNb; only an in-range result redraws the view.
    /// The first write lets displayButton, which reads saveState, see the new world. From world 3
    /// of 3 with c = 1 the value becomes 4, is clamped back to 3 and nothing is redrawn. The last
    /// write leaves the clamped value saved.
    /// </summary>
    public void ChangeWorld(int c)
    {
        currentWorld += c;
        SaveManager.instance.saveState.currentWorld = currentWorld;

        if (currentWorld < 1)
        {
            currentWorld = 1;
        }
        else if (currentWorld > WorldNb)
        {
            currentWorld = WorldNb;
        }
        else
            displayButton();

        SaveManager.instance.saveState.currentWorld = currentWorld;
    }
    
    public void reset()
    {
        // Reloading the menu afterwards lets Start rebuild every panel from whatever state
        // deleteSave leaves.
        SaveManager.instance.deleteSave();

        SceneLoader.instance.loadScene("Menu");
    }

    public void musicToggleChange(bool m)
    {
        SaveManager.instance.saveState.music = m;
        SaveManager.instance.save();
        
        if (m)
            MusicManager.instance.startMusic();
        else
            MusicManager.instance.stopMusic();
    }

    /// <summary>
    /// The volume is stored before startMusic is called because startMusic applies
    /// saveState.musicVol. A volume of zero turns the music flag off and stops playback; any
    /// positive value turns it on.
    /// </summary>
    public void musicSliderChange(float m)
    {
        SaveManager.instance.saveState.musicVol = m;

        if (m > 0.0f)
        {
            SaveManager.instance.saveState.music = true;
            MusicManager.instance.startMusic();
        }
        else
        {
            SaveManager.instance.saveState.music = false;
            MusicManager.instance.stopMusic();
        }
        SaveManager.instance.save();
    }

    public void soundToggleChange(bool s)
    {
        SaveManager.instance.saveState.sound = s;
        SaveManager.instance.save();
    }

    /// <summary>
    /// The sound flag follows the slider: zero means off, anything above means on.
    /// </summary>
    public void soundSliderChange(float s)
    {
        if (s > 0.0f)
        {
            SaveManager.instance.saveState.sound = true;
        }
        else
            SaveManager.instance.saveState.sound = false;

        SaveManager.instance.saveState.soundVol = s;
        SaveManager.instance.save();
    }

    /// <summary>
    /// Cycles through languages 0 to maxLanguage - 1. With 2 languages, 0 becomes 1 and 1 wraps to
    /// 0. The menu is reloaded so Start rebuilds every translated text.
    /// </summary>
    public void changeLanguage()
    {
        int currentLang = SaveManager.instance.saveState.language;
        currentLang++;

        if(currentLang >= maxLanguage)
        {
            currentLang = 0;
        }

        SaveManager.instance.saveState.language = currentLang;
        SaveManager.instance.saveState.fromLevel = -3;

        SceneLoader.instance.loadScene("Menu");
    }

    /// <summary>
    /// Each toggle maps its own state to a mode, so both report the same choice: first toggle on,
    /// or second toggle off, gives mode 0.
    /// </summary>
    public void controleToggleChange(bool c)
    {
        if(c)
            SaveManager.instance.saveState.controleMode = 0;
        else
            SaveManager.instance.saveState.controleMode = 1;

        SaveManager.instance.save();
    }

    public void controleToggleChange2(bool c)
    {
        if(c)
            SaveManager.instance.saveState.controleMode = 1;
        else
            SaveManager.instance.saveState.controleMode = 0;

        SaveManager.instance.save();
    }

    public void exitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Shows the purchase panel with the current credit count. The buy button is disabled when no
    /// credit is left, which is what keeps confirmBuyNextlevel from running at zero.
    /// </summary>
    public void buyNextlevel()
    {
        setUI(menuUIs[5]);

        creditForBuyingLevelText.text = TranslationContent.instance.getTranslation(63) + SaveManager.instance.saveState.creditForBuyinglevel;

        if (SaveManager.instance.saveState.creditForBuyinglevel <= 0)
            buyingLevelButton.interactable = false;
        else
            buyingLevelButton.interactable = true;
    }

    /// <summary>
    /// Trades one credit for one more unlocked level, saves, and returns to the world view.
    /// </summary>
    public void confirmBuyNextlevel()
    {
        SaveManager.instance.saveState.maxLevel++;
        SaveManager.instance.saveState.creditForBuyinglevel--;
        SaveManager.instance.save();

        displayButton();
    }

    /// <summary>
    /// Hands the product id to IAPManager, then redraws the shop straight away.
    /// </summary>
    public void buyFromShop(string elementToBuy)
    {
        IAPManager.instance.BuyProductID(elementToBuy);
        displayMagasin();
    }

    /// <summary>
    /// The no-ads button stays usable only until noAds is set.
    /// </summary>
    public void displayMagasin()
    {
        setUI(menuUIs[6]);

        creditInMagasinText.text = TranslationContent.instance.getTranslation(63) + SaveManager.instance.saveState.creditForBuyinglevel;

        if (! SaveManager.instance.saveState.noAds)
            noAdsButton.interactable = true;
        else
            noAdsButton.interactable = false;
    }
    
    /// <summary>
    /// Adds c credits, saves, and redraws the shop so the new count shows.
    /// </summary>
    public void addCredits(int c)
    {
        SaveManager.instance.saveState.creditForBuyinglevel += c;
        SaveManager.instance.save();

        displayMagasin();
    }

    /// <summary>
    /// Sets the flag without calling save.
    /// </summary>
    public void setFull()
    {
        SaveManager.instance.saveState.unlocked = true;
    }

    public void setNoAdd()
    {
        SaveManager.instance.saveState.noAds = true;
    }

    public void changeName(string n)
    {
        SaveManager.instance.saveState.name = n;

        name = n;

        // An empty name stops here; nothing is reloaded.
        if (name != string.Empty)
        {
            string id = SaveManager.instance.saveState.randomId;
            if(id == string.Empty)
            {
                // The first non-empty name gets an id: a random number below 10,000,000,
                // zero-padded to eight digits, with the name appended. For example, 42 becomes
                // 00000042 followed by the name. An existing id is kept, so renaming does not
                // change it, and with a non-empty id the reload takes Start's normal branch.
                int random = Random.Range(0, 10000000);
                id = random.ToString("D8");
                SaveManager.instance.saveState.randomId = id + n;
            }

            SceneLoader.instance.loadScene("Menu");
        }
    }

    public void marketLinkGame()
    {
        Application.OpenURL("market://details?id=com.cymevo.Tetra");
    }

    public void marketLinkDev()
    {
        Application.OpenURL("market://search?q=cymevo");
    }

    public void URLLink(string link)
    {
        Application.OpenURL(link);
    }

    public void reload()
    {
        SceneLoader.instance.loadScene("Menu");
    }

    public void loadLevelSelection3D()
    {
        setUI(menuUIs[1]);
        displayButton();
    }
}
