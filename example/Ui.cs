using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// What the scene files hold in common: UI objects with a RectTransform, placeholder assets, the
// managers every scene carries and its SceneLoader.
public static class Ui
{
    // A scene's canvas: `show` lists its active children as the open panels.
    public static GameObject Canvas()
    {
        return Object(null, "Canvas");
    }

    public static GameObject Object(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Panel(Transform parent, string name)
    {
        return Image(parent, name).gameObject;
    }

    public static Image Image(Transform parent, string name)
    {
        return Object(parent, name).AddComponent<Image>();
    }

    public static Text Text(Transform parent, string name, string text = "")
    {
        Text t = Object(parent, name).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Button Button(Transform parent, string name, UnityAction onClick)
    {
        Button b = Image(parent, name).gameObject.AddComponent<Button>();
        b.onClick.AddListener(onClick);
        return b;
    }

    public static Slider Slider(Transform parent, string name, UnityAction<float> onChange)
    {
        Slider s = Object(parent, name).AddComponent<Slider>();
        s.onValueChanged.AddListener(onChange);
        return s;
    }

    public static Toggle Toggle(Transform parent, string name, UnityAction<bool> onChange)
    {
        Toggle t = Object(parent, name).AddComponent<Toggle>();
        t.onValueChanged.AddListener(onChange);
        return t;
    }

    public static InputField Input(Transform parent, string name, UnityAction<string> onEndEdit)
    {
        InputField f = Image(parent, name).gameObject.AddComponent<InputField>();
        f.onEndEdit.AddListener(onEndEdit);
        return f;
    }

    public static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }

    public static Sprite[] Sprites(string name, int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
            sprites[i] = Sprite(name + i);
        return sprites;
    }

    public static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    // SaveManager and MusicManager live in every scene and keep themselves across loads; a scene's
    // copies remove themselves when the first ones are there.
    public static void Managers()
    {
        new GameObject("SaveManager").AddComponent<SaveManager>();

        GameObject go = new GameObject("MusicManager");
        MusicManager music = go.AddComponent<MusicManager>();
        music.menuSceneID = 2;
        music.fadingTime = 1f;
        music.audioClipsMenu = Clip("MenuTheme");
        music.audioClipsWorld = new AudioClip[8];
        for (int i = 0; i < 8; i++)
            music.audioClipsWorld[i] = Clip("World" + (i + 1));
        music.audioSources = new AudioSource[] { go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>() };
    }

    // The scene's SceneLoader on its own canvas: a white fade over the screen and an animated
    // loading image.
    public static SceneLoader Loader()
    {
        GameObject canvas = Object(null, "SceneLoader");
        SceneLoader loader = canvas.AddComponent<SceneLoader>();
        loader.postProcessingProfil = ScriptableObject.CreateInstance<UnityEngine.PostProcessing.PostProcessingProfile>();
        loader.fadeImage = Image(canvas.transform, "Fade");
        loader.loadingImage = Image(canvas.transform, "Loading");
        loader.loadingAnimationImages = Sprites("Loading", 8);
        return loader;
    }

    // The trophy popup and the 28 trophies' sprites. Trophies 3 to 7 close worlds 4 to 8, which these
    // three worlds never reach (maxLevel 33 to 65), and 27 needs every other one: the mobile game does
    // not offer them.
    public static void Trophies(Transform canvas)
    {
        TrophiesAchievementsManager trophies = new GameObject("TrophiesAchievementsManager").AddComponent<TrophiesAchievementsManager>();
        trophies.trophiesAchievementsUI = Panel(canvas, "TrophyPopup");
        trophies.trophiesAchievementsText = Text(trophies.trophiesAchievementsUI.transform, "TrophyPopupText");
        trophies.trophiesAchievementsImage = Image(trophies.trophiesAchievementsUI.transform, "TrophyPopupImage");
        trophies.trophiesAchievementsUI.SetActive(false);
        trophies.trophiesAchievementsSprites = Sprites("Trophy", 28);
        trophies.trophiesAchievementsAvailableMobile = new bool[28];
        for (int i = 0; i < 28; i++)
            trophies.trophiesAchievementsAvailableMobile[i] = (i < 3 || i > 7) && i != 27;
    }
}
