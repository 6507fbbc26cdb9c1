/*
 * Controls one character on a grid level. It sleeps until woken, steps or climbs one cell at a
 * time, and falls under its own gravity. It can also become a piece that is rotated, mirrored and
 * placed. moveCoroutine carries every movement: it frees the character's LevelGenerator cell,
 * animates the step, drops to the first blocked cell, then marks the landing cell or turns the
 * character into a solo piece after a long drop. The public methods are gated by the shared flags
 * isMoving, isOnFloor, isTetraminos, isDead and isWokenUp, and several steps update counters in
 * SaveManager's save state and GameManager.playerCount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerManager : MonoBehaviour
{
    public int uniqueTypeID;
    /// <summary>
    /// When false, jump() plays the refusal clip instead of jumping.
    /// </summary>
    public bool isAllowTojump;

    public int playerID;
    public Color playerColor;

    public GameObject[] tetraminos;
    public GameObject tetraminoSolo;
    public GameObject explosionParticle;
    public GameObject walkParticle;
    public GameObject jumpParticle;
    public GameObject gravityParticle;
    public bool[] tetraAllowed;
    public GameObject playerIndicator;

    public AudioClip jumpClip;
    public AudioClip walkClip;
    public AudioClip fallClip;
    public AudioClip wakeUpClip;
    public AudioClip tetraChangeCreateClip;
    public AudioClip tetraPivotClip;
    public AudioClip tetraMirrorClip;
    public AudioClip tetraValidateClip;
    public AudioClip tetraCancelClip;
    public AudioClip tetraNotAllowClip;
    public AudioClip tetraDeleteClip;
    public AudioClip tetraGravityClip;

    /// <summary>
    /// Volume is set once in Awake from the saved sound level, and every clip in this class plays
    /// through it only when saveState.sound is on.
    /// </summary>
    AudioSource audioSource;

    /// <summary>
    /// Seconds for a one-cell walk or jump. A fall of i cells takes i times this, e.g. 0.9 s for
    /// three cells at the default 0.3.
    /// </summary>
    public float timeOfMovment = 0.3f;

    /// <summary>
    /// True while the character is shown as a piece, whether being placed or after becoming a solo
    /// piece; move and jump do nothing while it is set.
    /// </summary>
    public bool isTetraminos;
    /// <summary>
    /// Selects the gravity sign used in moveCoroutine and movePlayerForced: 1 normally, -1 when
    /// set.
    /// </summary>
    public bool isGravityInversed;
    /// <summary>
    /// False from the end of a step until the fall has landed. move and jump need it true, and
    /// tryFall treats false as airborne.
    /// </summary>
    public bool isOnFloor;

    public GameObject playerZZZParticle;
    public GameObject smallStarsParticle;
    public GameObject smallTrophyParticle;

    /// <summary>
    /// The current piece. createTetramino and transformToSoloTetramino replace it; the shrink
    /// animation, transformToTetraminos or cancelTetra destroy it.
    /// </summary>
    public GameObject tetramino;
    /// <summary>
    /// Index into tetraminos, kept in range by the wrap-around in changeTetramino.
    /// </summary>
    private int tetraminoID;
    /// <summary>
    /// Piece rotation in degrees, reset to 0 by changeTetramino, cancelTetramino and cancelTetra.
    /// </summary>
    private int rotation;

    public GameObject indicator;

    /// <summary>
    /// Stays set for the whole animated step or fall. move, jump and transformToTetraminos refuse
    /// input while it is set, and ImovePlayerForced waits on it.
    /// </summary>
    private bool isMoving;
    /// <summary>
    /// Set by an Ice trigger. While it is set, a step skips the walk animation, sound and walk
    /// counter, and moveCoroutine clears it once that choice is made.
    /// </summary>
    public bool isOnIce;
    /// <summary>
    /// Facing direction, of which only the sign is used: jump() climbs this way and an ice slide
    /// keeps going this way.
    /// </summary>
    private float lastDir;
    /// <summary>
    /// Column held before the last step; a character walked into is pushed toward it.
    /// </summary>
    private int previousX;
    /// <summary>
    /// Grid cell passed to LevelGenerator. Grid y runs opposite to world y: a jump does y -=
    /// gravity while the transform rises by gravity, and a fall does y += i * gravity while it
    /// sinks.
    /// </summary>
    public int x, y;

    /// <summary>
    /// The Animator takes state flags such as Walk and Jump, and the legacy Animation on a child
    /// plays named clips; the two are driven side by side.
    /// </summary>
    Animator anim;
    Animation animations;

    /// <summary>
    /// move and selectThisPlayer ignore the character until wakeUp sets this.
    /// </summary>
    public bool isWokenUp;
    /// <summary>
    /// Set by startAnim. move calls startAnim first when a silently woken character has not started
    /// yet.
    /// </summary>
    bool isStarted;
    public bool isDead;
    public bool isBurned;

    /// <summary>
    /// Each guard drops rotate or invert input while its 0.1 s animation is still running.
    /// </summary>
    bool inRotation;
    bool inInversion;

    /// <summary>
    /// Latest movement coroutine from move, jump or tryFall, kept so tryFall can stop an airborne
    /// one.
    /// </summary>
    Coroutine coroutine;

    /// <summary>
    /// Puts the character in its sleeping state: the sleeping clip plays, it stands on the floor
    /// with normal gravity, and lastDir points toward positive x.
    /// </summary>
    void Awake()
    {
        tetraminoID = 0;
        rotation = 0;
        isMoving = false;
        isOnIce = false;
        lastDir = 1;
        isOnFloor = true;
        isWokenUp = false;
        isStarted = false;
        isDead = false;
        isBurned = false;

        anim = GetComponent<Animator>();
        animations = GetComponentInChildren<Animation>();
        animations.Play("Tetra_Dodo");

        isGravityInversed = false;

        audioSource = GetComponent<AudioSource>();
        // Volume is 0.4 times the saved level, e.g. 0.2 at a level of 0.5.
        audioSource.volume = 0.4f * SaveManager.instance.saveState.soundVol;
    }

    /// <summary>
    /// With sound, the first call adds the character to GameManager.playerCount, plays the wake
    /// clip, bumps a save-state counter and refreshes the next-player UI. A repeat call skips all
    /// that but still sets WokenUp. Without sound, startAnim runs after a random delay of 0 to 1 s.
    /// </summary>
    public void wakeUp(bool sound)
    {
        if(sound && isWokenUp == false)
        {
            GameManager.instance.playerCount++;

            anim.SetBool("Start", true);
            if (SaveManager.instance.saveState.sound)
            {
                audioSource.PlayOneShot(wakeUpClip);
            }
            SaveManager.instance.saveState.stats[8]++;
            GameManager.instance.updatenextplayerUI();
        }
        animations.Stop();
        if (sound)
        {
            anim.SetBool("WokenUp", true);
        }
        else
        {
            Invoke("startAnim", Random.Range(0, 1f));
        }
        // Set only after the branches above, so the first-time check in the sound branch still
        // sees false.
        isWokenUp = true;
        if(playerZZZParticle != null)
        {
            Destroy(playerZZZParticle);
        }
    }

    /// <summary>
    /// Whenever no legacy clip is playing, picks an idle clip. Random.Range(0, 20) gives 0..19 and
    /// values 0..3 choose Tetra_Idle, so that clip plays one time in five and Tetra_Idle2
    /// otherwise.
    /// </summary>
    void Update()
    {
        if (!animations.isPlaying)
        {
            int r = Random.Range(0, 20);
            if (r <= 3)
            {
                animations.Play("Tetra_Idle");
            }
            else
            {
                animations.Play("Tetra_Idle2");
            }
        }
    }

    private void startAnim()
    {
        anim.SetBool("Start", true);
        animations.Stop();
        isStarted = true;
    }

    /// <summary>
    /// Acts only for a woken, idle character that is not a piece, before a win, and only while
    /// standing. It faces the sign of dir by flipping localScale.x and starts a one-cell step. A
    /// dir of 0 counts as positive because Mathf.Sign(0) is 1.
    /// </summary>
    public void move(float dir)
    {
        if (isTetraminos == false && isMoving == false && isWokenUp && !GameManager.instance.win)
        {
            if (!isStarted)
            {
                startAnim();
            }

            if (isOnFloor)
            {
                transform.localScale = new Vector3(Mathf.Sign(dir)*1f, transform.localScale.y, 1f);
                coroutine = StartCoroutine(moveCoroutine(dir, false, false));
                lastDir = dir;
            }
        }
    }

    /// <summary>
    /// Starts a fall-only pass of moveCoroutine. For an airborne character the running coroutine is
    /// stopped first, so two passes do not move it at once. The current player standing on the
    /// floor is left alone.
    /// </summary>
    public void tryFall()
    {
        if (!isTetraminos)
        {
            if(coroutine != null && !isOnFloor)
            {
                StopCoroutine(coroutine);
            }
            if (GameManager.instance.currentPlayer != this.gameObject || !isOnFloor)
            {
                coroutine = StartCoroutine(moveCoroutine(0f, false, true));
            }
        }
    }

    /// <summary>
    /// One full movement: an optional one-cell walk or climbing jump, then a drop to the first
    /// blocked cell. With fall true the step is skipped and only the cell is freed before the drop.
    /// isMoving is raised once the step is committed and cleared, together with setting isOnFloor,
    /// at the very end.
    /// </summary>
    IEnumerator moveCoroutine(float dir, bool jump, bool fall)
    {
        if (GameManager.instance.win)
        {
            yield break;
        }

        // gravity is 1 or -1 and multiplies every vertical offset; up in grid terms is y -
        // gravity.
        int gravity;
        if (isGravityInversed)
        {
            gravity = -1;
        }
        else
        {
            gravity = 1;
        }

        if (fall == false)
        {
            // A walk into a blocked column is dropped here before anything has changed, so no
            // cleanup is needed.
            if (jump == false && LevelGenerator.instance.isCollision(x + (int)Mathf.Sign(dir), y, false))
            {
                yield break;
            }

            if (jump == true)
            {
                // A jump needs all four checks to pass: the cell above the target column is free,
                // (x + dir, y) is solid to stand on, the cell above the character is free, and
                // isCollision(x, y, true) is false. On failure the character turns round and tries
                // the mirrored jump. If that also fails, it plays the refusal clip and stops with
                // the grid untouched.
                if (LevelGenerator.instance.isCollision(x + (int)Mathf.Sign(dir), y - gravity, false) ||
                !LevelGenerator.instance.isCollision(x + (int)Mathf.Sign(dir), y, true) ||
                LevelGenerator.instance.isCollision(x, y - gravity, false) ||
                LevelGenerator.instance.isCollision(x, y, true))
                {
                    dir *= -1;
                    transform.localScale = new Vector3(
                                            Mathf.Sign(dir) * 1f,
                                            transform.localScale.y,
                                            1f);
                    lastDir = dir;

                    if (jump == true)
                    {
                        if (LevelGenerator.instance.isCollision(x + (int)Mathf.Sign(dir), y - gravity, false) ||
                        !LevelGenerator.instance.isCollision(x + (int)Mathf.Sign(dir), y, true) ||
                        LevelGenerator.instance.isCollision(x, y - gravity, false) ||
                        LevelGenerator.instance.isCollision(x, y, true))
                        {
                            dir *= -1;
                            transform.localScale = new Vector3(
                                                    Mathf.Sign(dir) * 1f,
                                                    transform.localScale.y,
                                                    1f);
                            lastDir = dir;
                            animations.Play("Tetra_Non");
                            yield break;
                        }
                    }
                }
            }

            // The cell is freed only once the step is certain. The end of the coroutine marks the
            // landing cell with changeValue(x, y, 1), or transformToSoloTetramino writes it
            // instead.
            LevelGenerator.instance.changeValue(x, y, -1);

            isMoving = true;

            BGCubesManager.instance.changeSize();

            // Snaps to the centre of the current unit cell, then half a cell toward the feet.
            // (int) truncates toward zero and Mathf.Sign adds half a unit away from zero, so x 2.3
            // gives 2.5 and -2.3 gives -2.5; y 1.5 with gravity 1 gives 1.0. Particles spawn at
            // that point.
            float tx = (int)transform.position.x + Mathf.Sign(transform.position.x) * 0.5f;
            float ty;

            ty = (int)transform.position.y + Mathf.Sign(transform.position.y) * 0.5f - 0.5f * gravity;


            Vector3 position = new Vector3(tx, ty, 0f);

            if (jump)
            {
                Camera.main.GetComponent<CameraManager>().changeCameraZoomInOut(74, timeOfMovment);

                SaveManager.instance.saveState.stats[2]++;
                anim.SetBool("Jump", true);
                anim.SetBool("Walk", false);
                animations.Play("Tetra_Saut");
                if (SaveManager.instance.saveState.sound)
                {
                    audioSource.PlayOneShot(jumpClip);
                }

                GameObject JP = Instantiate(jumpParticle, position, Quaternion.identity);
                Destroy(JP, 2f);
            }
            else
            {
                anim.SetBool("Jump", false);
                // On ice the step is a slide, with no walk animation, sound or walk counter.
                if (isOnIce)
                {
                    anim.SetBool("Walk", false);
                }
                else
                {
                    // Counts non-ice walking steps. The unlock calls at 1000 and 2500 are repeated
                    // on every later step.
                    SaveManager.instance.saveState.stats[1]++;
                    if (SaveManager.instance.saveState.stats[1] >= 1000)
                    {
                        TrophiesAchievementsManager.instance.unlockTrophiesAchievements(20);
                    }
                    if (SaveManager.instance.saveState.stats[1] >= 2500)
                    {
                        TrophiesAchievementsManager.instance.unlockTrophiesAchievements(21);
                    }

                    anim.SetBool("Walk", true);
                    animations.Play("Tetra_Marche2");
                    if (SaveManager.instance.saveState.sound)
                    {
                        audioSource.PlayOneShot(walkClip);
                    }
                }

                GameObject WP = Instantiate(walkParticle, position, Quaternion.identity);
                // The walk particle is parented to the character so it travels with the step.
                WP.transform.SetParent(transform);
                Destroy(WP, 2f);
            }

            // Cleared after being read, so a slide lasts one cell unless the next Ice trigger sets
            // it again.
            isOnIce = false;

            float dTime = 0f;

            // Grid coordinates change before the animation, so a character bumped during the step
            // is pushed toward previousX, the column just left.
            previousX = x;
            x += (int)Mathf.Sign(dir);
            if (jump)
            {
                y -= gravity;
            }

            tx = transform.position.x;
            ty = transform.position.y;
            dTime += Time.deltaTime;

            // Horizontal position moves linearly, one unit over timeOfMovment.
            while (dTime < timeOfMovment)
            {
                float percent = dTime / timeOfMovment;
                Mathf.Clamp01(percent);

                float txnew = tx + (Mathf.Sign(dir) * percent);
                float tynew;
                if (jump)
                {
                    // Jump arc s(p) = -2.8p² + 3.8p gives s(0) = 0 and s(1) = 1, so the jump ends
                    // one cell up. It peaks near p = 0.68 at s ≈ 1.29, rising above the ledge
                    // before settling on it.
                    float s = -2.8f * percent * percent + 3.8f * percent;

                    tynew = ty + (s * gravity);
                }
                else
                {
                    tynew = ty;
                }

                transform.localPosition = new Vector3(txnew, tynew, transform.position.z);

                yield return null;
                dTime += Time.deltaTime;
            }

            // Snaps to the exact end point, because the loop exits on the last frame before
            // timeOfMovment and leaves part of the step undone.
            float txnewEND = tx + (Mathf.Sign(dir) * 1f);
            float tynewEND;
            if (jump)
            {
                tynewEND = ty + (gravity);
            }
            else
            {
                tynewEND = ty;
            }

            transform.localPosition = new Vector3(txnewEND, tynewEND, transform.position.z);

            if (jump)
            {
                anim.SetBool("Jump", false);
            }
            else
            {
                anim.SetBool("Walk", false);
            }

            animations.Stop();
            if (SaveManager.instance.saveState.sound)
            {
                audioSource.Stop();
            }
        }
        else
        {
            // Fall-only pass: no step, just the current cell freed.
            LevelGenerator.instance.changeValue(x, y, -1);
        }

        // While this is false, tryFall treats the character as airborne and may stop this
        // coroutine.
        isOnFloor = false;

        if (GameManager.instance.win)
        {
            yield break;
        }

        // Gravity is read again because a GravityInverse trigger met during the step can flip it,
        // and the drop below must use the new direction.
        if (isGravityInversed)
        {
            gravity = -1;
        }
        else
        {
            gravity = 1;
        }

        // Counts the free cells below. i advances while (x, y + i * gravity) is clear, then i--
        // removes the blocked one. With the floor two cells down, i stops at 2 and becomes 1.
        // Standing on a block gives 0, and no drop is animated.
        int i = 1;
        while (!LevelGenerator.instance.isCollision(x, y + i * gravity, true))
        {
            i++;
        }
        i--;

        if (i > 0)
        {
            isMoving = true;

            float tx = transform.position.x;
            float ty = transform.position.y;
            float dTime = 0f;
            y += (i * gravity);
            dTime += Time.deltaTime;
            // The drop lasts timeOfMovment per cell and eases in with percent², speeding up as it
            // falls. World y moves by -gravity per cell while grid y already moved by +gravity.
            while (dTime < timeOfMovment * i)
            {
                float percent = dTime / (timeOfMovment * i);
                Mathf.Clamp01(percent);
                float tynew = ty - percent * percent * i * gravity;
                transform.localPosition = new Vector3(tx, tynew, transform.position.z);

                yield return null;
                dTime += Time.deltaTime;
            }
            if (SaveManager.instance.saveState.sound)
            {
                audioSource.PlayOneShot(fallClip);
            }
            float tynewEND = ty - i * gravity;
            transform.localPosition = new Vector3(tx, tynewEND, transform.position.z);

            // Landing dust goes at the feet of the new cell, using the same snapping as the step.
            tx = (int)transform.position.x + Mathf.Sign(transform.position.x) * 0.5f;
            ty = (int)transform.position.y + Mathf.Sign(transform.position.y) * 0.5f - 0.5f * gravity;


            Vector3 position = new Vector3(tx, ty, 0f);

            GameObject JP = Instantiate(jumpParticle, position, Quaternion.identity);
            Destroy(JP, 2f);

            // Only drops of two or more cells zoom, to 76 - i clamped to 72..99: 2 cells give 74,
            // 3 give 73, and 5 or more give 72.
            if(i>1)
            Camera.main.GetComponent<CameraManager>().changeCameraZoomInOut(Mathf.Clamp(76-i, 72, 99), 0.1f);
            
        }

        // A drop of four or more cells turns a living character into a solo piece instead of
        // marking the cell, unless the level is already won.
        if (i > 3 && !isDead && !GameManager.instance.win)
        {
            transformToSoloTetramino();
        }
        else
        {
            LevelGenerator.instance.changeValue(x, y, 1);
        }

        // Cleared last, so move and jump stay blocked until the landing cell is recorded.
        isMoving = false;
        isOnFloor = true;
    }

    /// <summary>
    /// Called by name through Invoke from transformToSoloTetramino.
    /// </summary>
    private void nextPlayer()
    {
        GameManager.instance.nextPlayer(1);
    }

    /// <summary>
    /// Mirrors the current piece. At 90 or 270 degrees the piece's local y axis lies along world x,
    /// so flipping y gives the same on-screen left-right mirror that flipping x gives at 0 or 180.
    /// </summary>
    public void invert()
    {
        if (isTetraminos && !isDead && inInversion == false)
        {
            inInversion = true;

            SaveManager.instance.saveState.stats[6]++;

            if (SaveManager.instance.saveState.sound)
            {
                audioSource.PlayOneShot(tetraMirrorClip);
            }

            Vector3 scale;

            if ((rotation >= 89 && rotation <= 91) || (rotation >= 269 && rotation <= 271))
            {
                scale = new Vector3(
                                    tetramino.transform.localScale.x,
                                    -tetramino.transform.localScale.y,
                                    1f);
            }
            else
            {
                scale = new Vector3(
                                    -tetramino.transform.localScale.x,
                                    tetramino.transform.localScale.y,
                                    1f);
            }

            StartCoroutine(ItetraminoInversion(tetramino, scale));
            
        }
    }

    /// <summary>
    /// Animates the mirror over 0.1 s with sqrt easing, which front-loads the change: at half the
    /// time it is about 71% done. The piece is passed in, so the animation keeps the object it
    /// started with even if the field changes. At the end the scale is snapped and resetColliding
    /// is called on the finished shape.
    /// </summary>
    IEnumerator ItetraminoInversion(GameObject tetramino, Vector3 scaleTarget)
    {
        float dTime = 0f;
        float animationTime = 0.1f;

        Vector3 scaleInitial = tetramino.transform.localScale;

        while (dTime < animationTime && tetramino != null)
        {
            float percent = Mathf.Sqrt(dTime / animationTime);
            tetramino.transform.localScale = Vector3.Lerp(scaleInitial, scaleTarget, percent);
            yield return null;
            dTime += Time.deltaTime;
        }

        // The piece may have been destroyed during the animation.
        if (tetramino != null)
        {
            tetramino.transform.localScale = scaleTarget;
            tetramino.GetComponentInChildren<TetranimoManager>().resetColliding(playerColor, true, true);
        }

        // Cleared even when the piece was destroyed, so later invert calls are not blocked.
        inInversion = false;
    }

    public void rotate(float dir)
    {
        if (isTetraminos && !isDead && inRotation==false)
        {
            inRotation = true;

            SaveManager.instance.saveState.stats[5]++;

            if (SaveManager.instance.saveState.sound)
            {
                audioSource.PlayOneShot(tetraPivotClip);
            }

            // Keeps the rotation in degrees so that invert() can tell vertical from horizontal.
            // A step below 0 wraps to 270. The value can reach 360, and invert still treats it as
            // horizontal.
            rotation += (int)Mathf.Sign(dir)*90;
            if (rotation < 0)
            {
                rotation = 360 + rotation;
            }
            if (rotation > 360)
            {
                rotation = rotation - 360;
            }

            StartCoroutine(ItetraminoRotate(tetramino, new Vector3(0, 0, Mathf.Sign(dir) * 90)));
        }
    }

    /// <summary>
    /// Lerps Euler angles from the start to start plus ±90 on z over 0.1 s with the same sqrt
    /// easing. Adding to the start angle, rather than aiming at an absolute angle, keeps each turn
    /// a quarter turn in the requested direction.
    /// </summary>
    IEnumerator ItetraminoRotate(GameObject tetramino, Vector3 rotation)
    {
        float dTime = 0f;
        float animationTime = 0.1f;

        Vector3 rotationInitial = tetramino.transform.rotation.eulerAngles;
        Vector3 rotationTarget = rotationInitial + rotation;

        while (dTime < animationTime && tetramino != null)
        {
            float percent = Mathf.Sqrt(dTime / animationTime);
            tetramino.transform.rotation = Quaternion.Euler(Vector3.Lerp(rotationInitial, rotationTarget, percent));
            yield return null;
            dTime += Time.deltaTime;
        }

        if (tetramino != null)
        {
            tetramino.transform.rotation = Quaternion.Euler(rotationTarget);
            tetramino.GetComponentInChildren<TetranimoManager>().resetColliding(playerColor, true, true);
        }

        inRotation = false;
    }

    /// <summary>
    /// Keeps only the sign of the x scale, so a left-right mirror survives while any y flip or
    /// partial animated size is dropped.
    /// </summary>
    public void resetTetraminoSize()
    {
        tetramino.transform.localScale = 
            new Vector3(Mathf.Sign(tetramino.transform.localScale.x) * 1f, 1f, 1f);
    }

    /// <summary>
    /// Climbs toward lastDir. A character that is not on the floor, or not allowed to jump, gets
    /// the refusal clip. This gate does not check isWokenUp.
    /// </summary>
    public void jump()
    {
        if (isTetraminos == false && isMoving == false && !GameManager.instance.win)
        {
            if (isOnFloor && isAllowTojump)
            {                
                coroutine = StartCoroutine(moveCoroutine(lastDir, true, false));
            }
            else
            {
                animations.Play("Tetra_Non");
            }
        }
    }

    /// <summary>
    /// Leaves piece mode before placing. It clears the highlight on all TetraDisplay tiles and
    /// resets rotation. changeValue(x, y, 1) balances the -1 from transformToTetraminos, and the
    /// shrink coroutine destroys the piece when it ends.
    /// </summary>
    public void cancelTetramino()
    {
        if (isTetraminos && !isDead)
        {
            foreach (GameObject t in TetraDisplay.instance.noTetra)
            {
                t.GetComponent<Image>().color = Color.white;
            }
            rotation = 0;
            if (SaveManager.instance.saveState.sound)
            {
                audioSource.PlayOneShot(tetraCancelClip);
            }

            LevelGenerator.instance.changeValue(x, y, 1);
            isTetraminos = false;
            if (tetramino != null)
            {
                StartCoroutine(ItetraminoIncreaseOrReduce(tetramino, false));
            }
        }
    }

    /// <summary>
    /// n steps through tetraminos with wrap-around: with five entries, index 4 plus 1 wraps to 0
    /// and 0 minus 1 wraps to 4. n = 0 picks id directly, and picking the piece already shown asks
    /// GameManager to validate it instead of rebuilding it.
    /// </summary>
    public void changeTetramino(int n, int id=0)
    {
        if (isTetraminos && !isDead)
        {
            if (n != 0)
            {
                tetraminoID += n;
                if (tetraminoID >= tetraminos.Length)
                {
                    tetraminoID = 0;
                }
                if (tetraminoID < 0)
                {
                    tetraminoID = tetraminos.Length-1;
                }
            }
            else
            {
                if(tetraminoID == id)
                {
                    GameManager.instance.validTetra();
                    return;
                }
                tetraminoID = id;
            }
            

            // With a single piece there is nothing to swap, so the piece on screen stays.
            if (tetraminos.Length == 1)
            {
                return;
            }
            // The old piece shrinks on its own coroutine while createTetramino grows the new one
            // into the field. The coroutine holds the old object, so replacing the field does not
            // disturb it.
            if (tetramino != null)
            {
                StartCoroutine(ItetraminoIncreaseOrReduce(tetramino, false));
            }
            rotation = 0;
            createTetramino();

            // Highlights in green the tile whose tetraID matches the new index and resets every
            // other tile to white.
            foreach (GameObject t in TetraDisplay.instance.noTetra)
            {
                if (t.GetComponent<TetraUPClickManager>().tetraID == tetraminoID)
                {
                    t.GetComponent<Image>().color = Color.green;
                }
                else
                {
                    t.GetComponent<Image>().color = Color.white;
                }
            }
        }
    }

    /// <summary>
    /// Toggles piece mode for a standing, living, idle character. Entering frees the cell, builds
    /// the piece at the given index and returns true. Leaving destroys the piece and returns false,
    /// as does every refused call.
    /// </summary>
    public bool transformToTetraminos(int id = 0)
    {
        if (isOnFloor && tetraminos.Length > 0 && !isDead && !isMoving)
        {
            isTetraminos = !isTetraminos;
            if (isTetraminos)
            {
                tetraminoID = id;

                LevelGenerator.instance.changeValue(x, y, -1);
                createTetramino();
                return true;
            }
            else
            {
                if(tetramino!=null)
                Destroy(tetramino);
            }
        }
        return false;
    }

    /// <summary>
    /// Spawns the selected piece at the centre of the character's cell, without the half-cell foot
    /// offset used for particles, at z -0.51 so it draws in front. resetColliding gets (true,
    /// false) on spawn and (false, true) when the grow animation ends.
    /// </summary>
    void createTetramino()
    {
        if (SaveManager.instance.saveState.sound)
        {
            audioSource.PlayOneShot(tetraChangeCreateClip);
        }

        float tx = (int)transform.position.x + Mathf.Sign(transform.position.x) * 0.5f;
        float ty = (int)transform.position.y + Mathf.Sign(transform.position.y) * 0.5f;
        
        Vector3 position = new Vector3(tx, ty, -0.51f);

        tetramino = Instantiate(tetraminos[tetraminoID], position, Quaternion.identity);
        tetramino.GetComponentInChildren<TetranimoManager>().resetColliding(playerColor, true, false);

        StartCoroutine(ItetraminoIncreaseOrReduce(tetramino, true));
    }

    /// <summary>
    /// Grows a piece from zero to full size, or shrinks it from full size to zero, over 0.1 s with
    /// sqrt easing; a shrunk piece is destroyed. The start scale is forced first, so a shrink
    /// always begins at size one and drops any mirror. A piece destroyed elsewhere ends the loop
    /// through the null check.
    /// </summary>
    IEnumerator ItetraminoIncreaseOrReduce(GameObject tetramino, bool Increase)
    {
        if (Increase)
        {
            tetramino.transform.localScale = Vector3.zero;
        }
        else
        {
            tetramino.transform.localScale = Vector3.one;
        }
        float dTime = 0f;
        float animationTime = 0.1f;

        while (dTime < animationTime && tetramino != null)
        {
            float percent = Mathf.Sqrt(dTime / animationTime);

            if (Increase)
            {
                tetramino.transform.localScale = Vector3.one * percent;
            }
            else
            {
                tetramino.transform.localScale = Vector3.one - Vector3.one * percent;
            }
            yield return null;
            dTime += Time.deltaTime;
        }

        if (tetramino != null)
        {
            if (Increase)
            {
                tetramino.transform.localScale = Vector3.one;
                tetramino.GetComponentInChildren<TetranimoManager>().resetColliding(playerColor,false, true);
            }
            else
            {
                tetramino.transform.localScale = Vector3.zero;
                Destroy(tetramino);
            }
        }
    }

    /// <summary>
    /// Places the piece only when it is not colliding and its z scale is exactly 1. During a grow
    /// or shrink z is below 1, so a piece still animating is refused. Placing makes the piece's
    /// colliders solid, marks it placed, turns the character's own collider into a trigger,
    /// registers the piece with setInLevel and removes the character from playerCount. Every
    /// refusal plays the not-allowed clip and returns false.
    /// </summary>
    public bool validTransform()
    {
        if (tetramino.GetComponentInChildren<TetranimoManager>().isColliding == false)
        {
            if (tetramino.transform.localScale.z == 1f)
            {
                BoxCollider2D box = tetramino.GetComponentInChildren<BoxCollider2D>();
                if (box != null)
                {
                    box.isTrigger = false;
                }
                PolygonCollider2D poly = tetramino.GetComponentInChildren<PolygonCollider2D>();
                if (poly != null)
                {
                    poly.isTrigger = false;
                }
                tetramino.GetComponentInChildren<TetranimoManager>().isPlaced = true;
                GetComponent<BoxCollider2D>().isTrigger = true;
                tetramino.GetComponentInChildren<TetranimoManager>().setInLevel(playerColor);
                if (SaveManager.instance.saveState.sound)
                {
                    audioSource.PlayOneShot(tetraValidateClip);
                }
                GameManager.instance.playerCount--;
                SaveManager.instance.saveState.stats[4]++;
                
                TrophiesAchievementsManager.instance.unlockTrophiesAchievements(22);

                return true;
            }
        }
        if (SaveManager.instance.saveState.sound)
        {
            audioSource.PlayOneShot(tetraNotAllowClip);
        }
        return false;
    }

    /// <summary>
    /// Undoes a placed piece. It puts the character back into playerCount, removes the piece from
    /// the level, restores the character's cell and leaves piece mode. The shrink coroutine runs
    /// its first frame, Destroy then removes the piece at the end of this frame, and the
    /// coroutine's null check ends it.
    /// </summary>
    public void cancelTetra()
    {
        if (SaveManager.instance.saveState.sound)
        {
            audioSource.PlayOneShot(tetraDeleteClip);
        }
        GameManager.instance.playerCount++;
        
        StartCoroutine(ItetraminoIncreaseOrReduce(tetramino, false));
        isTetraminos = false;
        rotation = 0;
        tetramino.GetComponentInChildren<TetranimoManager>().removeInLevel();
        LevelGenerator.instance.changeValue(x, y, 1);
        Destroy(tetramino);
    }

    /// <summary>
    /// Keeps a single selection marker. An existing object tagged PlayerIndicator is removed with
    /// DestroyImmediate, so it is gone before the new one is made. The new marker is a child of the
    /// character, placed half a unit toward its feet: below it with normal gravity, above it when
    /// inverted.
    /// </summary>
    public void setIndicator()
    {
        if (playerIndicator != null)
        {
            GameObject previousIndicator = GameObject.FindGameObjectWithTag("PlayerIndicator");
            if (previousIndicator)
            {
                DestroyImmediate(previousIndicator);
            }

            indicator = Instantiate(playerIndicator, transform.position, Quaternion.identity, transform);
            if(indicator != null)
            {
                if (isGravityInversed)
                {
                    indicator.transform.position = new Vector3(transform.position.x, transform.position.y+0.5f, transform.position.z);
                }
                else
                {
                    indicator.transform.position = new Vector3(transform.position.x, transform.position.y - 0.5f, transform.position.z);
                }
                indicator.GetComponentInChildren<Animation>().Play("SelectionTetra");
            }
            else
            {
                Debug.Log("indicator is null");
            }
        }
    }


    /// <summary>
    /// After a 0.1 s pause, slides a marker's local y from 1.2 down to 0.8 over one second with
    /// sqrt easing; at a quarter of the time it is at 1.0. Setting GameManager.deleteIndicator ends
    /// the slide early. The flag is cleared at the start, so an older request does not cut a new
    /// slide short. The marker is destroyed at the end.
    /// </summary>
    IEnumerator moveIndicator(GameObject indicator)
    {
        GameManager.instance.deleteIndicator = false;

        float dTime = 0f;
        float animationTime = 1f;

        float ty = 1.2f;
       
        indicator.transform.localPosition = new Vector3(0, ty, -0.6f);

        yield return new WaitForSeconds(0.1f);
        while (dTime < animationTime && GameManager.instance.deleteIndicator==false)
        {
            float percent = dTime / animationTime;

            ty = 1.2f - ((0.4f*Mathf.Sqrt(percent)));

            if (indicator)
            {
                indicator.transform.localPosition = new Vector3(0, ty, -0.6f);
            }
            yield return null;
            dTime += Time.deltaTime;
        }
        Destroy(indicator.gameObject);
    }

    /// <summary>
    /// Waits frame by frame until the current step and fall finish, then continues the ice slide;
    /// xTarget is not read on that path.
    /// </summary>
    IEnumerator ImovePlayerForced()
    {
        do
        {
            yield return null;
        } while (isMoving);

        movePlayerForced(true, -1);
    }

    public void movePlayerForced(bool ice, int xTarget)
    {
        if (ice)
        {
            // Ice slide: keeps going the way lastDir points while the next cell is open, and a
            // wall ends the slide by clearing isOnIce.
            float dir = Mathf.Sign(lastDir) * 1f;

            if (!(LevelGenerator.instance.isCollision((int)(x + dir), y, false)))
            {
                move(dir);
            }
            else
            {
                isOnIce = false;
            }
        }
        else
        {
            // When a moving character wakes this one, it is pushed toward the mover's previous
            // column. Only the sign of dir matters to move(). If it is blocked, it tries a jump,
            // then the opposite side, then a jump that way. Up is y - gravity, as in moveCoroutine.
            int dir = xTarget - x;
            int gravity = isGravityInversed ? -1 : 1;
            
            if (!(LevelGenerator.instance.isCollision(x + dir, y, false)))
            {
                move(dir);
            }
            else if(!(LevelGenerator.instance.isCollision(x + dir, y-gravity, true) || LevelGenerator.instance.isCollision(x, y-gravity, true)))
            {
                // jump() reads lastDir, so the direction is stored before calling it.
                lastDir = dir;
                jump();
            }
            else if(!(LevelGenerator.instance.isCollision(x - dir, y, false)))
            {
                move(-dir);
            }
            else if (!(LevelGenerator.instance.isCollision(x - dir, y - gravity, true) || LevelGenerator.instance.isCollision(x, y - gravity, true)))
            {
                lastDir = -dir;
                jump();
            }
        }
    }

    /// <summary>
    /// Ends this character by replacing it with a solo piece in its colour, turned upside down
    /// under inverted gravity, with an explosion. Setting isTetraminos and isDead blocks move,
    /// jump, rotate, invert and piece changes from then on. The collider becomes a trigger, the
    /// character leaves playerCount, and its cell is set to 99 with setValue instead of being
    /// marked with changeValue. nextPlayer runs 0.6 s later.
    /// </summary>
    public void transformToSoloTetramino(bool burned = false)
    {
        SaveManager.instance.saveState.stats[7]++;

        if(GameManager.instance.levelID < 25)
        {
            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(23);
        }


        float tx = (int)transform.position.x + Mathf.Sign(transform.position.x) * 0.5f;
        float ty = (int)transform.position.y + Mathf.Sign(transform.position.y) * 0.5f;

        Vector3 position = new Vector3(tx, ty, -0.51f);

        if (isGravityInversed)
        {
            tetramino = Instantiate(tetraminoSolo, position, Quaternion.Euler(new Vector3(0f, 0f, 180f)));
        }
        else
        {
            tetramino = Instantiate(tetraminoSolo, position, Quaternion.identity);
        }
        tetramino.GetComponentInChildren<SkinnedMeshRenderer>().material.color = playerColor;

        GameObject EP = Instantiate(explosionParticle, position, Quaternion.identity);
        Destroy(EP, 2f);



        isTetraminos = true;
        isDead = true;
        isBurned = burned;

        GetComponent<BoxCollider2D>().isTrigger = true;

        if (SaveManager.instance.saveState.sound)
        {
            audioSource.PlayOneShot(tetraChangeCreateClip);
        }
        GameManager.instance.playerCount--;

        GameManager.instance.updatenextplayerUI();

        LevelGenerator.instance.setValue(x, y, 99);

        Invoke("nextPlayer", 0.6f);
    }

    /// <summary>
    /// Reacts to whatever the character enters, chosen by tag. Nothing happens in the Intro scene
    /// or after a win.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D col)
    {
        if (SceneManager.GetActiveScene() == SceneManager.GetSceneByName("Intro"))
        {
            return;
        }

        if (GameManager.instance.win)
        {
            return;
        }

        if (col.gameObject.tag == "Star")
        {
            // Star pickup: a particle burst plus the pickup clip. Its collider is disabled at once
            // so it cannot be taken twice during the 1.5 s it stays for the clip. Under inverted
            // gravity the star turns 180 degrees to match the flipped character.
            GameObject star = Instantiate(smallStarsParticle, col.gameObject.transform.position, Quaternion.Euler(new Vector3(0f, 90f, 0f)));
            if (isGravityInversed)
            {
                col.transform.Rotate(new Vector3(0f, 0f, 180f));
            }
            col.GetComponentInChildren<Animation>().Play("Etoile_Prise");
            col.GetComponentInChildren<Collider2D>().enabled = false;
            Destroy(star, 1f);
            Destroy(col.gameObject, 1.5f);

            GameManager.instance.Star();
        }
        else if (col.gameObject.tag == "Trophy")
        {
            // A trophy is collected like a star and also counts as one through GameManager.Star().
            GameObject trophy = Instantiate(smallTrophyParticle, col.gameObject.transform.position, Quaternion.Euler(new Vector3(0f, 90f, 0f)));
            if (isGravityInversed)
            {
                col.transform.Rotate(new Vector3(0f, 0f, 180f));
            }
            col.GetComponentInChildren<Animation>().Play("Bonus_Picked");
            col.GetComponentInChildren<Collider2D>().enabled = false;
            Destroy(trophy, 1f);
            Destroy(col.gameObject, 1.5f);

            TrophiesAchievementsManager.instance.unlockTrophiesAchievements(12);

            GameManager.instance.Star();
        }
        else if (col.gameObject.tag == "Trees")
        {
            if (Random.Range(0f, 1f) < 0.5f)
            {
                col.GetComponentInChildren<Animation>().Play("Tetra_Passe");
            }
        }
        else if (col.gameObject.tag == "Bomb")
        {
            Destroy(col.gameObject);
            GameManager.instance.bomb();
        }
        else if (col.gameObject.tag == "GravityInverse")
        {
            if (SaveManager.instance.saveState.sound)
            {
                audioSource.PlayOneShot(tetraGravityClip);
            }

            inverseGravity();
        }
        else if (col.gameObject.tag == "GravityInverseALL")
        {
            if (SaveManager.instance.saveState.sound)
            {
                audioSource.PlayOneShot(tetraGravityClip);
            }
            GameManager.instance.inverseGarvityForAll();
        }
        else if (col.gameObject.tag == "Player")
        {
            // Only the moving character wakes the one it runs into and pushes it toward previousX,
            // the column the mover just left. The standing one gets the same event and ignores it.
            if (isMoving == true)
            {
                col.GetComponent<PlayerManager>().wakeUp(true);
                col.GetComponent<PlayerManager>().movePlayerForced(false, previousX);
            }
        }
        else if (col.gameObject.tag == "Fire")
        {
            transformToSoloTetramino(true);
        }
        else if (col.gameObject.tag == "Ice")
        {
            // Ice counts only when touched while standing, and the slide continues once the
            // current movement ends.
            if (isOnFloor)
            {
                isOnIce = true;
                StartCoroutine("ImovePlayerForced");
            }
        }

    }

    /// <summary>
    /// Flips this character's gravity and its y scale, then spawns a particle pointing the new way.
    /// tryFall then starts a fall in that direction, except for the current player standing on the
    /// floor.
    /// </summary>
    public void inverseGravity()
    {
        isGravityInversed = !isGravityInversed;

        transform.localScale = new Vector3(transform.localScale.x, -transform.localScale.y, transform.localScale.z);

        Quaternion OrientationParticle;

        if (isGravityInversed)
        {
            OrientationParticle = Quaternion.Euler(new Vector3(-90f, 0, 0));
        }
        else
        {
            OrientationParticle = Quaternion.Euler(new Vector3(90f, 0, 0));
        }

        GameObject GP = Instantiate(gravityParticle, transform.position, OrientationParticle);
        Destroy(GP, 1f);

        tryFall();
    }

    /// <summary>
    /// Clicking the character selects it unless the pointer is over a UI element, so a click on a
    /// UI button does not also select whatever lies behind it.
    /// </summary>
    private void OnMouseOver()
    {
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            selectThisPlayer();
        }
    }

    public void selectThisPlayer()
    {
        if (isTetraminos == false && isWokenUp && !GameManager.instance.isBombUI)
        {
            // Switching characters abandons the current character's unplaced piece first, as Cancel
            // does: its controls are turned back and its grid cell is restored.
            if (GameManager.instance.currentPlayer.GetComponent<PlayerManager>().isTetraminos)
            {
                GameManager.instance.cancelTetra();
            }
            GameManager.instance.setPlayer(playerID, true);
        }
    }
}
