/*
 * Plays levels of the Main scene end to end. Level starts the game on a chosen level from a
 * prepared save. Each test then feeds input through Game.Play and timed commands through Game.Do,
 * and checks the board, characters, camera, UI and save. P reads a character's PlayerManager by
 * its index in GameManager.instance.players, the same index that currentPlayerID reports. Saved
 * reads the save back from PlayerPrefs. Calling Level again inside a test loads a new level, and
 * later P calls and GameManager.instance refer to that one.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The Main scene: the program started on a level of a prepared save and played with the input a
// player gives.
public class LevelTests
{
    /// <summary>
    /// Sets the save fields every level test shares: a name, an id of eight digits followed by that
    /// name, and loadedLevel equal to maxLevel. The requested level is therefore both the one
    /// opened and the furthest reached, so a win on level 1 shows as maxLevel going from 1 to 2.
    /// </summary>
    static void Level(int id, Action<SaveState> edit = null)
    {
        Game.Start(3, s =>
        {
            s.name = "Ann";
            s.randomId = "00000001Ann";
            s.loadedLevel = id;
            s.maxLevel = id;
            // Runs after the defaults, so an edit can override them or add fields such as stats or
            // controleMode; null leaves the defaults alone.
            edit?.Invoke(s);
        });
    }

    /// <summary>
    /// A dead character stays in the list, so P(1) can still be read after character 1 has died.
    /// </summary>
    static PlayerManager P(int id)
    {
        return GameManager.instance.players[id].GetComponent<PlayerManager>();
    }

    /// <summary>
    /// Reads the serialized copy under the "save" key rather than SaveManager's live state, so
    /// checks through it pass only once the game has written the save out.
    /// </summary>
    static SaveState Saved()
    {
        return PlayerPrefs.GetString("save").deserialize<SaveState>();
    }

    [Fact]
    public void LevelLoadsFromTheFileWithHudCameraAndBackground()
    {
        Level(10);
        // The dump lists the grid rows top to bottom, then one line per character: index, letter,
        // cell as x,y, and "selected" on the current one. Here the two Y characters stand at cells
        // 1,2 and 2,2 of the third row, with 0 selected.
        Assert.StartsWith("#########\n#.......#\n#YY...t.#\n####.####\n####*####\n####.E###\n####.####\n#########\n0 Y 1,2 selected\n1 Y 2,2\n", MainScene.Show());
        // Levels run eight per world, so level 10 is the second of world 2 and reads "2 - 2". In
        // the same way level 2 shows "1 - 2", and the first button of world 2 opens level 9.
        Assert.Equal("2 - 2", Game.Find("LevelName").GetComponent<Text>().text);
        // A cell maps to the centre of its square, with y growing downward: cell 1,2 gives (1.5,
        // -2.5), and cell 4,5 later gives (4.5, -5.5).
        Assert.Equal(new Vector3(1.5f, -2.5f, 0), P(0).transform.position);
        Assert.Equal(2, GameManager.instance.playerCount);
        Transform camera = Camera.main.transform;
        Vector3 exit = GameObject.FindGameObjectWithTag("Exit").transform.position;
        // The camera opens on the exit, which is at cell 5,5 of the dump, so y is -5.5.
        Assert.Equal(new Vector2(exit.x, exit.y), new Vector2(camera.position.x, camera.position.y));
        Transform cube = Game.Find("BGCubes").transform.GetChild(0);
        float height = cube.localScale.y;
        Game.Do("wait 3");
        // After three seconds the camera has moved more than one unit up, toward the characters at
        // y -2.5, while the sixteen background cubes change height.
        Assert.True(camera.position.y > exit.y + 1);
        Assert.NotEqual(height, cube.localScale.y);
        Assert.Equal(16, Game.Find("BGCubes").transform.childCount);
    }

    [Fact]
    public void MovesAndFallsAndAFallOfFourRowsMakesABlock()
    {
        Level(10);
        // Character 1 walks to column 4 and drops from row 2 to row 6, a fall of four rows. It
        // dies there and its cell becomes solid, so the fall leaves a block.
        Game.Play("HSRRW");
        Assert.True(P(1).isDead);
        Assert.Equal(new Vector2(4, 6), new Vector2(P(1).x, P(1).y));
        Assert.True(LevelGenerator.instance.isCollision(4, 6, true));
        // With character 1 dead, control falls back to character 0.
        Assert.Same(GameManager.instance.players[0], GameManager.instance.currentPlayer);
        Game.Play("RRR");
        Assert.False(P(0).isDead);
        // Character 0 then drops from row 2 onto that block, landing at row 5. The fall is three
        // rows, so it lives, and its centre is (4.5, -5.5).
        Assert.Equal(new Vector3(4.5f, -5.5f, 0), P(0).transform.position);
        Game.Play("R");
        // One step right reaches the exit at 5,5 and wins the level.
        Assert.True(GameManager.instance.win);

        // A jump zooms the camera out and back in with no sudden step.
        Level(1);
        Game.Play("HRR");
        Game.Do("press Jump");
        float last = Camera.main.fieldOfView, widest = last;
        // Twenty samples taken 0.01 s apart cover the start of the jump. No sample may differ from
        // the one before by 2 degrees or more, and the widest must pass 73.
        for (int i = 0; i < 20; i++)
        {
            Game.Do("wait 0.01");
            Assert.True(Math.Abs(Camera.main.fieldOfView - last) < 2);
            last = Camera.main.fieldOfView;
            widest = Math.Max(widest, last);
        }
        Assert.True(widest > 73);
    }

    [Fact]
    public void SwitchByKeysByClickingACharacterOrTheExit()
    {
        Level(5);
        Game.Play("HS");
        Assert.Equal(1, GameManager.instance.currentPlayerID);
        // The selection marker is reparented to the chosen character's transform, so its parent
        // shows who is selected.
        Assert.Same(P(1).transform, GameObject.FindGameObjectWithTag("PlayerIndicator").transform.parent);
        Game.Play("s");
        Assert.Equal(0, GameManager.instance.currentPlayerID);
        // Unity names instantiated objects with a "(Clone)" suffix, so taps name level objects
        // that way. Tapping Y's clone selects 1, and tapping the exit selects 0.
        Game.Do("tap TetraY(Clone)");
        Assert.Equal(1, GameManager.instance.currentPlayerID);
        Game.Do("tap Exit(Clone)");
        Assert.Equal(0, GameManager.instance.currentPlayerID);
        Assert.Equal(2, P(0).uniqueTypeID);
    }

    [Fact]
    public void SwitchingWhileABlockIsPlacedDropsItFirst()
    {
        // Tapping another character: K's piece is dropped, its controls turned back.
        Level(5);
        Game.Play("HT");
        Game.Do("tap TetraY(Clone)");
        Assert.Equal(1, GameManager.instance.currentPlayerID);
        Assert.False(P(0).isTetraminos);
        Assert.True(Game.Shown("PlayerUI") && !Game.Shown("TetraUI"));
        // Cell 1,5 now collides, because the dropped piece stayed on the board as a block.
        Assert.True(LevelGenerator.instance.isCollision(1, 5, false));

        // Tapping the exit: Y's piece is dropped, then K is picked; Y can be picked again.
        Level(5);
        Game.Play("HST");
        Game.Do("tap Exit(Clone)");
        Assert.Equal(0, GameManager.instance.currentPlayerID);
        Assert.False(P(1).isTetraminos);
        Assert.True(Game.Shown("PlayerUI") && !Game.Shown("TetraUI"));
        // Y's piece leaves cell 5,5 solid before K is chosen.
        Assert.True(LevelGenerator.instance.isCollision(5, 5, false));
        Game.Do("tap TetraY(Clone)");
        Assert.Equal(1, GameManager.instance.currentPlayerID);
    }

    [Fact]
    public void TransformPickRotateMirrorThenValidateOnlyOnFreeCells()
    {
        Level(9);
        Game.Play("HT");
        Assert.True(P(0).isTetraminos);
        Assert.True(Game.Shown("ShapeI") && Game.Shown("ShapeL") && !Game.Shown("ShapeO") && Game.Shown("TetraUI"));
        Game.Play("C");
        Assert.False(P(0).isTetraminos);
        // This input ends piece mode at once and still leaves cell 4,5 solid.
        Assert.True(LevelGenerator.instance.isCollision(4, 5, false));
        Game.Play("T");
        Game.Do("click ShapeL\nwait 0.5");
        Game.Play("MV");
        // After L is chosen and this input is given, the piece is still active and character 0 is
        // still current, so this validation did not drop it.
        Assert.True(P(0).isTetraminos);
        Assert.Same(GameManager.instance.players[0], GameManager.instance.currentPlayer);
        Game.Play(">V");
        Assert.Equal(1, GameManager.instance.currentPlayerID);
        foreach (Vector2 c in new[] { new Vector2(4, 5), new Vector2(4, 4), new Vector2(5, 5), new Vector2(6, 5) })
            Assert.True(LevelGenerator.instance.isCollision((int)c.x, (int)c.y, true));
        Assert.False(LevelGenerator.instance.isCollision(4, 3, false));

        // From level 8 on every level rotates, from 9 on every level mirrors, as the scene's buttons do.
        // A piece bombed while still turning and flipping leaves both moves working for the next one.
        Level(12);
        Game.Play("HSRTVRRRRRRLT");
        Game.Do("press RotationLeft\npress Mirror\npress ValidTransformation\npress CancelTetra\npress Switch\npress ValidTransformation\nwait 1");
        Assert.False(P(0).isTetraminos);
        Game.Play("T<M");
        // One left turn gives 90 degrees about z and the mirror sets localScale.y to -1, so both
        // moves still act on the new piece.
        Assert.Equal(90, Mathf.Round(P(0).tetramino.transform.eulerAngles.z));
        Assert.Equal(-1, P(0).tetramino.transform.localScale.y);
    }

    [Fact]
    public void ABombDeletesAPlacedBlockAndWhoStoodOnItFalls()
    {
        Level(12);
        Game.Play("HSRTV");
        // The bomb button is off while bombCount is 0. The six moves that follow raise the count
        // to 1 and turn the button on.
        Assert.False(Game.Find("Bomb").GetComponent<Button>().interactable);
        Game.Play("RRRRRR");
        Assert.Equal(1, GameManager.instance.bombCount);
        Assert.True(Game.Find("Bomb").GetComponent<Button>().interactable);
        Game.Play("LB");
        // Opening the bomb mode leaves character 1 current.
        Assert.True(GameManager.instance.isBombUI && Game.Shown("BombUI"));
        Assert.Equal(1, GameManager.instance.currentPlayerID);
        Game.Play("V");
        Assert.False(P(1).isTetraminos);
        Assert.Equal(0, GameManager.instance.bombCount);
        Assert.False(LevelGenerator.instance.isCollision(5, 4, false));
        // The bomb uses up the only bomb, clears cell 5,4 and takes character 1 out of piece mode.
        // Character 0 ends at 6,4.
        Assert.Equal(new Vector2(6, 4), new Vector2(P(0).x, P(0).y));

        // Y is back in its cell: walking off leaves it free, not a hidden wall.
        Game.Play("R");
        Assert.Equal(new Vector2(4, 4), new Vector2(P(1).x, P(1).y));
        Assert.False(LevelGenerator.instance.isCollision(3, 4, false));
    }

    [Fact]
    public void LevelOneStarsBonusTrophyWinScreenAndSubmitToTheNextLevel()
    {
        Level(1);
        Assert.DoesNotContain("$", MainScene.Show());
        Game.Play("HRRJJR");
        Assert.True(Game.Shown("StarUI2") && !Game.Shown("StarUI3"));
        // The $ cell appears beside Y only after this input; the fresh board checked above had
        // none.
        Assert.Contains("#.....Y$.#", MainScene.Show());
        Game.Play("RR");
        Assert.True(Game.Find("StarUI3").activeSelf);
        Game.Do("wait 2");
        // Two seconds after the win, the screen offers Next and Menu. NextMenuButton is kept for
        // the end of a world, as level 8 shows below.
        Assert.True(Game.Shown("MenuUI") && Game.Shown("NextButton") && Game.Shown("MenuButton") && !Game.Shown("NextMenuButton"));
        Assert.True(Game.Shown("Score3DDemo"));
        // The level is saved as 4, one more than the three star icons; the menu draws a level
        // saved with 4 as a cup (Level1Cup in MenuTests).
        Assert.Equal(4, Saved().starLevel[1]);
        Assert.Equal(2, Saved().maxLevel);
        Assert.True(Saved().trophiesAchievements[12]);
        Game.Do("press Submit\nwait 1");
        // Submit loads level 2, named "1 - 2".
        Assert.Equal(2, GameManager.instance.levelID);
        Assert.Equal("1 - 2", Game.Find("LevelName").GetComponent<Text>().text);
    }

    [Fact]
    public void ANewlyFinishedWorldShowsTheMenuInsteadOfNext()
    {
        Level(8);
        Game.Play("HSTS<VRRJRJJR");
        Game.Do("wait 2");
        // Level 8 closes world 1, so its win screen shows only NextMenuButton, maxLevel becomes 9,
        // and Submit loads the Menu scene.
        Assert.True(Game.Shown("NextMenuButton") && !Game.Shown("NextButton") && !Game.Shown("MenuButton"));
        Assert.Equal(9, Saved().maxLevel);
        Game.Do("press Submit\nwait 1");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void WithNoCharacterLeftTheLevelIsLostAndRestartReplaysIt()
    {
        Level(7);
        Game.Play("HSTVJTV");
        Assert.True(GameManager.instance.lose);
        Assert.True(Game.Shown("FondUI3DLoseDemo") && Game.Shown("LoseText3DDemo_en") && Game.Shown("NextMenuButton") && !Game.Shown("NextButton"));
        GameManager lost = GameManager.instance;
        Game.Do("press Restart\nwait 1");
        // Restart replaces the GameManager with a new instance on the same level, with lose
        // cleared.
        Assert.NotSame(lost, GameManager.instance);
        Assert.Equal(7, GameManager.instance.levelID);
        Assert.False(GameManager.instance.lose);
    }

    [Fact]
    public void HoldingRestartFillsTheBarAndReloadsMenuKeyLeaves()
    {
        Level(1);
        Image bar = Game.Find("RetryFill").GetComponent<Image>();
        Game.Do("hold Restart 0.2");
        // After 0.2 s of holding, the bar is between 0.5 and 0.7, so it fills in roughly 0.3 to
        // 0.4 s. Letting go before it is full empties it again.
        Assert.InRange(bar.fillAmount, 0.5f, 0.7f);
        Game.Do("wait 0.3");
        Assert.Equal(0, bar.fillAmount);
        GameManager first = GameManager.instance;
        Game.Do("hold Restart 0.7\nwait 0.5");
        // A 0.7 s hold fills the bar, reloads the level with a new GameManager and raises stats[9]
        // above 0.
        Assert.NotSame(first, GameManager.instance);
        Assert.True(SaveManager.instance.saveState.stats[9] > 0);
        Game.Do("press Menu\nwait 1");
        // The Menu key returns to the menu with level selection open.
        Assert.True(Game.Find("LevelSelectionPanel").activeSelf);
    }

    [Fact]
    public void AHintShowsAnyActionClosesItExplicationsReopensItLastOneToo()
    {
        Level(1);
        Assert.True(Game.Shown("Hint1(Clone)") && Game.Shown("HintButton"));
        Assert.Equal(TranslationContent.instance.getTranslation(10), Game.Find("HintText10").GetComponent<Text>().text);
        Game.Play("J");
        Assert.False(Game.Shown("Hint1(Clone)"));
        // The first action both closes the hint and takes effect: P(0) is at row 4 afterwards.
        Assert.Equal(4, P(0).y);
        Game.Play("H");
        Assert.True(Game.Shown("Hint1(Clone)"));

        Level(16);
        Assert.True(Game.Shown("Hint16(Clone)"));
        // Level 16 has its own hint, which uses translation entry 37.
        Assert.Equal(TranslationContent.instance.getTranslation(37), Game.Find("HintText37").GetComponent<Text>().text);
    }

    [Fact]
    public void SwipesAndOnScreenDirectionsOfBothControlModes()
    {
        Level(1);
        Game.Play("H");
        // With the default controleMode of 1, the direction buttons show and the joystick is
        // hidden.
        Assert.True(Game.Shown("DirectionButtons") && !Game.Shown("Joystick"));
        Game.Do("click Right\nwait 1\nswipe 100 0\nwait 1\nswipe 0 100\nwait 1");
        Assert.Equal(new Vector2(4, 3), new Vector2(P(0).x, P(0).y));

        Level(9);
        Game.Play("HT");
        Game.Do("swipe 100 0\nwait 1\nswipe 0 100\nwait 1");
        // In piece mode the same two swipes turn and mirror the piece, giving 270 degrees about z
        // and localScale.y of -1.
        Assert.Equal(270, Mathf.Round(P(0).tetramino.transform.eulerAngles.z));
        Assert.Equal(-1, P(0).tetramino.transform.localScale.y);

        Level(1, s => s.controleMode = 0);
        Game.Play("H");
        Assert.True(Game.Shown("Joystick") && !Game.Shown("DirectionButtons"));
        Game.Do("click JoystickRight\nwait 1");
        // With controleMode 0, one joystick press moves character 0 to x 2.
        Assert.Equal(2, P(0).x);
    }

    [Fact]
    public void TrophyPopupsShowOnceInTurnAndAreSaved()
    {
        // The 1000th move, then the first block: two trophies, their popups in turn.
        Level(4, s => s.stats[1] = 999);
        Game.Play("Hs");
        Game.Do("axis Horizontal 1 0.02\nwait 1\npress Transform\nwait 0.5\npress ValidTransformation\nwait 0.5");
        Assert.True(Game.Shown("TrophyPopup"));
        // The 1000th move (stats[1] goes up from 999; it is the move count on the statistics
        // panel) earns the first trophy. Its popup shows text 130, and two seconds later the block
        // trophy's text 132 takes its place.
        Assert.Equal(TranslationContent.instance.getTranslation(130), Game.Text("TrophyPopupText"));
        Game.Do("wait 2");
        Assert.Equal(TranslationContent.instance.getTranslation(132), Game.Text("TrophyPopupText"));
        Assert.True(SaveManager.instance.saveState.trophiesAchievements[20] && SaveManager.instance.saveState.trophiesAchievements[22]);
        Game.Do("wait 3");
        Assert.False(Game.Shown("TrophyPopup"));
        Game.Play("STV");
        // A second block raises tetraCount to 2 but earns nothing new, so no popup comes back.
        Assert.Equal(2, GameManager.instance.tetraCount);
        Assert.False(Game.Shown("TrophyPopup"));
    }

    [Fact]
    public void MusicCrossfadesToTheWorldTrackAndBackToTheMenu()
    {
        Game.Start(2, s => { s.name = "Ann"; s.randomId = "00000001Ann"; s.currentWorld = 2; s.maxLevel = 9; });
        Game.Do("click PlayButton\nclick Level1Button\nwait 2.5");
        // The first button of world 2 opens level 9. After 2.5 s the world 2 track plays at the
        // saved music volume, and pressing Menu brings the menu theme back.
        Assert.Equal(9, GameManager.instance.levelID);
        Assert.Equal("World2", Game.Playing().clip.name);
        Assert.Equal(SaveManager.instance.saveState.musicVol, Game.Playing().volume);
        Game.Do("press Menu\nwait 2.5");
        Assert.Equal("MenuTheme", Game.Playing().clip.name);
    }

    [Fact]
    public void LavaBurnsIceSlidesInvertersFlipAMoverWakesASleeper()
    {
        Level(13);
        Game.Play("HsRR");
        // Character 2 burns and dies on lava, leaving cell 5,3 solid, and the lava texture offset
        // scrolls.
        Assert.True(P(2).isBurned && P(2).isDead);
        Assert.True(LevelGenerator.instance.isCollision(5, 3, true));
        Assert.True(GameManager.instance.laveMat.mainTextureOffset.x > 0);

        Level(14);
        Game.Play("HLLW");
        // On level 14 this input ends with character 0 at x 2.
        Assert.Equal(2, P(0).x);

        Level(16);
        Game.Play("HSRJR");
        Assert.True(P(1).isGravityInversed);
        // Crossing an inverter flips character 1's gravity and leaves it at row 1. After the next
        // step character 1 is upright again and character 0 is inversed at 10,1.
        Assert.Equal(1, P(1).y);
        Game.Play("R");
        Assert.False(P(1).isGravityInversed);
        Assert.True(P(0).isGravityInversed);
        Assert.Equal(new Vector2(10, 1), new Vector2(P(0).x, P(0).y));

        Level(11);
        // The sleeper shows as k in the board dump. Waking it makes it a second character, which
        // the switch input can then select.
        Assert.Contains("###k.*.E.#", MainScene.Show());
        Game.Play("HRR");
        Assert.True(P(1).isWokenUp);
        Assert.Equal(2, GameManager.instance.playerCount);
        Assert.Equal(4, P(1).x);
        Game.Play("S");
        Assert.Equal(1, GameManager.instance.currentPlayerID);
    }

    [Fact]
    public void SmallScriptsOfTheLevelScene()
    {
        Level(8);
        ParticleSystem portal = GameObject.FindGameObjectWithTag("Exit").GetComponentInChildren<ParticleSystem>();
        Assert.True(portal.isPlaying);
        Game.Play("HS");
        // The exit's particles stop after this input.
        Assert.False(portal.isPlaying);
        Color world = LevelGenerator.instance.worldColor[0];
        // The level name takes the first world colour at full alpha, and the LevelColor panel
        // takes the first background colour at alpha 0.3.
        Assert.Equal(new Color(world.r, world.g, world.b, 1), Game.Find("LevelName").GetComponent<Text>().color);
        Color bg = LevelGenerator.instance.worldColorBG[0];
        Assert.Equal(new Color(bg.r, bg.g, bg.b, 0.3f), Game.Find("LevelColor").GetComponent<Image>().color);
        Assert.True(!Game.Find("BombGamepadIcon").GetComponent<Image>().enabled && !Game.Shown("BombKey"));
        Assert.False(Game.Shown("KeyboardHelp") || Game.Shown("RetryKey"));

        Game.Play("T");
        // Level 8 rotates but does not mirror: RotateLeft is tinted (255, 64, 64) and enabled,
        // while Mirror stays white, disabled and without a label.
        Assert.Equal((Color)new Color32(255, 64, 64, 255), Game.Find("RotateLeft").GetComponent<Image>().color);
        Assert.True(Game.Find("RotateLeft").GetComponent<Button>().interactable);
        Assert.Equal(Color.white, Game.Find("Mirror").GetComponent<Image>().color);
        Assert.False(Game.Find("Mirror").GetComponent<Button>().interactable);
        Assert.Equal("", Game.Find("MirrorText").GetComponent<Text>().text);
    }
}
