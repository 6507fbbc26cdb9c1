using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The Main scene (jobs 15-28 on the level side, 30 for its small scripts, issue 8's win screen and
// last hint): the program started on a level of a prepared save and played with the input a player gives.
public class LevelTests
{
    static void Level(int id, Action<SaveState> edit = null)
    {
        Game.Start(3, s =>
        {
            s.name = "Ann";
            s.randomId = "00000001Ann";
            s.loadedLevel = id;
            s.maxLevel = id;
            edit?.Invoke(s);
        });
    }

    // One key at a time, each given the time a move, a jump or a 4-row fall takes: R/L the
    // Horizontal axis for a frame, J Jump, S Switch, s SwitchInverse, T Transform,
    // V ValidTransformation, C Cancel, B CancelTetra, M Mirror, < RotationLeft, > RotationRight,
    // H Explications (the first key of a level closes its hint), W a longer wait (ice).
    static void Play(string keys)
    {
        foreach (char k in keys)
        {
            if (k == 'R' || k == 'L')
            {
                Host.SetAxis("Horizontal", k == 'R' ? 1 : -1);
                Host.Step();
                Host.SetAxis("Horizontal", 0);
            }
            else if (k != 'W')
                Host.PressButton(k switch { 'J' => "Jump", 'S' => "Switch", 's' => "SwitchInverse", 'T' => "Transform", 'V' => "ValidTransformation",
                    'C' => "Cancel", 'B' => "CancelTetra", 'M' => "Mirror", '<' => "RotationLeft", '>' => "RotationRight", _ => "Explications" });
            Host.Wait(k == 'W' ? 2f : 1.6f);
        }
    }

    static PlayerManager P(int id)
    {
        return GameManager.instance.players[id].GetComponent<PlayerManager>();
    }

    static bool Shown(string name)
    {
        return Game.Find(name).activeInHierarchy;
    }

    static void Tap(Vector3 position)
    {
        Host.SetMouse(position, true);
        Host.Step();
        Host.SetMouse(position, false);
        Host.Step();
    }

    static SaveState Saved()
    {
        return PlayerPrefs.GetString("save").deserialize<SaveState>();
    }

    [Fact]
    public void LevelLoadsFromTheFileWithHudCameraAndBackground()
    {
        Level(10);
        Assert.StartsWith("#########\n#.......#\n#YY...t.#\n####.####\n####*####\n####.E###\n####.####\n#########\n0 Y 1,2 selected\n1 Y 2,2\n", MainScene.Show());
        Assert.Equal("2 - 2", Game.Find("LevelName").GetComponent<Text>().text);
        Assert.Equal(new Vector3(1.5f, -2.5f, 0), P(0).transform.position);
        Assert.Equal(2, GameManager.instance.playerCount);
        Transform camera = Camera.main.transform;
        Vector3 exit = GameObject.FindGameObjectWithTag("Exit").transform.position;
        Assert.Equal(new Vector2(exit.x, exit.y), new Vector2(camera.position.x, camera.position.y));
        Transform cube = Game.Find("BGCubes").transform.GetChild(0);
        float height = cube.localScale.y;
        Host.Wait(3);
        Assert.True(camera.position.y > exit.y + 1);
        Assert.NotEqual(height, cube.localScale.y);
        Assert.Equal(16, Game.Find("BGCubes").transform.childCount);
    }

    [Fact]
    public void MovesAndFallsAndAFallOfFourRowsMakesABlock()
    {
        Level(10);
        Play("HSRRW");
        Assert.True(P(1).isDead);
        Assert.Equal(new Vector2(4, 6), new Vector2(P(1).x, P(1).y));
        Assert.True(LevelGenerator.instance.isCollision(4, 6, true));
        Assert.Same(GameManager.instance.players[0], GameManager.instance.currentPlayer);
        Play("RRR");
        Assert.False(P(0).isDead);
        Assert.Equal(new Vector3(4.5f, -5.5f, 0), P(0).transform.position);
        Play("R");
        Assert.True(GameManager.instance.win);
    }

    [Fact]
    public void SwitchByKeysByClickingACharacterOrTheExit()
    {
        Level(2);
        Play("HS");
        Assert.Equal(1, GameManager.instance.currentPlayerID);
        Assert.Same(P(1).transform, GameObject.FindGameObjectWithTag("PlayerIndicator").transform.parent);
        Play("s");
        Assert.Equal(0, GameManager.instance.currentPlayerID);
        Tap(P(1).transform.position);
        Assert.Equal(1, GameManager.instance.currentPlayerID);

        Level(5);
        Play("HS");
        Assert.Equal(1, GameManager.instance.currentPlayerID);
        Tap(GameObject.FindGameObjectWithTag("Exit").transform.position);
        Assert.Equal(0, GameManager.instance.currentPlayerID);
        Assert.Equal(2, P(0).uniqueTypeID);
    }

    [Fact]
    public void TransformPickRotateMirrorThenValidateOnlyOnFreeCells()
    {
        Level(9);
        Play("HT");
        Assert.True(P(0).isTetraminos);
        Assert.True(Shown("ShapeI") && Shown("ShapeL") && !Shown("ShapeO") && Shown("TetraUI"));
        Play("C");
        Assert.False(P(0).isTetraminos);
        Assert.True(LevelGenerator.instance.isCollision(4, 5, false));
        Play("T");
        Game.Click("ShapeL");
        Host.Wait(0.5f);
        Play("MV");
        Assert.True(P(0).isTetraminos);
        Assert.Same(GameManager.instance.players[0], GameManager.instance.currentPlayer);
        Play(">V");
        Assert.Equal(1, GameManager.instance.currentPlayerID);
        foreach (Vector2 c in new[] { new Vector2(4, 5), new Vector2(4, 4), new Vector2(5, 5), new Vector2(6, 5) })
            Assert.True(LevelGenerator.instance.isCollision((int)c.x, (int)c.y, true));
        Assert.False(LevelGenerator.instance.isCollision(4, 3, false));
    }

    [Fact]
    public void ABombDeletesAPlacedBlockAndWhoStoodOnItFalls()
    {
        Level(12);
        Play("HSRTV");
        Assert.False(Game.Find("Bomb").GetComponent<Button>().interactable);
        Play("RRRRRR");
        Assert.Equal(1, GameManager.instance.bombCount);
        Assert.True(Game.Find("Bomb").GetComponent<Button>().interactable);
        Play("LB");
        Assert.True(GameManager.instance.isBombUI && Shown("BombUI"));
        Assert.Equal(1, GameManager.instance.currentPlayerID);
        Play("V");
        Assert.False(P(1).isTetraminos);
        Assert.Equal(0, GameManager.instance.bombCount);
        Assert.False(LevelGenerator.instance.isCollision(5, 4, false));
        Assert.Equal(new Vector2(6, 4), new Vector2(P(0).x, P(0).y));
    }

    [Fact]
    public void LevelOneStarsBonusTrophyWinScreenAndSubmitToTheNextLevel()
    {
        Level(1);
        Assert.DoesNotContain("$", MainScene.Show());
        Play("HRRJJR");
        Assert.True(Shown("StarUI2") && !Shown("StarUI3"));
        Assert.Contains("#.....Y$.#", MainScene.Show());
        Play("RR");
        Assert.True(GameManager.instance.win && Game.Find("StarUI3").activeSelf);
        Host.Wait(2);
        Assert.True(Shown("MenuUI") && Shown("NextButton") && Shown("MenuButton") && !Shown("NextMenuButton"));
        Assert.True(Shown("Score3DDemo"));
        Assert.Equal(4, Saved().starLevel[1]);
        Assert.Equal(2, Saved().maxLevel);
        Assert.True(Saved().trophiesAchievements[12]);
        Host.PressButton("Submit");
        Host.Wait(1);
        Assert.Equal(2, GameManager.instance.levelID);
        Assert.Equal("1 - 2", Game.Find("LevelName").GetComponent<Text>().text);
    }

    [Fact]
    public void ANewlyFinishedWorldShowsTheMenuInsteadOfNext()
    {
        Level(8);
        Play("HSTS<VRRJRJJR");
        Host.Wait(2);
        Assert.True(Shown("NextMenuButton") && !Shown("NextButton") && !Shown("MenuButton"));
        Assert.Equal(9, Saved().maxLevel);
        Host.PressButton("Submit");
        Host.Wait(1);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void WithNoCharacterLeftTheLevelIsLostAndRestartReplaysIt()
    {
        Level(7);
        Play("HSTVJTV");
        Assert.True(GameManager.instance.lose);
        Assert.True(Shown("FondUI3DLoseDemo") && Shown("LoseText3DDemo_en") && Shown("NextMenuButton") && !Shown("NextButton"));
        GameManager lost = GameManager.instance;
        Host.PressButton("Restart");
        Host.Wait(1);
        Assert.NotSame(lost, GameManager.instance);
        Assert.Equal(7, GameManager.instance.levelID);
        Assert.False(GameManager.instance.lose);
    }

    [Fact]
    public void HoldingRestartFillsTheBarAndReloadsMenuKeyLeaves()
    {
        Level(1);
        Image bar = Game.Find("RetryFill").GetComponent<Image>();
        Host.HoldButton("Restart", true);
        Host.Wait(0.2f);
        Host.HoldButton("Restart", false);
        Assert.InRange(bar.fillAmount, 0.5f, 0.7f);
        Host.Wait(0.3f);
        Assert.Equal(0, bar.fillAmount);
        GameManager first = GameManager.instance;
        Host.HoldButton("Restart", true);
        Host.Wait(0.7f);
        Host.HoldButton("Restart", false);
        Host.Wait(0.5f);
        Assert.NotSame(first, GameManager.instance);
        Assert.True(SaveManager.instance.saveState.stats[9] > 0);
        Host.PressButton("Menu");
        Host.Wait(1);
        Assert.True(Game.Find("LevelSelectionPanel").activeSelf);
    }

    [Fact]
    public void AHintShowsAnyActionClosesItExplicationsReopensItLastOneToo()
    {
        Level(1);
        Assert.True(Shown("Hint1(Clone)") && Shown("HintButton"));
        Assert.Equal(TranslationContent.instance.getTranslation(10), Game.Find("HintText10").GetComponent<Text>().text);
        Play("J");
        Assert.False(Shown("Hint1(Clone)"));
        Assert.Equal(4, P(0).y);
        Play("H");
        Assert.True(Shown("Hint1(Clone)"));

        Level(16);
        Assert.True(Shown("Hint16(Clone)"));
        Assert.Equal(TranslationContent.instance.getTranslation(37), Game.Find("HintText37").GetComponent<Text>().text);
    }

    [Fact]
    public void SwipesAndOnScreenDirectionsOfBothControlModes()
    {
        Level(1);
        Play("H");
        Assert.True(Shown("DirectionButtons") && !Shown("Joystick"));
        Game.Click("Right");
        Host.Wait(1);
        Program.Swipe(new Vector2(100, 0));
        Host.Wait(1);
        Program.Swipe(new Vector2(0, 100));
        Host.Wait(1);
        Assert.Equal(new Vector2(4, 3), new Vector2(P(0).x, P(0).y));

        Level(9);
        Play("HT");
        Program.Swipe(new Vector2(100, 0));
        Host.Wait(1);
        Program.Swipe(new Vector2(0, 100));
        Host.Wait(1);
        Assert.Equal(270, Mathf.Round(P(0).tetramino.transform.eulerAngles.z));
        Assert.Equal(-1, P(0).tetramino.transform.localScale.y);

        Level(1, s => s.controleMode = 0);
        Play("H");
        Assert.True(Shown("Joystick") && !Shown("DirectionButtons"));
        Game.Click("JoystickRight");
        Host.Wait(1);
        Assert.Equal(2, P(0).x);
    }

    [Fact]
    public void ATrophyPopupShowsOnceAndIsSaved()
    {
        Level(4);
        Play("HsTV");
        Assert.True(Shown("TrophyPopup"));
        Assert.Equal(TranslationContent.instance.getTranslation(132), Game.Find("TrophyPopupText").GetComponent<Text>().text);
        Assert.True(SaveManager.instance.saveState.trophiesAchievements[22]);
        Host.Wait(2);
        Assert.False(Shown("TrophyPopup"));
        Play("SJRRRT");
        Host.PressButton("ValidTransformation");
        Host.Wait(0.5f);
        Assert.Equal(2, GameManager.instance.tetraCount);
        Assert.False(Shown("TrophyPopup"));
    }

    [Fact]
    public void MusicCrossfadesToTheWorldTrackAndBackToTheMenu()
    {
        Game.Start(2, s => { s.name = "Ann"; s.randomId = "00000001Ann"; s.currentWorld = 2; s.maxLevel = 9; });
        Game.Click("PlayButton");
        Game.Click("Level1Button");
        Host.Wait(2.5f);
        Assert.Equal(9, GameManager.instance.levelID);
        Assert.Equal("World2", Playing().clip.name);
        Assert.Equal(SaveManager.instance.saveState.musicVol, Playing().volume);
        Host.PressButton("Menu");
        Host.Wait(2.5f);
        Assert.Equal("MenuTheme", Playing().clip.name);
    }

    static AudioSource Playing()
    {
        return Array.Find(MusicManager.instance.audioSources, a => a.isPlaying);
    }

    [Fact]
    public void LavaBurnsIceSlidesInvertersFlipAMoverWakesASleeper()
    {
        Level(13);
        Play("HsRR");
        Assert.True(P(2).isBurned && P(2).isDead);
        Assert.True(LevelGenerator.instance.isCollision(5, 3, true));
        Assert.True(GameManager.instance.laveMat.mainTextureOffset.x > 0);

        Level(14);
        Play("HLLW");
        Assert.Equal(2, P(0).x);

        Level(16);
        Play("HSRJR");
        Assert.True(P(1).isGravityInversed);
        Assert.Equal(1, P(1).y);
        Play("R");
        Assert.False(P(1).isGravityInversed);
        Assert.True(P(0).isGravityInversed);
        Assert.Equal(new Vector2(10, 1), new Vector2(P(0).x, P(0).y));

        Level(11);
        Assert.Contains("###k.*.E.#", MainScene.Show());
        Play("HRR");
        Assert.True(P(1).isWokenUp);
        Assert.Equal(2, GameManager.instance.playerCount);
        Assert.Equal(4, P(1).x);
        Play("S");
        Assert.Equal(1, GameManager.instance.currentPlayerID);
    }

    [Fact]
    public void SmallScriptsOfTheLevelScene()
    {
        Level(8);
        ParticleSystem portal = GameObject.FindGameObjectWithTag("Exit").GetComponentInChildren<ParticleSystem>();
        Assert.True(portal.isPlaying);
        Play("HS");
        Assert.False(portal.isPlaying);
        Color world = LevelGenerator.instance.worldColor[0];
        Assert.Equal(new Color(world.r, world.g, world.b, 1), Game.Find("LevelName").GetComponent<Text>().color);
        Color bg = LevelGenerator.instance.worldColorBG[0];
        Assert.Equal(new Color(bg.r, bg.g, bg.b, 0.3f), Game.Find("LevelColor").GetComponent<Image>().color);
        Assert.True(Shown("BombGamepadIcon") && !Game.Find("BombGamepadIcon").GetComponent<Image>().enabled && !Shown("BombKey"));
        Assert.False(Shown("KeyboardHelp") || Shown("RetryKey"));
        Assert.Same(P(0), GameManager.instance.players[0].GetComponentInChildren<Player_Front_Up_Collision>().player);

        Play("T");
        Assert.Equal((Color)new Color32(255, 64, 64, 255), Game.Find("RotateLeft").GetComponent<Image>().color);
        Assert.True(Game.Find("RotateLeft").GetComponent<Button>().interactable);
        Assert.Equal(Color.white, Game.Find("Mirror").GetComponent<Image>().color);
        Assert.False(Game.Find("Mirror").GetComponent<Button>().interactable);
        Assert.Equal("", Game.Find("MirrorText").GetComponent<Text>().text);
    }
}
