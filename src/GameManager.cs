/*
 * Runs one level scene as a singleton. It tracks the characters, which one is under control, and
 * the stars and bombs collected, and each frame it sends swipes, buttons and axis input to the
 * current PlayerManager. Characters sit in the players array, which resetlevel sets to ten empty
 * slots. A character is chosen either directly with setPlayer or by the cycling search in
 * nextPlayerOrBomb, and that search ends the level with Lose when nothing is left to control and
 * no bomb remains. Win and Lose both set win, which switches Update from gameplay input to
 * end-of-level handling; Win also moves levelID on to the next level before saving. End screens
 * come from coroutines that reveal 3D backgrounds and star animations after fixed delays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.PostProcessing;
using UnityStandardAssets.CrossPlatformInput;
using GoogleMobileAds.Api;
using System;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Levels per world. It turns the 1-based levelID into a "world - level" label and detects the
    /// last level of a world after a win. It is used as a divisor, so it must not be zero.
    /// </summary>
    public int levelByWorld;

    [Header("UI")]
    public GameObject gameUI;
    public GameObject gameUIbas;
    public GameObject menuUI;
    public GameObject playerUI;
    public GameObject nextTetraButtonPlayerUI;
    public GameObject tetraUI;
    public GameObject bombUI;
    public GameObject nextTetraButtonDeleteUI;
    public Image joystick;
    public GameObject[] stars;
    public GameObject starParticle;
    public GameObject starParticleGrey;
    public Text levelName;
    public Text levelNameMenu;
    public GameObject jumpButton;
    public GameObject transformButton;
    public GameObject menuButton;
    public GameObject nextMenuButton;
    public GameObject nextButton;
    public GameObject fondUI3D;
    public GameObject fondUI3DDemo;
    public GameObject score3D;
    public GameObject score3DDemo;
    public GameObject fondUI3DLose;
    public GameObject fondUI3DLoseDemo;
    public GameObject[] loseText3D;
    public GameObject[] loseText3DDemo;
    public GameObject[] starUI;
    public Image retryImg;
    /// <summary>
    /// Hold-to-restart progress, shown as the fill of retryImg. It climbs while Restart is held,
    /// and the scene reloads once it passes 1.
    /// </summary>
    float retryLoad;

    [Header("Audio")]
    public AudioClip starClip;
    public AudioClip bombClip;
    public AudioClip winClip;
    public AudioClip changePlayerClip;

    [Header("Other")]
    public GameObject aspirationParticle;
    public GameObject playerIndicatorParticle;
    /// <summary>
    /// Rate at which the indicator particle eases toward the current character. The value 999, set
    /// by StopTrail, tells Update to snap the particle to the character instead of easing it.
    /// </summary>
    public float trailSpeed;
    public Material laveMat;
    public Material portalMat;
    /// <summary>
    /// Guards startMovingLave so the lava-scrolling coroutine is started at most once per
    /// GameManager.
    /// </summary>
    bool laveCoroutine;
    public PostProcessingProfile postProcessingProfil;
    public AnimationCurve curveForExit;
    /// <summary>
    /// The inspector value of trailSpeed, captured in Start. diplayTrailOnPlayerChange restores it
    /// after StopTrail has overwritten trailSpeed with 999.
    /// </summary>
    float savedTrailSpeed;

    /// <summary>
    /// 1-based index of the level being played, read from the save state in Awake. Once Win has
    /// run, it holds the index of the next level instead.
    /// </summary>
    public int levelID;

    /// <summary>
    /// Assigned in Awake, so other scripts can reach this component from their own Start.
    /// </summary>
    public static GameManager instance;

    /// <summary>
    /// Direction set by the on-screen arrow buttons through setButtonDirection. While it is
    /// nonzero, Update moves the character with it and reads no other input that frame.
    /// </summary>
    float buttonDirection;
    public GameObject[] players;
    public GameObject currentPlayer;
    public int bombCount;
    public int tetraCount;
    public int playerCount;

    /// <summary>
    /// True once the level is over either way, because Lose sets it as well; lose tells a loss
    /// apart from a win.
    /// </summary>
    public bool win;
    public bool lose;

    private const string AD_UNIT_ID = "YOUR_AD_UNIT_ID";
    private const string INTERSTITIAL_ID = "";
    BannerView bannerView;
    GameObject playerIndPart;

    PlayerManager player;
    /// <summary>
    /// Index in players of the controlled character. The starting value 999 is out of range, so the
    /// first search in nextPlayerOrBomb wraps straight to slot 0 (999 + 1 and 999 - 1 are both at
    /// least players.Length). It also means setPlayer's same-ID check cannot match on the first
    /// call.
    /// </summary>
    public int currentPlayerID = 999;
    AudioSource audioSource;

    /// <summary>
    /// Stars collected in this attempt. Star uses it to pick the next starUI slot, and Win saves it
    /// and picks the end-screen animation from it.
    /// </summary>
    int starCount;
    /// <summary>
    /// True while the player is choosing a placed piece to destroy with a bomb. It changes what
    /// Switch, Cancel and ValidTransformation do.
    /// </summary>
    public bool isBombUI;
    public bool deleteIndicator;

    /// <summary>
    /// Screen-pixel positions of a single-finger swipe: where it started and where it is now.
    /// </summary>
    Vector2 positionStart;
    Vector2 positionEnd;

    /// <summary>
    /// Accumulates frame time while the level runs; each full second adds 1 to stats[0], and the
    /// leftover fraction is carried over.
    /// </summary>
    float timeForStat;
    /// <summary>
    /// Cooldown for axis-driven rotation. rotate sets it to 0.3 s, so a held axis rotates a piece
    /// about every 0.3 s; releasing the axis sets it to 0, so the next press rotates at once.
    /// </summary>
    float timeForRotation;

    /// <summary>
    /// Sets the singleton, uncaps the frame rate, keeps the screen awake, reads which level to
    /// play, and puts the UI into its in-play state before any Start runs.
    /// </summary>
    void Awake()
    {
        instance = this;

        // Vsync must be off for targetFrameRate to take effect; -1 leaves the rate to the platform
        // default.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = -1;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        levelID = SaveManager.instance.saveState.loadedLevel;

        gameUI.SetActive(true);
        gameUIbas.SetActive(true);
        menuUI.SetActive(false);
        fondUI3D.SetActive(false);
        fondUI3DDemo.SetActive(false);
        fondUI3DLose.SetActive(false);
        fondUI3DLoseDemo.SetActive(false);

        tetraUI.SetActive(false);
        playerUI.SetActive(true);
        bombUI.SetActive(false);

        win = false;

        timeForRotation = 0;

        audioSource = GetComponent<AudioSource>();
        // Volume is 0.4 scaled by the saved sound volume; for example, a soundVol of 0.5 gives
        // 0.2.
        audioSource.volume = 0.4f * SaveManager.instance.saveState.soundVol;
    }

    // Use this for initialization
    void Start()
    {
        // Start hides the star slots, builds the level label, spawns the player indicator at the
        // exit, clears the retry fill and requests an ad banner if ads are on.
        gameUIbas.GetComponent<RectTransform>().sizeDelta = new Vector2(420, 48);
        UpDlScoresManager.instance.uploadHighscores();
        for (int i = 0; i < starUI.Length; i++)
        {
            starUI[i].SetActive(false);
        }

        // Splits the 1-based levelID into a world and a level within it. With levelByWorld 10 and
        // levelID 23: w = 22 / 10 = 2, l = 22 - 20 + 1 = 3, then w becomes 3, giving the label "3
        // - 3".
        int w = (levelID - 1) / instance.levelByWorld;
        int l = levelID - 1 - (w * instance.levelByWorld) + 1;
        w++;
        levelName.text = "" + w + " - " + l;
        levelNameMenu.text = "" + w + " - " + l;
        savedTrailSpeed = trailSpeed;
        // The scene needs an object tagged Exit. The indicator particle starts there with its
        // trail child visible, and StopTrail hides the trail 0.3 s later.
        Transform exit = GameObject.FindGameObjectWithTag("Exit").GetComponent<Transform>();
        playerIndPart = Instantiate(playerIndicatorParticle, exit.position, Quaternion.Euler(new Vector3(0, 0, 75)));
        playerIndPart.transform.GetChild(0).gameObject.SetActive(true);
        Invoke("StopTrail", 0.3f);

        laveCoroutine = false;
        retryLoad = 0;
        retryImg.fillAmount = retryLoad;

        updatenextplayerUI();

        // No banner is created when noAds is set, which leaves bannerView null for the check in
        // OnDestroy.
        if (!SaveManager.instance.saveState.noAds)
        {
            bannerView = new BannerView(AD_UNIT_ID, AdSize.SmartBanner, AdPosition.Bottom);
            AdRequest request = new AdRequest.Builder().Build();
            bannerView.LoadAd(request);
        }
    }

    // The next scene requests its own banner.
    void OnDestroy()
    {
        if (bannerView != null)
            bannerView.Destroy();
    }

    /// <summary>
    /// Clears the roster to ten empty slots and zeroes the star, bomb, piece and character
    /// counters. Every roster loop, and the wraparound in nextPlayerOrBomb, follows players.Length,
    /// so the array size caps the number of characters.
    /// </summary>
    public void resetlevel()
    {
        players = new GameObject[10];
        for (int i = 0; i < players.Length; i++)
        {
            players[i] = null;
        }
        starCount = 0;
        bombCount = 0;
        DeleteButtonManager.instance.UpdateDeleteBombButton();
        tetraCount = 0;
        playerCount = 0;
        isBombUI = false;
    }

    /// <summary>
    /// Makes players[playerID] the current character and refreshes the allowed pieces, the
    /// indicator, the jump and transform buttons and the exit portal. When trailDisplay is true,
    /// selecting the already-current character does nothing; otherwise that flag also replays the
    /// trail and the switch sound. players[playerID] must not be null.
    /// </summary>
    public void setPlayer(int playerID, bool trailDisplay = false)
    {
        if(currentPlayerID == playerID && trailDisplay) return;

        if (currentPlayer != null && currentPlayer.GetComponent<PlayerManager>().indicator != null)
        {
            Destroy(currentPlayer.GetComponent<PlayerManager>().indicator);
        }
        if (trailDisplay)
        {
            diplayTrailOnPlayerChange();
            if (SaveManager.instance.saveState.sound)
            {
                audioSource.PlayOneShot(changePlayerClip);
            }
        }

        currentPlayerID = playerID;
        currentPlayer = players[currentPlayerID];
        player = currentPlayer.GetComponent<PlayerManager>();

        TetraDisplay.instance.SetNoTetra(player.tetraAllowed);
        player.setIndicator();
        jumpButtonDisplay(player.isAllowTojump);
        transformButtonDisplay(player.tetraminos.Length != 0);

        // The portal runs when the exit accepts any character (uniqueID 0) or when its ID matches
        // this character's uniqueTypeID; otherwise it is stopped.
        if (player.uniqueTypeID == exitManager.instance.uniqueID || exitManager.instance.uniqueID == 0)
        {
            exitManager.instance.startPortal();
        }
        else
        {
            exitManager.instance.stopPortal();
        }
    }

    /// <summary>
    /// Restarts the indicator's easing trail: it restores the saved speed, shows the trail child,
    /// and schedules StopTrail 0.3 s later, after which Update snaps the particle to the character.
    /// </summary>
    void diplayTrailOnPlayerChange()
    {
        trailSpeed = savedTrailSpeed;
        playerIndPart.transform.GetChild(0).gameObject.SetActive(true);
        Invoke("StopTrail", 0.3f);
    }

    /// <summary>
    /// Each frame: moves the indicator, counts play time, then either reads gameplay input or, once
    /// the level is over, handles the restart, menu and next-level choices.
    /// </summary>
    void Update()
    {

        if (playerIndPart != null)
        {
            if (player != null)
            {
                if (trailSpeed == 999)
                {
                    playerIndPart.transform.position = player.transform.GetChild(0).transform.position;
                }
                else
                {
                    playerIndPart.transform.position = Vector3.Lerp(playerIndPart.transform.position, player.transform.GetChild(0).transform.position, Time.deltaTime * trailSpeed);
                }
            }
            else
            {
                // With no current character, the particle is parked at (999, 999, 999) rather than
                // hidden.
                playerIndPart.transform.position = Vector3.one * 999;
            }
        }

        if (!win)
        {
            timeForStat += Time.deltaTime;
            if (timeForStat > 1)
            {
                SaveManager.instance.saveState.stats[0] += 1;
                timeForStat -= 1;
            }
        }

        // Gameplay input is read only in the Main scene, before the level ends, and while the
        // current character is not on ice. On ice, even restart and menu are not read.
        if (SceneManager.GetActiveScene().Equals(SceneManager.GetSceneByName("Main")) && !win && !player.isOnIce)
        {
            // A held on-screen arrow takes priority; the return skips every other input check for
            // this frame.
            if (buttonDirection != 0)
            {
                player.move(buttonDirection);
                return;
            }

            // Only one-finger touches count as swipes. An upward drag of more than 30 px jumps, or
            // mirrors the piece in piece form; the start y is then reset, so each further jump
            // needs another 30 px.
            if (Input.touchCount == 1)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch touch = Input.GetTouch(i);
                    if (touch.phase == TouchPhase.Began)
                    {
                        positionStart = touch.position;
                    }
                    else if (touch.phase == TouchPhase.Moved)
                    {
                        positionEnd = touch.position;
                        if (positionEnd.y - positionStart.y > 30)
                        {
                            if (!player.isTetraminos)
                            {
                                jump();
                            }
                            else
                            {
                                if (LevelGenerator.instance.canMirror)
                                {
                                    invertTetra();
                                }
                            }
                            positionStart.y = positionEnd.y;
                        }
                        // The start x is never reset, so every Moved frame beyond 30 px fires
                        // again. The full pixel distance is passed as the rotation amount with its
                        // sign flipped; for example, a 45 px swipe to the right calls rotate(-45).
                        if (positionEnd.x - positionStart.x > 30 || positionEnd.x - positionStart.x < -30)
                        {
                            if (!player.isTetraminos)
                            {
                                move(positionEnd.x - positionStart.x);
                            }
                            else
                            {
                                if (LevelGenerator.instance.canRotate)
                                {
                                    rotate((int)-(positionEnd.x - positionStart.x));
                                }
                            }
                        }
                    }
                }
            }

            if (Input.GetButtonDown("Mirror") && player.isTetraminos && !isBombUI)
            {
                if (LevelGenerator.instance.canMirror)
                {
                    invertTetra();
                }
            }
            if (Input.GetButtonDown("Transform") && !player.isTetraminos)
            {
                transformIntoTetra();
            }

            if (Input.GetButtonDown("ValidTransformation") && player.isTetraminos)
            {
                if (!isBombUI)
                {
                    validTetra();
                }
                else
                {
                    deleteTetra();
                }
            }

            // While placing a piece, Cancel flips the UI back and drops the piece. In bomb mode it
            // leaves bomb mode instead, and the return skips the remaining checks.
            if (Input.GetButtonDown("Cancel"))
            {
                if (player.isTetraminos && !isBombUI)
                {
                    inverseUI();
                    player.cancelTetramino();
                }
                else if (player.isTetraminos && isBombUI)
                {
                    stopBombUI();
                    return;
                }
            }

            if (Input.GetButtonDown("Restart") && win)
            {
                reload();
            }

            // Holding Restart fills the ring at 3 per second, so the reload comes after about 0.34
            // s. Releasing drains it at the same rate, clamped at 0.
            if (Input.GetButton("Restart") && !win)
            {
                retryLoad += Time.deltaTime * 3;
                retryImg.fillAmount = retryLoad;
                if (retryLoad > 1)
                {
                    reload();
                }
            }
            else
            {
                if (!win)
                {
                    retryLoad = Mathf.Clamp01(retryLoad - Time.deltaTime * 3);
                    retryImg.fillAmount = retryLoad;
                }
            }

            if (Input.GetButtonDown("Menu"))
            {
                levelSelection();
            }

            if (Input.GetButtonDown("CancelTetra"))
            {
                setBombUI();
            }

            if (Input.GetButtonDown("Jump") && !player.isTetraminos)
            {
                jump();
            }

            if (CrossPlatformInputManager.GetAxis("Horizontal") != 0)
            {
                move(CrossPlatformInputManager.GetAxis("Horizontal"));
            }

            // Axis rotation fires only once the cooldown has run out. Releasing the axis clears
            // the cooldown, so tapping rotates on every press.
            timeForRotation -= Time.deltaTime;
            if (Input.GetAxisRaw("Horizontal") != 0)
            {
                if (!player.isTetraminos)
                {
                    move(Input.GetAxisRaw("Horizontal"));
                }
                else
                {
                    if (timeForRotation <= 0)
                    {
                        if (LevelGenerator.instance.canRotate)
                        {
                            rotate(-(int)Mathf.Sign(Input.GetAxisRaw("Horizontal")));
                        }
                    }
                }
            }
            else
            {
                timeForRotation = 0;
            }

            if (Input.GetButtonDown("RotationLeft") && !isBombUI)
            {
                if (LevelGenerator.instance.canRotate)
                {
                    rotate(1);
                }
            }

            if (Input.GetButtonDown("RotationRight") && !isBombUI)
            {
                if (LevelGenerator.instance.canRotate)
                {
                    rotate(-1);
                }
            }

            // Switch cycles to the next character. In piece form it cycles pieces instead, and in
            // bomb mode it cycles bomb targets; SwitchInverse does the same in the other
            // direction.
            if (Input.GetButtonDown("Switch"))
            {
                if (!player.isTetraminos)
                {
                    nextPlayer(1);
                }
                else
                {
                    if (!isBombUI)
                    {
                        tetraChange(1);
                    }
                    else
                    {
                        nextPlayerBomb(1);
                    }
                }
            }
            if (Input.GetButtonDown("SwitchInverse"))
            {
                if (!player.isTetraminos)
                {
                    nextPlayer(-1);
                }
                else
                {
                    if (!isBombUI)
                    {
                        tetraChange(-1);
                    }
                    else
                    {
                        nextPlayerBomb(-1);
                    }
                }
            }
            if (Input.GetButtonDown("Explications"))
            {
                ExplicationsManager.instance.reActivate();
            }

        }
        else if (win && Input.GetButtonDown("Restart"))
        {
            if (Input.GetButtonDown("Restart") && !lose)
            {
                levelID--;
            }
            reload();
        }
        else if (win)
        {
            if (Input.GetButtonDown("Menu") || Input.GetButtonDown("Submit"))
            {
                // Win has already incremented levelID, so levelID - 1 is the level just cleared.
                // The menu is shown instead of the next level when that value is a multiple of
                // levelByWorld and maxLevel - 1 <= levelID - 1.
                if (((levelID - 1) % levelByWorld == 0 && SaveManager.instance.saveState.maxLevel - 1 <= levelID - 1) || Input.GetButtonDown("Menu"))
                {
                    levelSelection();
                }
                else
                {
                    // In a demo build, once the next level passes demoLevelNb, the player goes to
                    // level selection instead.
                    if (SaveManager.instance.demo && levelID > SaveManager.instance.demoLevelNb)
                    {
                        levelSelection();
                    }
                    else
                    {
                        nextlevel();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cycles the selection through characters in piece form that are not dead, to pick the bomb
    /// target.
    /// </summary>
    public void nextPlayerBomb(int n)
    {
        nextPlayerOrBomb(n, true);
    }

    /// <summary>
    /// Removes the indicator, adds 1 to stats[3], and cycles to the next woken character in normal
    /// form.
    /// </summary>
    public void nextPlayer(int n)
    {
        deleteCurrentPlayerIndicator();
        SaveManager.instance.saveState.stats[3]++;
        nextPlayerOrBomb(n);
    }

    /// <summary>
    /// Selects a character by uniqueTypeID, searching forward from the current slot.
    /// </summary>
    public void nextPlayerById(int id)
    {
        // As when a character is tapped, the current character's unplaced piece is dropped first.
        if (player.isTetraminos && !isBombUI)
        {
            cancelTetra();
        }
        SaveManager.instance.saveState.stats[3]++;
        nextPlayerOrBomb(1, false, id);
    }

    /// <summary>
    /// Steps currentPlayerID by n with wraparound, for at most players.Length steps. It stops at
    /// the first woken character whose uniqueTypeID matches uniqueID (0 accepts any) and whose form
    /// suits the mode: normal form when bomb is false, a piece that is not dead when bomb is true.
    /// Forcing i to players.Length ends the loop early. Example with ten slots, current 8 and n =
    /// 1: slots 9, 0, 1, … are tried in turn. If only the current character qualifies, the search
    /// comes back to it and the UI is left as it is.
    /// </summary>
    public void nextPlayerOrBomb(int n, bool bomb = false, int uniqueID = 0)
    {
        // When deActivate returns true, this input is used up and the search does not run.
        if (ExplicationsManager.instance.deActivate()) return;
        deleteCurrentPlayerIndicator();

        int oldPlayerID = currentPlayerID;

        for (int i = 0; i < players.Length; i++)
        {
            currentPlayerID += n;
            if (currentPlayerID >= players.Length)
            {
                currentPlayerID = 0;
            }
            if (currentPlayerID < 0)
            {
                currentPlayerID = players.Length - 1;
            }
            currentPlayer = players[currentPlayerID];
            if (currentPlayer != null && currentPlayer.GetComponent<PlayerManager>().isWokenUp)
            {
                player = currentPlayer.GetComponent<PlayerManager>();
                if (uniqueID == 0 || player.uniqueTypeID == uniqueID)
                {
                    if ((!player.isTetraminos && !bomb) || (player.isTetraminos && bomb && !player.isDead))
                    {
                        i = players.Length;
                    }
                    else
                    {
                        currentPlayer = null;
                    }
                }
                else
                {
                    currentPlayer = null;
                }
            }
        }
        if (currentPlayer != null && currentPlayer.GetComponent<PlayerManager>().isWokenUp)
        {
            if (currentPlayerID != oldPlayerID)
            {
                if (SaveManager.instance.saveState.sound)
                {
                    audioSource.PlayOneShot(changePlayerClip);
                }
                player = currentPlayer.GetComponent<PlayerManager>();
                TetraDisplay.instance.SetNoTetra(player.tetraAllowed);
                player.setIndicator();
                jumpButtonDisplay(player.isAllowTojump);
                transformButtonDisplay(player.tetraminos.Length != 0);
                diplayTrailOnPlayerChange();
                if (player.uniqueTypeID == exitManager.instance.uniqueID || exitManager.instance.uniqueID == 0)
                {
                    exitManager.instance.startPortal();
                }
                else
                {
                    exitManager.instance.stopPortal();
                }
            }
        }
        else if (bombCount <= 0 && uniqueID == 0)
        {
            bool death = false;
            bool noTetra = true;
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i] != null)
                {
                    if (players[i].GetComponent<PlayerManager>().isDead)
                    {
                        death = true;
                    }
                    else if (!players[i].GetComponent<PlayerManager>().isBurned)
                    {
                        noTetra = false;
                    }
                }
            }
            if (!death)
            {
                TrophiesAchievementsManager.instance.unlockTrophiesAchievements(24);
            }
            if (noTetra)
            {
                TrophiesAchievementsManager.instance.unlockTrophiesAchievements(26);
            }
            Lose();
        }
        else
        {
            // Otherwise the jump and transform buttons are hidden and TetraDisplay receives six
            // false flags.
            onlyDeleteTetraUI();
        }
    }

    void onlyDeleteTetraUI()
    {
        jumpButton.SetActive(false);
        transformButton.SetActive(false);
        bool[] constreints = new bool[6];
        for (int i = 0; i < 6; i++)
        {
            constreints[i] = false;
        }
        TetraDisplay.instance.SetNoTetra(constreints);
    }

    /// <summary>
    /// Ends the indicator trail; the 999 value makes Update snap the particle from now on.
    /// </summary>
    void StopTrail()
    {
        trailSpeed = 999;
        playerIndPart.transform.GetChild(0).gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs only once per level, guarded by win; since Lose also sets win, Win after a loss does
    /// nothing. It saves a better star count, animates every character into the exit, removes the
    /// exit and indicator, raises maxLevel, saves, and opens the end screen after 1 s.
    /// </summary>
    public void Win(Transform exitT)
    {
        if (!win)
        {
            win = true;

            if (starCount == 0)
            {
                TrophiesAchievementsManager.instance.unlockTrophiesAchievements(25);
            }

            // Stars are still stored under the cleared level's index here, before levelID is
            // incremented.
            if (starCount > SaveManager.instance.saveState.starLevel[levelID])
            {
                SaveManager.instance.saveState.starLevel[levelID] = starCount;
            }
            SaveManager.instance.saveState.stats[10] += 1;
            int nbPlayerSave = 0;
            for (int i = 0; i < players.Length; i++)
            {

                if (players[i] != null)
                {
                    nbPlayerSave++;
                    // A character in piece form has its piece hidden, so only the character flies
                    // into the exit.
                    if (players[i].GetComponent<PlayerManager>().isTetraminos)
                    {
                        players[i].GetComponent<PlayerManager>().tetramino.SetActive(false);
                    }

                    StartCoroutine(Iwin(players[i].transform, exitT));
                }
            }
            Destroy(exitT.gameObject, 1.2f);
            Destroy(playerIndPart.gameObject, 1);
            SaveManager.instance.saveState.stats[13] += nbPlayerSave;

            // From here on, levelID refers to the next level. Update and setMenuUIbutton rely on
            // this and subtract 1 to get back.
            levelID++;
            Instantiate(aspirationParticle, exitT.position, exitT.rotation);
            if (levelID > SaveManager.instance.saveState.maxLevel)
            {
                SaveManager.instance.saveState.maxLevel = levelID;
            }

            SaveManager.instance.save();
            SaveManager.instance.checkTrophiesAchievements();
            Invoke("menuWin", 1.0f);
        }
    }

    /// <summary>
    /// Two phases, each ended by a final snap because the loops stop before dTime reaches the
    /// duration. First 0.5 s: a move to the exit, eased by the square root of progress so it starts
    /// fast, with z taken from the negated curveForExit. Then 0.3 s: a shrink to zero. There,
    /// squaring progress and taking its root cancel out, so at half time (0.15 s) the scale is
    /// exactly half.
    /// </summary>
    IEnumerator Iwin(Transform player, Transform exitT)
    {
        if (SaveManager.instance.saveState.sound)
        {
            audioSource.PlayOneShot(winClip);
        }
        float dTime = 0;
        float animationTime = 0.5f;
        Vector3 startPosition = player.localPosition;

        while (dTime < animationTime)
        {
            float percent = dTime / animationTime;

            Vector3 position = Vector3.Lerp(startPosition, exitT.localPosition, Mathf.Sqrt(percent));
            position.z = -curveForExit.Evaluate(percent);

            player.localPosition = position;
            yield return null;
            dTime += Time.deltaTime;
        }
        player.localPosition = exitT.localPosition;

        dTime = 0;
        animationTime = 0.3f;
        Vector3 startScale = player.localScale;
        while (dTime < animationTime)
        {
            float percent = dTime / animationTime;
            percent *= percent;

            Vector3 scale = Vector3.Lerp(startScale, Vector3.zero, Mathf.Sqrt(percent));

            player.localPosition = exitT.localPosition;
            player.localScale = scale;
            yield return null;
            dTime += Time.deltaTime;
        }
        player.localPosition = exitT.localPosition;
        player.localScale = Vector3.zero;
    }
    /// <summary>
    /// Ends the level as a loss: sets both flags, hides the stars, swaps the post-processing
    /// profile, saves, and runs ILose. levelID is left unchanged.
    /// </summary>
    public void Lose()
    {
        win = true;
        lose = true;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(false);
        }
        Camera.main.GetComponent<PostProcessingBehaviour>().profile = postProcessingProfil;

        SaveManager.instance.save();
        SaveManager.instance.checkTrophiesAchievements();
        StartCoroutine("ILose");
    }

    /// <summary>
    /// Hides the game UI and shows the lose background, with the demo variant when not unlocked.
    /// After 0.75 s it hides the score objects, and 0.5 s later it shows the menu. The lose text
    /// matches the saved language and falls back to index 0 when the language number is beyond the
    /// array.
    /// </summary>
    IEnumerator ILose()
    {
        gameUI.SetActive(false);
        gameUIbas.SetActive(false);
        if (!SaveManager.instance.saveState.unlocked)
        {
            fondUI3DLoseDemo.SetActive(true);
        }
        else
        {
            fondUI3DLose.SetActive(true);
        }
        yield return new WaitForSeconds(0.75f);
        score3D.SetActive(false);
        score3DDemo.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        menuUI.SetActive(true);

        setMenuUIbutton(false);
        if (!SaveManager.instance.saveState.unlocked)
        {
            if (SaveManager.instance.saveState.language < loseText3DDemo.Length)
            {
                loseText3DDemo[SaveManager.instance.saveState.language].SetActive(true);
            }
            else
            {
                loseText3DDemo[0].SetActive(true);
            }
        }
        else
        {
            if (SaveManager.instance.saveState.language < loseText3D.Length)
            {
                loseText3D[SaveManager.instance.saveState.language].SetActive(true);
            }
            else
            {
                loseText3D[0].SetActive(true);
            }
        }
    }


    /// <summary>
    /// Adds 1 to stats[9] and reloads the Main scene; loadedLevel is left as it is.
    /// </summary>
    public void reload()
    {
        SaveManager.instance.saveState.stats[9]++;
        SceneLoader.instance.loadScene("Main");
    }

    /// <summary>
    /// Saves levelID, which after Win already points at the next level, as loadedLevel so the
    /// reloaded scene's Awake reads it.
    /// </summary>
    public void nextlevel()
    {
        SaveManager.instance.saveState.loadedLevel = levelID;
        SceneLoader.instance.loadScene("Main");
    }

    /// <summary>
    /// Invoked 1 s after Win, with the star count of this attempt.
    /// </summary>
    void menuWin()
    {
        StartCoroutine(Istars3D(starCount));
    }

    /// <summary>
    /// The win counterpart of ILose. After 0.75 s it plays the animation for the star count, and
    /// 0.5 s later it shows the menu in its win layout. With four stars it plays "4EtoilesStop" a
    /// further 1.667 s later.
    /// </summary>
    IEnumerator Istars3D(int star)
    {
        Camera.main.GetComponent<PostProcessingBehaviour>().profile = postProcessingProfil;
        gameUI.SetActive(false);
        gameUIbas.SetActive(false);
        if (!SaveManager.instance.saveState.unlocked)
        {
            fondUI3DDemo.SetActive(true);
        }
        else
        {
            fondUI3D.SetActive(true);
        }
        yield return new WaitForSeconds(0.75f);

        if (!SaveManager.instance.saveState.unlocked)
        {
            animScore3D(score3DDemo, star);
        }
        else
        {
            animScore3D(score3D, star);
        }

        yield return new WaitForSeconds(0.5f);
        menuUI.SetActive(true);
        setMenuUIbutton(true);
        if (star == 4)
        {
            yield return new WaitForSeconds(1.667f);
            if (!SaveManager.instance.saveState.unlocked)
            {
                score3DDemo.GetComponent<Animation>().Play("4EtoilesStop");
            }
            else
            {
                score3D.GetComponent<Animation>().Play("4EtoilesStop");
            }
        }
    }

    /// <summary>
    /// Shows the score object and plays the clip for one to four stars; zero or any other count
    /// hides it again.
    /// </summary>
    void animScore3D(GameObject _score3D, int star)
    {
        _score3D.SetActive(true);
        switch (star)
        {
            case 0:
                _score3D.SetActive(false);
                break;
            case 1:
                _score3D.GetComponent<Animation>().Play("1EtoileShow");
                break;
            case 2:
                _score3D.GetComponent<Animation>().Play("2EtoilesShow");
                break;
            case 3:
                _score3D.GetComponent<Animation>().Play("3EtoilesShow");
                break;
            case 4:
                _score3D.GetComponent<Animation>().Play("4EtoilesShow");
                break;
            default:
                _score3D.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// A loss shows only nextMenuButton. After a win, Win has already raised maxLevel to at least
    /// levelID, so the world-end test holds only when maxLevel equals levelID. For example, with 10
    /// levels per world, clearing level 10 makes levelID 11 and (11 - 1) % 10 == 0, so only
    /// nextMenuButton shows if maxLevel is 11.
    /// </summary>
    void setMenuUIbutton(bool win)
    {
        if (!win)
        {
            menuButton.SetActive(false);
            nextMenuButton.SetActive(true);
            nextButton.SetActive(false);
        }
        else
        {
            // Here levelID is already the next level: the same test as the menu test in Update.
            if (((levelID - 1) % levelByWorld == 0 && SaveManager.instance.saveState.maxLevel - 1 <= levelID - 1))
            {
                menuButton.SetActive(false);
                nextMenuButton.SetActive(true);
                nextButton.SetActive(false);
            }
            else
            {
                menuButton.SetActive(true);
                nextMenuButton.SetActive(false);
                nextButton.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Reveals the saved stars of a level one at a time, every 0.5 s. Each new star hides the
    /// previous one and spawns a particle at its world position with z set to -5.
    /// </summary>
    IEnumerator Istars(int oldStar, int levelID)
    {
        for (int i = 0; i < stars.Length; i++)
        {
            if (i < SaveManager.instance.saveState.starLevel[levelID])
            {
                if (i > 0)
                {
                    stars[i - 1].SetActive(false);
                }
                stars[i].SetActive(true);
                Vector3 p = Camera.main.ScreenToWorldPoint(stars[i].transform.position);
                p.z = -5;
                Instantiate(starParticle, p, Quaternion.identity);
            }
            else
            {
                stars[i].SetActive(false);
            }
            yield return new WaitForSeconds(.5f);
        }
    }

    public void menu()
    {
        SceneLoader.instance.loadScene("Menu");
    }

    /// <summary>
    /// Records levelID as fromLevel before loading the menu; after a win, that is the next level.
    /// </summary>
    public void levelSelection()
    {
        SaveManager.instance.saveState.fromLevel = levelID;
        SceneLoader.instance.loadScene("Menu");
    }

    /// <summary>
    /// Shows the next star slot and counts it. The third star adds to stats[12] and turns on the
    /// level's bonus star; other stars add to stats[11].
    /// </summary>
    public void Star()
    {
        starUI[starCount].SetActive(true);
        starCount++;
        if (starCount == 3)
        {
            SaveManager.instance.saveState.stats[12] += 1;
            LevelGenerator.instance.setBonusStarActive();
        }
        else
        {
            SaveManager.instance.saveState.stats[11] += 1;
        }
        if (SaveManager.instance.saveState.sound)
        {
            audioSource.PlayOneShot(starClip);
        }
    }

    /// <summary>
    /// Each bomb picked up raises bombCount and refreshes the delete button; deleteTetra spends
    /// one.
    /// </summary>
    public void bomb()
    {
        bombCount++;
        DeleteButtonManager.instance.UpdateDeleteBombButton();
        if (SaveManager.instance.saveState.sound)
        {
            audioSource.PlayOneShot(bombClip);
        }
    }

    /// <summary>
    /// Toggles between the piece UI and the character UI rather than setting them, so each entry
    /// into and exit from piece form must call it exactly once. The joystick is active only with
    /// the character UI.
    /// </summary>
    void inverseUI()
    {
        tetraUI.SetActive(!tetraUI.activeSelf);
        playerUI.SetActive(!playerUI.activeSelf);
        joystick.enabled = playerUI.activeSelf;
        updatenextplayerUI();
    }

    /// <summary>
    /// Like jump and transformIntoTetra: it first gives deActivate a chance to use up the input,
    /// then removes the indicator, then acts on the current character.
    /// </summary>
    public void move(float dir)
    {
        if (ExplicationsManager.instance.deActivate()) return;
        deleteCurrentPlayerIndicator();
        if (currentPlayer != null)
        {
            player.move(dir);
        }
    }

    public void tetraChange(int n)
    {
        if (currentPlayer != null)
        {
            player.changeTetramino(n, 0);
        }
    }

    public void jump()
    {
        if (ExplicationsManager.instance.deActivate()) return;
        deleteCurrentPlayerIndicator();
        if (currentPlayer != null)
        {
            player.jump();
        }
    }

    public void cancelTetra()
    {
        if (currentPlayer != null)
        {
            inverseUI();
            player.cancelTetramino();
        }
    }

    /// <summary>
    /// Sets the 0.3 s axis cooldown and rotates the piece; it is ignored in bomb mode.
    /// </summary>
    public void rotate(int n)
    {
        if (currentPlayer != null && !isBombUI)
        {
            timeForRotation = 0.3f;
            player.rotate(n);
        }
    }

    /// <summary>
    /// Transforms only while the character is in normal form and the virtual joystick axis is at
    /// rest. On success it flips the UI and colours the chosen piece's button green and every other
    /// button white.
    /// </summary>
    public void transformIntoTetra(int id = 0)
    {
        if (ExplicationsManager.instance.deActivate()) return;
        deleteCurrentPlayerIndicator();
        if (!player.isTetraminos && CrossPlatformInputManager.GetAxis("Horizontal") == 0)
        {
            if (currentPlayer != null)
            {
                if (player.transformToTetraminos(id))
                {
                    inverseUI();

                    foreach (GameObject noTetraC in TetraDisplay.instance.noTetra)
                    {
                        if (noTetraC.GetComponent<TetraUPClickManager>().tetraID == id)
                        {
                            noTetraC.GetComponent<Image>().color = Color.green;
                        }
                        else
                        {
                            noTetraC.GetComponent<Image>().color = Color.white;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Once a placement is accepted, it restores the UI, counts the placed piece, and moves to the
    /// next character in normal form. That move can end the level through nextPlayerOrBomb. The
    /// button highlights are then reset to white.
    /// </summary>
    public void validTetra()
    {
        if (currentPlayer != null)
        {
            if (player.validTransform())
            {
                inverseUI();
                tetraCount++;
                nextPlayer(1);

                foreach (GameObject noTetraC in TetraDisplay.instance.noTetra)
                {
                    noTetraC.GetComponent<Image>().color = Color.white;
                }
            }
        }
    }

    public void invertTetra()
    {
        if (currentPlayer != null)
        {
            player.invert();
        }
    }

    /// <summary>
    /// Enters bomb mode only with at least one bomb and one placed piece, and while the current
    /// character is not in piece form. It then selects the first eligible piece with
    /// nextPlayerBomb(1).
    /// </summary>
    public void setBombUI()
    {
        if (bombCount > 0 && tetraCount > 0)
        {
            if (!player.isTetraminos || currentPlayer == null)
            {
                deleteCurrentPlayerIndicator();
                isBombUI = true;
                tetraUI.SetActive(false);
                playerUI.SetActive(false);
                bombUI.SetActive(true);
                updatenextplayerUI();
                joystick.enabled = playerUI.activeSelf;
                nextPlayerBomb(1);
            }
        }
    }

    /// <summary>
    /// The next-character button is shown only when there is more than one character to switch
    /// between.
    /// </summary>
    public void updatenextplayerUI()
    {
        if (playerCount > 1)
        {
            nextTetraButtonPlayerUI.SetActive(true);
        }
        else
        {
            nextTetraButtonPlayerUI.SetActive(false);
        }
    }

    /// <summary>
    /// Leaves bomb mode and selects the next character in normal form.
    /// </summary>
    public void stopBombUI()
    {
        deleteBombUI();
        nextPlayer(1);
    }

    /// <summary>
    /// Spends one bomb and one placed piece, removes the selected piece and leaves bomb mode. Every
    /// character then gets a tryFall call.
    /// </summary>
    public void deleteTetra()
    {
        tetraCount--;
        bombCount--;
        DeleteButtonManager.instance.UpdateDeleteBombButton();

        player.cancelTetra();
        deleteBombUI();

        for (int i = 0; i < players.Length; i++)
        {
            if (players[i] != null)
            {
                players[i].GetComponent<PlayerManager>().tryFall();
            }
        }
    }

    void deleteBombUI()
    {
        tetraUI.SetActive(false);
        playerUI.SetActive(true);
        bombUI.SetActive(false);
        joystick.enabled = playerUI.activeSelf;
        isBombUI = false;
        updatenextplayerUI();
    }

    /// <summary>
    /// The on-screen arrows pass their direction here on press and presumably 0 on release; while
    /// it is nonzero, Update keeps moving the character every frame.
    /// </summary>
    public void setButtonDirection(float dir)
    {
        if (ExplicationsManager.instance.deActivate()) return;
        deleteCurrentPlayerIndicator();
        buttonDirection = dir;
    }

    public void jumpButtonDisplay(bool display)
    {
        jumpButton.SetActive(display);
    }

    public void transformButtonDisplay(bool display)
    {
        transformButton.SetActive(display);
    }

    /// <summary>
    /// Sets fromLevel to -1 before loading the menu scene.
    /// </summary>
    public void buyNextLevel()
    {
        SaveManager.instance.saveState.fromLevel = -1;
        menu();
    }

    /// <summary>
    /// Calls inverseGravity on every character in the roster.
    /// </summary>
    public void inverseGarvityForAll()
    {
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i] != null)
            {
                players[i].GetComponent<PlayerManager>().inverseGravity();
            }
        }
    }

    public void marketLinkGame()
    {
        Application.OpenURL("market://details?id=com.example.Tetra");
    }

    /// <summary>
    /// Starts the lava scroll once; later calls return immediately.
    /// </summary>
    public void startMovingLave()
    {
        if (laveCoroutine) return;
        laveCoroutine = true;
        StartCoroutine("moveLave");
    }

    /// <summary>
    /// Scrolls the lava texture horizontally by one third of a unit per second. The loop never ends
    /// on its own, so it stops only when this component stops running its coroutines.
    /// </summary>
    IEnumerator moveLave()
    {
        Vector2 offset = laveMat.mainTextureOffset;
        while (true)
        {
            offset.x += Time.deltaTime / 3;
            laveMat.mainTextureOffset = offset;
            yield return null;
        }
    }

    /// <summary>
    /// Removes the current character's indicator object, if it has one.
    /// </summary>
    void deleteCurrentPlayerIndicator()
    {
        if (currentPlayer != null && currentPlayer.GetComponent<PlayerManager>().indicator != null)
        {
            Destroy(currentPlayer.GetComponent<PlayerManager>().indicator);
        }
    }
}
