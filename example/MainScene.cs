/*
 * Builds the main gameplay scene in code and, through Show, renders its current state as text.
 * Build creates managers, the camera, the HUD, the bottom control bar, the end menu and the hints,
 * then a GameManager whose fields point at those UI objects. It ends with a LevelGenerator that
 * receives the level file text, MenuScene's world colours, and the tile, exit, tetromino and
 * character templates made by the helper methods. The helpers share the static hints and
 * typeColors tables. Show reads LevelGenerator.instance, GameManager.instance and the active
 * scene's root objects, so it needs both instances to exist.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

// Scene 3 "Main" as its scene file would hold it: one level built by LevelGenerator from the level
// file, GameManager with its HUD and end menus, the hints, the controls of both control modes, the
// camera and the placeholder prefabs the level is made of.
public static class MainScene
{
    // Tutorial text of each level's hint (index = levelID; 0 = none); two texts share one hint.
    static readonly int[][] hints = { null, new[] { 10 }, new[] { 11 }, new[] { 12 }, new[] { 13 }, new[] { 14, 34 }, new[] { 15 }, new[] { 16 }, new[] { 20 },
        new[] { 21 }, new[] { 23 }, new[] { 24 }, new[] { 25 }, new[] { 28 }, new[] { 29 }, new[] { 36 }, new[] { 37 } };
    // Character types 1 yellow, 2 black, 3 white (can't jump); exit colours by type (0 = any).
    static readonly Color[] typeColors = { Color.white, Color.yellow, Color.black, Color.white };

    /// <summary>
    /// Some steps depend on earlier ones. The hint button is created before ExplicationsManager
    /// receives it, and game.laveMat is created before the lava tile takes it as its shared
    /// material.
    /// </summary>
    public static void Build()
    {
        Ui.Managers();
        // Unity UI buttons receive pointer input only when an EventSystem exists in the scene.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject managers = new GameObject("Managers");
        managers.AddComponent<TranslationContent>();
        managers.AddComponent<UpDlScoresManager>();
        Ui.Loader();

        Transform canvas = Ui.Canvas().transform;
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(6, -3, -12);
        camera.AddComponent<Camera>();
        camera.AddComponent<PostProcessingBehaviour>();
        CameraManager cameraManager = camera.AddComponent<CameraManager>();
        cameraManager.cameraFollowSpeed = 3;
        cameraManager.waitingTime = 1;
        cameraManager.rotationX = 10;
        cameraManager.rotationLimitZ = 10;

        // HUD: level name, menu, retry bar, hint, stars.
        GameObject gameUI = Ui.Panel(canvas, "GameUI");
        cameraManager.fpsText = Ui.Text(gameUI.transform, "FPS");
        Text levelName = Ui.Text(gameUI.transform, "LevelName");
        levelName.gameObject.AddComponent<SetColorFromLevelGenerator>().text = true;
        SetColorFromLevelGenerator background = Ui.Image(gameUI.transform, "LevelColor").gameObject.AddComponent<SetColorFromLevelGenerator>();
        background.BGColor = true;
        background.image = true;
        // Each lambda looks up GameManager.instance when it is clicked, not when it is built. That
        // is why these buttons can be wired before the GameManager is created further down.
        Ui.Button(gameUI.transform, "MenuHUD", () => GameManager.instance.levelSelection());
        Button retry = Ui.Button(gameUI.transform, "Retry", () => GameManager.instance.reload());
        Image retryImg = Ui.Image(retry.transform, "RetryFill");
        Ui.Text(retry.transform, "RetryKey", "Hold R").gameObject.AddComponent<DeleteTextIfAndroid>();
        GameObject hintButton = Ui.Button(gameUI.transform, "HintButton", () => ExplicationsManager.instance.reActivate()).gameObject;
        GameObject[] starUI = new GameObject[4];
        for (int i = 0; i < 4; i++)
            starUI[i] = Ui.Image(gameUI.transform, "StarUI" + i).gameObject;
        GameObject[] stars = new GameObject[3];
        for (int i = 0; i < 3; i++)
            stars[i] = Ui.Image(gameUI.transform, "Star" + i).gameObject;

        // Bottom bar: the character's controls, the block's controls, bomb mode, shapes and directions.
        GameObject gameUIbas = Ui.Panel(canvas, "GameUIBas");
        GameObject playerUI = Ui.Panel(gameUIbas.transform, "PlayerUI");
        GameObject jump = Ui.Button(playerUI.transform, "Jump", () => GameManager.instance.jump()).gameObject;
        GameObject transformButton = Ui.Button(playerUI.transform, "Transform", () => GameManager.instance.transformIntoTetra()).gameObject;
        // The second argument is the level that introduces the control: transform at 3, next
        // character at 2 and bomb at 12.
        NewControl(transformButton, 3);
        GameObject nextPlayer = Ui.Button(playerUI.transform, "NextPlayer", () => GameManager.instance.nextPlayer(1)).gameObject;
        NewControl(nextPlayer, 2);
        Button bomb = Ui.Button(playerUI.transform, "Bomb", () => GameManager.instance.setBombUI());
        NewControl(bomb.gameObject, 12);
        DeleteButtonManager deleteButton = bomb.gameObject.AddComponent<DeleteButtonManager>();
        deleteButton.count = Ui.Text(bomb.transform, "BombCount");
        deleteButton.messageText = Ui.Text(bomb.transform, "BombMessage").gameObject;
        Image gamepadIcon = Ui.Image(bomb.transform, "BombGamepadIcon");
        GameObject keyboardText = Ui.Text(bomb.transform, "BombKey", "B").gameObject;
        gamepadIcon.gameObject.AddComponent<SY_UI_Multiplatform_Design_Switcher>().keyboardText = keyboardText;
        gamepadIcon.gameObject.AddComponent<DeleteIfNotAndroid>();
        deleteButton.buttonsGamepad = new[] { gamepadIcon };

        GameObject tetraUI = Ui.Panel(gameUIbas.transform, "TetraUI");
        Ui.Button(tetraUI.transform, "Validate", () => GameManager.instance.validTetra());
        Ui.Button(tetraUI.transform, "Cancel", () => GameManager.instance.cancelTetra());
        // Rotating left passes +1 and rotating right passes -1. Both rotations are tied to level 8
        // and the mirror to level 9.
        LevelControl(tetraUI, "RotateLeft", () => GameManager.instance.rotate(1), 8);
        LevelControl(tetraUI, "RotateRight", () => GameManager.instance.rotate(-1), 8);
        LevelControl(tetraUI, "Mirror", () => GameManager.instance.invertTetra(), 9);

        GameObject bombUI = Ui.Panel(gameUIbas.transform, "BombUI");
        GameObject nextBlock = Ui.Button(bombUI.transform, "NextBlock", () => GameManager.instance.nextPlayerBomb(1)).gameObject;
        Ui.Button(bombUI.transform, "Delete", () => GameManager.instance.deleteTetra());
        Ui.Button(bombUI.transform, "CancelBomb", () => GameManager.instance.stopBombUI());
        Ui.Text(gameUIbas.transform, "KeyboardHelp", "Arrows move, Space jumps, T transforms").gameObject.AddComponent<DeleteIfNotStandAlone>();

        TetraDisplay tetraDisplay = Ui.Object(gameUIbas.transform, "TetraDisplay").AddComponent<TetraDisplay>();
        tetraDisplay.BGImages = new[] { Ui.Image(tetraDisplay.transform, "TetraBG").gameObject };
        tetraDisplay.noTetra = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            // "IOTLSZ"[i] appends one letter, so i = 0 gives ShapeI and i = 5 gives ShapeZ. This
            // is the same letter order used for level.tetraminos, so index i names the same shape
            // in both arrays.
            GameObject shape = Ui.Object(tetraDisplay.transform, "Shape" + "IOTLSZ"[i]);
            shape.AddComponent<Image>();
            TetraUPClickManager click = shape.AddComponent<TetraUPClickManager>();
            // The listener is bound to this shape's own TetraUPClickManager, so each of the six
            // buttons calls its own component.
            shape.AddComponent<Button>().onClick.AddListener(click.tetraUpClick);
            tetraDisplay.noTetra[i] = shape;
        }
        tetraDisplay.nextTetraButton = Ui.Button(tetraDisplay.transform, "NextShape", () => GameManager.instance.tetraChange(1)).gameObject;

        // The control modes (controleMode 0 joystick, 1 buttons): a click holds its direction one frame.
        GameObject joystick = Ui.Image(gameUIbas.transform, "Joystick").gameObject;
        // valueToCheck matches the controleMode values: 0 keeps the joystick and 1 keeps the
        // direction buttons.
        joystick.AddComponent<DeleteFromPlayerPrefs>().valueToCheck = 0;
        DirectionButtonManager stick = joystick.AddComponent<DirectionButtonManager>();
        // Through Hold, one click sets -1 or +1 and a coroutine sets 0 on the next frame.
        Ui.Button(joystick.transform, "JoystickLeft", Hold(stick.UpdateHorizontalAxes, -1));
        Ui.Button(joystick.transform, "JoystickRight", Hold(stick.UpdateHorizontalAxes, 1));
        GameObject buttons = Ui.Object(gameUIbas.transform, "DirectionButtons");
        buttons.AddComponent<DeleteFromPlayerPrefs>().valueToCheck = 1;
        // The lambda converts GameManager's method into the UnityAction<float> that Hold needs. It
        // also defers the instance lookup until the click.
        Ui.Button(buttons.transform, "Left", Hold(d => GameManager.instance.setButtonDirection(d), -1));
        Ui.Button(buttons.transform, "Right", Hold(d => GameManager.instance.setButtonDirection(d), 1));

        // End menu of a won or lost level.
        GameObject menuUI = Ui.Panel(canvas, "MenuUI");
        Text levelNameMenu = Ui.Text(menuUI.transform, "LevelNameMenu");
        GameObject menuButton = Ui.Button(menuUI.transform, "MenuButton", () => GameManager.instance.menu()).gameObject;
        GameObject nextMenuButton = Ui.Button(menuUI.transform, "NextMenuButton", () => GameManager.instance.levelSelection()).gameObject;
        GameObject nextButton = Ui.Button(menuUI.transform, "NextButton", () => GameManager.instance.nextlevel()).gameObject;
        Ui.Button(menuUI.transform, "RetryButton", () => GameManager.instance.reload());
        Ui.Button(menuUI.transform, "BuyNextLevel", () => GameManager.instance.buyNextLevel());
        Ui.Button(menuUI.transform, "RateButton", () => GameManager.instance.marketLinkGame());

        ExplicationsManager explications = Ui.Object(canvas, "Explications").AddComponent<ExplicationsManager>();
        explications.explicationDisplay = hintButton;
        // The array has hints.Length (17) slots. Slot 0 stays null, and the loop starts at 1
        // because hints[0] is null and Hint would throw when iterating it.
        explications.explications = new GameObject[hints.Length];
        for (int n = 1; n < hints.Length; n++)
            explications.explications[n] = Hint(n);

        Ui.Trophies(canvas);

        GameObject trail = Host.Prefab("PlayerTrail");
        Host.Child(trail, "Trail");

        GameManager game = new GameObject("GameManager", typeof(AudioSource)).AddComponent<GameManager>();
        // This value matches MenuScene's levelByWorld of 8.
        game.levelByWorld = 8;
        game.gameUI = gameUI;
        game.gameUIbas = gameUIbas;
        game.menuUI = menuUI;
        game.playerUI = playerUI;
        game.nextTetraButtonPlayerUI = nextPlayer;
        game.tetraUI = tetraUI;
        game.bombUI = bombUI;
        game.nextTetraButtonDeleteUI = nextBlock;
        game.joystick = joystick.GetComponent<Image>();
        game.stars = stars;
        game.starUI = starUI;
        game.starParticle = Particle("StarParticle");
        game.starParticleGrey = Particle("StarParticleGrey");
        game.levelName = levelName;
        game.levelNameMenu = levelNameMenu;
        game.jumpButton = jump;
        game.transformButton = transformButton;
        game.menuButton = menuButton;
        game.nextMenuButton = nextMenuButton;
        game.nextButton = nextButton;
        game.fondUI3D = new GameObject("FondUI3D");
        game.fondUI3DDemo = new GameObject("FondUI3DDemo");
        game.fondUI3DLose = new GameObject("FondUI3DLose");
        game.fondUI3DLoseDemo = new GameObject("FondUI3DLoseDemo");
        game.score3D = new GameObject("Score3D", typeof(Animation));
        game.score3DDemo = new GameObject("Score3DDemo", typeof(Animation));
        game.loseText3D = new[] { new GameObject("LoseText3D_en"), new GameObject("LoseText3D_fr") };
        game.loseText3DDemo = new[] { new GameObject("LoseText3DDemo_en"), new GameObject("LoseText3DDemo_fr") };
        // The 3D score and lose texts start inactive.
        foreach (GameObject shown in new[] { game.score3D, game.score3DDemo, game.loseText3D[0], game.loseText3D[1], game.loseText3DDemo[0], game.loseText3DDemo[1] })
            shown.SetActive(false);
        game.retryImg = retryImg;
        game.starClip = Ui.Clip("Star");
        game.bombClip = Ui.Clip("Bomb");
        game.winClip = Ui.Clip("Win");
        game.changePlayerClip = Ui.Clip("ChangePlayer");
        game.aspirationParticle = Particle("Aspiration");
        game.playerIndicatorParticle = trail;
        game.trailSpeed = 10;
        // This same material instance is assigned below as the lava tile's sharedMaterial, so the
        // GameManager and every lava copy refer to one material.
        game.laveMat = new Material(Shader.Find("Lava")) { name = "Lava" };
        game.portalMat = new Material(Shader.Find("Portal")) { name = "Portal" };
        game.postProcessingProfil = ScriptableObject.CreateInstance<PostProcessingProfile>();
        // Rises from 0 to 1 at time 0.5 and falls back to 0 at time 1.
        game.curveForExit = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));

        BGCubesManager cubes = new GameObject("BGCubes").AddComponent<BGCubesManager>();
        cubes.startCoordX = -4;
        cubes.endCoordX = 12;
        cubes.BGCube = Host.Prefab("BGCube");
        new GameObject("MouseManager").AddComponent<MouseManager>();

        LevelGenerator level = new GameObject("LevelGenerator").AddComponent<LevelGenerator>();
        // Reads levels.txt from the application base directory. File.ReadAllText throws if the
        // file is absent or unreadable, which stops Build after everything above has already been
        // created.
        level.levelFile = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "levels.txt")));
        level.worldColor = MenuScene.worldColors;
        // The background colours are the world colours halved. Color * float also scales alpha, so
        // (0.2, 0.6, 1, 1) becomes (0.1, 0.3, 0.5, 0.5).
        level.worldColorBG = Array.ConvertAll(MenuScene.worldColors, c => c * 0.5f);
        level.wall = Host.Prefab("Wall");
        level.ice = Tile("Ice", "Ice", true);
        // A tile's tag can differ from its name: lava is tagged "Fire" and trees are tagged
        // "Trees". Show recognises floor tiles by object name and items by tag.
        level.lava = Tile("Lava", "Fire", true);
        level.lava.AddComponent<MeshRenderer>().sharedMaterial = game.laveMat;
        level.star = Tile("Star", "Star", false, "Etoile");
        level.bonusStar = Tile("Trophy", "Trophy", false, "Bonus");
        level.bomb = Tile("Bomb", "Bomb", false);
        level.gravityInverse = Tile("GravityInverse", "GravityInverse", false);
        level.gravityInverseAll = Tile("GravityInverseAll", "GravityInverseALL", false);
        level.tree = Tile("Tree", "Trees", false, "Tree");
        level.exit = Exit();
        level.tetraminos = new GameObject[6];
        // Each row holds four (x, y) cube offsets in IOTLSZ order. For example, the T row
        // 0,0,1,0,2,0,1,1 places cubes at (0,0), (1,0), (2,0) and (1,1).
        int[][] shapes = { new[] { 0, 0, 1, 0, 2, 0, 3, 0 }, new[] { 0, 0, 1, 0, 0, 1, 1, 1 }, new[] { 0, 0, 1, 0, 2, 0, 1, 1 },
            new[] { 0, 0, 1, 0, 0, 1, 0, 2 }, new[] { 0, 0, 1, 0, 1, 1, 2, 1 }, new[] { 0, 1, 1, 1, 1, 0, 2, 0 } };
        for (int i = 0; i < 6; i++)
            level.tetraminos[i] = Tetramino("Tetra" + "IOTLSZ"[i], shapes[i]);
        GameObject solo = Host.Prefab("TetraSolo");
        Host.Child(solo, "Mesh").AddComponent<SkinnedMeshRenderer>();
        level.players = new GameObject[3];
        // Types run 1 to 3 and are stored at index type - 1, so level.players[0] is type 1.
        for (int type = 1; type <= 3; type++)
            level.players[type - 1] = Character(type, solo);
    }

    // A control that only works from the level that introduces it, highlighted there.
    static void LevelControl(GameObject panel, string name, UnityAction onClick, int level)
    {
        // Adds a label whose text is the control's own name and ties the button to its introducing
        // level in two ways: DeleteButtonByLevelID and the highlight colour.
        Button b = Ui.Button(panel.transform, name, onClick);
        DeleteButtonByLevelID byLevel = b.gameObject.AddComponent<DeleteButtonByLevelID>();
        byLevel.level = level;
        byLevel.buttonText = Ui.Text(b.transform, name + "Text", name);
        NewControl(b.gameObject, level);
    }

    static void NewControl(GameObject control, int level)
    {
        SetColorNewControl highlight = control.AddComponent<SetColorNewControl>();
        highlight.levelActive = level;
        // The highlight colour is an opaque red, RGB (255, 64, 64).
        highlight.colorWhenActivated = new Color32(255, 64, 64, 255);
    }

    // Unity's direction buttons set the direction on pointer down and clear it on pointer up: a
    // click keeps it for one frame.
    static UnityAction Hold(UnityAction<float> set, float direction)
    {
        // The returned action captures both set and direction. Each click calls set(direction) at
        // once and schedules the reset.
        return () =>
        {
            set(direction);
            // The coroutine runs on GameManager.instance, so a GameManager must exist when the
            // button is clicked, not when Build runs.
            GameManager.instance.StartCoroutine(Release(set));
        };
    }

    static IEnumerator Release(UnityAction<float> set)
    {
        // Yielding null resumes on the next frame, which then clears the direction with set(0).
        yield return null;
        set(0);
    }

    // A hint prefab: its text(s), then an image ExplicationsScript blinks.
    static GameObject Hint(int level)
    {
        // Adds one translated text child per entry of hints[level]. Level 5 gets both HintText14
        // and HintText34, and every other level gets one text.
        GameObject hint = Host.Prefab("Hint" + level);
        hint.AddComponent<RectTransform>();
        hint.AddComponent<ExplicationsScript>();
        foreach (int text in hints[level])
        {
            GameObject t = Host.Child(hint, "HintText" + text);
            t.AddComponent<Text>();
            t.AddComponent<TranslationScript>().translationIndex = text;
        }
        Host.Child(hint, "HintImage").AddComponent<Image>();
        return hint;
    }

    static GameObject Particle(string name)
    {
        GameObject p = Host.Prefab(name);
        p.AddComponent<ParticleSystem>();
        return p;
    }

    // A level tile with its tag and trigger: a floor tile's trigger reaches into the cell above,
    // an item's sits at its centre, narrow enough that a character touches it only inside that cell.
    static GameObject Tile(string name, string tag, bool floor, string clip = null)
    {
        GameObject tile = Host.Prefab(name);
        tile.tag = tag;
        BoxCollider2D box = tile.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        // A floor box is 0.1 wide and 0.6 tall and is lifted 0.6, so it spans from 0.3 to 0.9
        // above the tile centre. An item box is 0.1 square and centred on the tile.
        box.size = floor ? new Vector2(0.1f, 0.6f) : new Vector2(0.1f, 0.1f);
        box.offset = floor ? new Vector2(0, 0.6f) : Vector2.zero;
        if (clip != null)
            Host.Child(tile, "Model").AddComponent<Animation>().clip = new AnimationClip { name = clip };
        return tile;
    }

    static GameObject Exit()
    {
        GameObject exit = Host.Prefab("Exit");
        exit.tag = "Exit";
        exitManager portal = exit.AddComponent<exitManager>();
        portal.goal = Host.Child(exit, "Goal");
        portal.cube = Host.Child(exit, "Cube");
        portal.cube.AddComponent<SpriteRenderer>();
        // Arrays are reference types, so every exit shares the typeColors array itself rather than
        // a copy.
        portal.col = typeColors;
        GameObject model = Host.Child(exit, "Portal");
        model.AddComponent<Animation>().clip = new AnimationClip { name = "Portal" };
        model.AddComponent<ParticleSystem>();
        model.AddComponent<SkinnedMeshRenderer>();
        exit.AddComponent<BoxCollider2D>().isTrigger = true;
        // GetComponent returns the collider added on the line above, so this resizes the exit's
        // trigger to 0.1 square.
        exit.GetComponent<BoxCollider2D>().size = new Vector2(0.1f, 0.1f);
        exit.AddComponent<ExitClickmanager>().EM = portal;
        return exit;
    }

    // A shape of 4 cubes at whole-cell offsets (x right, y up) from its pivot, the cube the
    // character stands in: rotated and mirrored about it they stay on grid cells.
    static GameObject Tetramino(string name, int[] cells)
    {
        GameObject shape = Host.Prefab(name);
        Host.Child(shape, "Mesh").AddComponent<SkinnedMeshRenderer>();
        TetranimoManager manager = Host.Child(shape, "Manager").AddComponent<TetranimoManager>();
        manager.parent = shape.transform;
        manager.OKcolor = Color.green;
        manager.colorKO = Color.red;
        manager.explosionParticle = Particle("CubeParticle");
        manager.pivot = Host.Child(shape, "Pivot");
        manager.cubes = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject cube = Host.Child(shape, "Cube" + i);
            // Cube i reads its offset from cells[2i] and cells[2i + 1], so each row of the shapes
            // table must hold exactly 8 numbers.
            cube.transform.localPosition = new Vector3(cells[2 * i], cells[2 * i + 1], 0);
            cube.AddComponent<SpriteRenderer>();
            manager.cubes[i] = cube.transform;
        }
        return shape;
    }

    static GameObject Character(int type, GameObject solo)
    {
        // "YKW"[type - 1] maps type 1 to TetraY, 2 to TetraK and 3 to TetraW, the same letters
        // Show prints.
        GameObject character = Host.Prefab("Tetra" + "YKW"[type - 1]);
        character.tag = "Player";
        character.AddComponent<Animator>();
        character.AddComponent<AudioSource>();
        BoxCollider2D box = character.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(0.8f, 0.8f);
        Host.Child(character, "Body").AddComponent<Animation>();
        GameObject zzz = Host.Child(character, "ZZZ");
        zzz.AddComponent<ParticleSystem>();
        GameObject frontUp = Host.Child(character, "FrontUp");
        // The FrontUp probe sits half a cell right and half a cell up from the character's centre,
        // with a 0.2 square trigger.
        frontUp.transform.localPosition = new Vector3(0.5f, 0.5f, 0);
        BoxCollider2D frontUpBox = frontUp.AddComponent<BoxCollider2D>();
        frontUpBox.isTrigger = true;
        frontUpBox.size = new Vector2(0.2f, 0.2f);
        PlayerManager player = character.AddComponent<PlayerManager>();
        Player_Front_Up_Collision front = frontUp.AddComponent<Player_Front_Up_Collision>();
        front.isFront = true;
        front.isUp = true;
        front.player = player;
        player.uniqueTypeID = type;
        // Only type 3 (white) is built without the ability to jump.
        player.isAllowTojump = type != 3;
        // typeColors is indexed by type directly, since its entry 0 is the any-type exit colour.
        // For example, type 2 gets Color.black.
        player.playerColor = typeColors[type];
        player.tetraminoSolo = solo;
        player.explosionParticle = Particle("Explosion");
        player.walkParticle = Particle("Walk");
        player.jumpParticle = Particle("Jump");
        player.gravityParticle = Particle("Gravity");
        player.smallStarsParticle = Particle("SmallStars");
        player.smallTrophyParticle = Particle("SmallTrophy");
        player.playerZZZParticle = zzz;
        GameObject indicator = Host.Prefab("PlayerIndicator");
        indicator.tag = "PlayerIndicator";
        Host.Child(indicator, "Arrow").AddComponent<Animation>();
        player.playerIndicator = indicator;
        // The chained assignment gives all four sound slots the same "Tetra" clip.
        player.jumpClip = player.walkClip = player.fallClip = player.wakeUpClip = Ui.Clip("Tetra");
        return character;
    }

    // The level as one character a cell, then a line per character: walls, ice and lava, placed
    // blocks and fallen characters over them, then the items, then the characters.
    public static string Show()
    {
        LevelGenerator level = LevelGenerator.instance;
        GameObject[] roots = SceneManager.GetActiveScene().GetRootGameObjects();
        // cells is indexed [column, row], and rows count downward because a level cell's row is
        // the negative of its world y.
        char[,] cells = new char[level.length, level.height];
        for (int y = 0; y < level.height; y++)
            for (int x = 0; x < level.length; x++)
                cells[x, y] = '.';
        foreach (GameObject go in roots)
        {
            // Only root objects are scanned. Floor tiles are matched by the "(Clone)" suffix Unity
            // adds to instantiated copies, so a renamed or parented tile is not drawn.
            char tile = go.name switch { "Wall(Clone)" => '#', "Ice(Clone)" => '=', "Lava(Clone)" => '^', _ => ' ' };
            if (tile != ' ')
                cells[(int)go.transform.position.x, (int)-go.transform.position.y] = tile;
        }
        foreach (GameObject go in GameManager.instance.players)
        {
            // Slots with a null or destroyed object, or without a PlayerManager, are skipped.
            PlayerManager p = go == null ? null : go.GetComponent<PlayerManager>();
            if (p == null)
                continue;
            TetranimoManager block = p.tetramino == null ? null : p.tetramino.GetComponentInChildren<TetranimoManager>(true);
            // A fallen or burned character is a block 'x' in its cell.
            if (p.isDead)
                cells[p.x, p.y] = 'x';
            // A placed block: its cubes' cells in the level, found as TetranimoManager.setInLevel finds them.
            else if (block != null && block.isPlaced)
                foreach (Transform cube in block.cubes)
                {
                    // Uses the same 0.45 offset and truncation as placing a block. A cube at world
                    // (2.5, -1.5) gives x = (int)2.05 = 2 and y = (int)1.05 = 1. Cubes outside the
                    // grid are dropped by the bounds check below.
                    int x = (int)(cube.position.x - 0.45f), y = (int)-(cube.position.y + 0.45f);
                    if (x >= 0 && y >= 0 && x < level.length && y < level.height)
                        cells[x, y] = '@';
                }
        }
        // Items are drawn after blocks and dead characters, so an item in the same cell replaces
        // their mark. Only items whose object is active and whose collider is enabled are drawn.
        foreach (GameObject go in roots)
        {
            char tile = go.tag switch { "Star" => '*', "Trophy" => '$', "Bomb" => 'o', "GravityInverse" => 'g', "GravityInverseALL" => 'G', "Trees" => 't', "Exit" => 'E', _ => ' ' };
            if (tile != ' ' && go.activeInHierarchy && go.GetComponent<Collider2D>().enabled)
                cells[(int)go.transform.position.x, (int)-go.transform.position.y] = tile;
        }
        StringBuilder text = new StringBuilder();
        StringBuilder list = new StringBuilder();
        foreach (GameObject go in GameManager.instance.players)
        {
            PlayerManager p = go == null ? null : go.GetComponent<PlayerManager>();
            if (p == null)
                continue;
            char type = "YKW"[p.uniqueTypeID - 1];
            // Characters in tetromino mode are not drawn as letters. A sleeping character is drawn
            // lowercase, for example 'y' instead of 'Y'.
            if (!p.isTetraminos)
                cells[p.x, p.y] = p.isWokenUp ? type : char.ToLower(type);
            // One line per character, for example "0 Y 3,2 selected" for an awake, selected type-1
            // character with playerID 0 at cell 3,2. "tetromino" is omitted for dead characters.
            list.Append(p.playerID + " " + type + " " + p.x + "," + p.y + (p.isWokenUp ? "" : " asleep") + (p.isTetraminos && !p.isDead ? " tetromino" : "")
                + (p.isDead ? " dead" : "") + (p.isBurned ? " burned" : "") + (go == GameManager.instance.currentPlayer ? " selected" : "") + "\n");
        }
        // Each row is written left to right, then a newline, from the top row down.
        for (int y = 0; y < level.height; y++)
        {
            for (int x = 0; x < level.length; x++)
                text.Append(cells[x, y]);
            text.Append('\n');
        }
        return text.ToString() + list;
    }
}
