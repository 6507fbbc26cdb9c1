/*
 * Keeps the player's progress in one SaveState object that survives scene loads, stored as XML
 * text under the PlayerPrefs key "save". load starts from defaults and then reads that key; when
 * the key is absent, it migrates the older per-field PlayerPrefs keys and writes them back as XML.
 * save recomputes the star and trophy totals before serializing, so the stored percentages match
 * starLevel. checkTrophiesAchievements turns thresholds in the saved data into unlock calls on
 * TrophiesAchievementsManager.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

public class SaveManager : MonoBehaviour
{
    public bool demo;
    public int demoLevelNb = 13;
    public int demoWorldNb = 2;
    public SaveState saveState;

    public static SaveManager instance { get; set; }

    private void Awake()
    {
        // A later copy destroys only this component, not its GameObject, and returns before
        // touching instance or loading.
        if (instance != null && instance != this)
        {
            DestroyImmediate(this);
            return;
        }
        DontDestroyOnLoad(this);
        instance = this;
        // load runs in Awake, so saveState is filled before other scripts read it in their Start
        // methods.
        load();
        
        // These assignments run after load and replace the inspector defaults of 13 and 2, so the
        // demo limits are 16 and 3 at runtime.
        demoLevelNb = 16;
        demoWorldNb = 3;

    }
    

    // Use this for initialization
    void Start()
    {
    }

    public void save()
    {
        calculateCountAndpercent();
        PlayerPrefs.SetString("save", Serialize.serialize<SaveState>(saveState));
    }

    /// <summary>
    /// Unlocks depend only on current values, so each call requests every id already earned again;
    /// ids 12 and 20 to 26 are not requested here.
    /// </summary>
    public void checkTrophiesAchievements()
    {
        // maxLevel thresholds rise in steps of 8, from 9 to 65, for ids 0 to 7; for example,
        // maxLevel 30 unlocks ids 0, 1 and 2.
        if (saveState.maxLevel >= 9)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(0);
        if (saveState.maxLevel >= 17)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(1);
        if (saveState.maxLevel >= 25)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(2);
        if (saveState.maxLevel >= 33)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(3);
        if (saveState.maxLevel >= 41)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(4);
        if (saveState.maxLevel >= 49)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(5);
        if (saveState.maxLevel >= 57)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(6);
        if (saveState.maxLevel >= 65)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(7);

        // starPercent and trophiesPercent run from 0 to 100 as computed in
        // calculateCountAndpercent, so ids 11 and 16 need every counted level at its maximum.
        if (saveState.starPercent >= 25)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(8);
        if (saveState.starPercent >= 50)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(9);
        if (saveState.starPercent >= 75)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(10);
        if (saveState.starPercent >= 100)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(11);

        if (saveState.trophiesPercent >= 25)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(13);
        if (saveState.trophiesPercent >= 50)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(14);
        if (saveState.trophiesPercent >= 75)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(15);
        if (saveState.trophiesPercent >= 100)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(16);

        // stats[13] is the tetras-saved counter, per the index list on SaveState.stats.
        if (saveState.stats[13] >= 10)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(17);
        if (saveState.stats[13] >= 100)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(18);
        if (saveState.stats[13] >= 200)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(19);

        // The loop checks entries 0 to 26 and leaves out the last one, 27, so the flag unlocked
        // here is not needed to unlock itself.
        bool full = true;
        for (int i = 0; i < saveState.trophiesAchievements.Length - 1; i++)
            if (saveState.trophiesAchievements[i] == false)
                full = false;
        if (full == true)
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(27);
    }

    /// <summary>
    /// Index 0 of starLevel is skipped, so 64 levels (1 to 64) count. A level value above 3 still
    /// adds only 3 stars, and a value of exactly 4 also adds one trophy.
    /// </summary>
    private void calculateCountAndpercent()
    {
        saveState.starCount = 0;
        saveState.trophiesCount = 0;
        for (int i = 1; i < saveState.starLevel.Length; i++)
        {
            saveState.starCount += Mathf.Clamp(saveState.starLevel[i], 0, 3);
            if (saveState.starLevel[i] == 4)
                saveState.trophiesCount++;
        }

        // Stars
        saveState.starPercent = saveState.starCount * 100;
        // The maximum is 64 × 3 = 192 stars. The result keeps two decimals by truncating: 50 stars
        // gives 5000 / 192 = 26.0416, then 2604.16 is cut to 2604, which becomes 26.04.
        saveState.starPercent /= (saveState.starLevel.Length - 1) * 3;
        saveState.starPercent = (int)(saveState.starPercent * 100);
        saveState.starPercent /= 100;
        // Trophies
        saveState.trophiesPercent = saveState.trophiesCount * 100;
        // Counts one trophy per level out of 64; for example, 16 trophies give 1600 / 64 = 25.
        saveState.trophiesPercent /= (saveState.starLevel.Length-1);
        saveState.trophiesPercent = (int)(saveState.trophiesPercent * 100);
        saveState.trophiesPercent /= 100;
        // Total
        saveState.totalPercent = (saveState.starCount + saveState.trophiesCount) * 100;
        // Each level is worth 4 points (3 stars plus a trophy), for 256 in all; 192 stars and no
        // trophies give 75.
        saveState.totalPercent /= (saveState.starLevel.Length - 1) * 4;
        saveState.totalPercent = (int)(saveState.totalPercent * 100);
        saveState.totalPercent /= 100;
    }

    /// <summary>
    /// A fresh SaveState supplies the defaults. The deserialized one replaces it when the key
    /// exists; otherwise loadOldSave fills it in place. XmlSerializer builds objects through the
    /// parameterless constructor, so fields missing from stored XML keep those defaults.
    /// </summary>
    public void load()
    {
        saveState = new SaveState();
        if (PlayerPrefs.HasKey("save"))
        {
            saveState = Serialize.deserialize<SaveState>(PlayerPrefs.GetString("save"));
        }
        else
        {
            loadOldSave();
            // Writes the migrated values in the new XML format right away, so the old keys are
            // read only once.
            save();
        }

        // Turning sound or music off forces its volume to 0 on every load.
        if (saveState.sound == false) { saveState.soundVol = 0; }
        if (saveState.music == false) { saveState.musicVol = 0; }

        // A stored language of 99 is replaced by a system-based choice: 1 for French, 0 for
        // anything else.
        if(saveState.language == 99)
        {
            if (Application.systemLanguage == SystemLanguage.French)
                saveState.language = 1;
            else
                saveState.language = 0;
        }

        calculateCountAndpercent();
    }

    /// <summary>
    /// Removes the stored XML and writes a default state at once. randomId survives because the
    /// constructor reads it again from its own "randomId" key, which is not deleted.
    /// </summary>
    public void deleteSave()
    {
        PlayerPrefs.DeleteKey("save");
        saveState = new SaveState();
        save();
    }

    /// <summary>
    /// Reads the per-field PlayerPrefs keys, using first-launch defaults for any key that is
    /// missing; load calls it on a state that already holds constructor defaults.
    /// </summary>
    public void loadOldSave()
    {
        saveState.loadedLevel = PlayerPrefs.GetInt("LoadedLevel", 1);
        saveState.fromLevel = PlayerPrefs.GetInt("FromLevel", 1);
        saveState.currentWorld = PlayerPrefs.GetInt("currentWorld", 1);
        saveState.maxLevel = PlayerPrefs.GetInt("MaxLevel", 1);

        // Reads keys StarLevel0 to StarLevel64, one for each of the 65 entries.
        for (int i = 0; i < saveState.starLevel.Length; i++)
        {
            saveState.starLevel[i] = PlayerPrefs.GetInt("StarLevel" + i, 0);
        }

        saveState.language = PlayerPrefs.GetInt("language", 0);
        saveState.sound = PlayerPrefs.GetInt("Sound", 1) == 1 ? true : false;
        saveState.music = PlayerPrefs.GetInt("Music", 1) == 1 ? true : false;
        // noAds comes from the key spelled "nosds".
        saveState.noAds = PlayerPrefs.GetInt("nosds", 0) == 1 ? true : false;

        // unlocked is not read from a key; it is derived from maxLevel, so only players past level
        // 20 get it.
        if (saveState.maxLevel > 20)
        {
            saveState.unlocked = true;

        }
        else
        {
            saveState.unlocked = false;
        }
        saveState.controleMode = PlayerPrefs.GetInt("ControleMode", 1);
        saveState.store = PlayerPrefs.GetInt("Store", 0);
        saveState.creditForBuyinglevel = PlayerPrefs.GetInt("creditForBuyinglevel", 1);

        saveState.name = PlayerPrefs.GetString("name", string.Empty);
        saveState.randomId = PlayerPrefs.GetString("randomId", string.Empty);
        
        // The stats indices follow the order listed on SaveState.stats.
        saveState.stats[0] = PlayerPrefs.GetInt("StatTime", 0);
        saveState.stats[1] = PlayerPrefs.GetInt("StatMove", 0);
        saveState.stats[2] = PlayerPrefs.GetInt("StatJump", 0);
        saveState.stats[3] = PlayerPrefs.GetInt("StatSwap", 0);
        saveState.stats[4] = PlayerPrefs.GetInt("StatTransform", 0);
        saveState.stats[5] = PlayerPrefs.GetInt("StatRotation", 0);
        saveState.stats[6] = PlayerPrefs.GetInt("StatMiror", 0);
        saveState.stats[7] = PlayerPrefs.GetInt("StatDeath", 0);
        saveState.stats[8] = PlayerPrefs.GetInt("StatWakeUp", 0);
        saveState.stats[9] = PlayerPrefs.GetInt("StatLevelRestarted", 0);
        saveState.stats[10] = PlayerPrefs.GetInt("StatLevelFinished", 0);
        saveState.stats[11] = PlayerPrefs.GetInt("StatStars", 0);
        saveState.stats[12] = PlayerPrefs.GetInt("StatTrophies", 0);
        saveState.stats[13] = PlayerPrefs.GetInt("StatTetraSaved", 0);
    }

}

/// <summary>
/// Plain data written in full by XmlSerializer. The constructor's first-launch values also act as
/// fallbacks for fields absent from older XML.
/// </summary>
public class SaveState
{
    public int loadedLevel;
    public int fromLevel;
    public int currentWorld;
    public int maxLevel;
    public int language;
    public bool sound;
    public float soundVol;
    public bool music;
    public float musicVol;
    public bool noAds;
    public bool unlocked;
    public int controleMode;
    public int store;
    public int creditForBuyinglevel;
    public string name;
    public string randomId;
    /// <summary>
    /// 65 entries, of which index 0 is left out of the totals.
    /// </summary>
    public int[] starLevel = new int[65];
    public int[] stats = new int[14]; //0 Time, 1 Move, 2 jump, 3 swap, 4 transform, 5 tetramino rotation, 6 mirror, 7 death,
                    // 8 wake up, 9 level restarted, 10 level completed, 11 stars, 12 trophies, 13 tetras saved
    public int starCount;
    public int trophiesCount;
    public float starPercent;
    public float trophiesPercent;
    public float totalPercent;

    /// <summary>
    /// 28 flags; index 27 is left out of the completion check in checkTrophiesAchievements.
    /// </summary>
    public bool[] trophiesAchievements = new bool[28];

    public SaveState()
    {
        loadedLevel = 1;
        fromLevel = 0;
        currentWorld = 1;
        maxLevel = 1;

        for (int i = 0; i < starLevel.Length; i++)
        {
            starLevel[i] = 0;
        }

        if (Application.systemLanguage == SystemLanguage.French)
            language = 1;
        else
            language = 0;
        sound = true;
        soundVol = 0.3f;
        music = true;
        musicVol = 0.5f;
        noAds = false;
        unlocked = false;
        controleMode = 1;
        store = 0;
        creditForBuyinglevel = 1;

        name = string.Empty;
        // randomId is taken from PlayerPrefs even for a fresh state, so resetting the save keeps
        // the same id.
        randomId = PlayerPrefs.GetString("randomId", string.Empty);

        for (int i = 0; i < stats.Length; i++)
        {
            stats[i] = 0;
        }

        for (int i = 0; i < trophiesAchievements.Length; i++)
        {
            trophiesAchievements[i] = false;
        }
        
        starCount = 0;
        trophiesCount = 0;
        starPercent = 0;
        trophiesPercent = 0;
        totalPercent = 0;
    }
}

/// <summary>
/// Extension helpers that convert any XmlSerializer-compatible type to and from an XML string.
/// </summary>
public static class Serialize
{
    public static string serialize<T>(this T toSerialize)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
        StringWriter textWriter = new StringWriter();

        xmlSerializer.Serialize(textWriter, toSerialize);
        return textWriter.ToString();
    }

    public static T deserialize<T>(this string toDeserialize)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
        StringReader textReader = new StringReader(toDeserialize);
        XmlReaderSettings settings = new XmlReaderSettings();
        // With no XmlResolver, the reader does not fetch external resources referenced by the XML.
        settings.XmlResolver = null;
        XmlReader xmlReader = XmlReader.Create(textReader, settings);

        return (T)xmlSerializer.Deserialize(xmlReader);
    }
}
