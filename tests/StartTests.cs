using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void LogosFadeThenIntroThenMenu()
    {
        Game.Start();
        Image logo = Game.Find("StudioLogo").GetComponent<Image>();
        Assert.Equal(Color.clear, logo.color);
        Host.Wait(1.5f);
        Assert.Equal(Color.white, logo.color);
        Host.Wait(6.3f);
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        Host.Wait(3.5f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ProgressComesBackAfterARestart()
    {
        Game.Start();
        SaveManager.instance.saveState.maxLevel = 7;
        SaveManager.instance.saveState.starLevel[3] = 2;
        SaveManager.instance.save();

        Game.Restart();
        Assert.Equal(7, SaveManager.instance.saveState.maxLevel);
        Assert.Equal(2, SaveManager.instance.saveState.starLevel[3]);
    }

    [Fact]
    public void MaterialFactoryKeepsOneMaterialPerShader()
    {
        MaterialFactory factory = new MaterialFactory();
        Material bloom = factory.Get("Hidden/Post FX/Bloom");
        Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Equal("PostFX - Bloom", bloom.name);

        factory.Dispose();
        Assert.True(bloom == null);
        Assert.NotSame(bloom, factory.Get("Hidden/Post FX/Bloom"));
    }

    [Fact]
    public void UpAndDownSpinTheWheel()
    {
        Game.Start(4);
        Rigidbody wheel = Game.Find("Wheel").GetComponent<Rigidbody>();
        Material motion = Game.Find("MotionVectors").GetComponent<Renderer>().material;

        Host.SetKey(KeyCode.UpArrow, true);
        Host.Wait(1);
        Assert.Equal(-10f, wheel.angularVelocity.x, 0.2f);
        Assert.Equal(0.1f, motion.GetFloat("_MotionAmount"), 0.01f);
        Host.Wait(12);
        Assert.Equal(-100f, wheel.angularVelocity.x, 0.01f);
        Assert.Equal(0.25f, motion.GetFloat("_MotionAmount"));

        Host.SetKey(KeyCode.UpArrow, false);
        Host.SetKey(KeyCode.DownArrow, true);
        Host.Wait(25);
        Assert.Equal(100f, wheel.angularVelocity.x, 0.01f);
        Assert.Equal(-0.25f, motion.GetFloat("_MotionAmount"));
    }
}
