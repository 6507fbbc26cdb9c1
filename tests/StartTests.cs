/*
 * Covers the opening sequence, the post-processing material cache and the arrow-key spin of the
 * wheel scene. The studio logo fades from clear to white, and then the Intro and Menu scenes load
 * after set waits. MaterialFactory hands back one shared material per shader name until Dispose
 * destroys it. Held arrow keys drive the wheel's angular velocity and the motion material's
 * _MotionAmount together.
 */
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
        Game.Do("wait 1.5");
        Assert.Equal(Color.white, logo.color);
        Game.Do("wait 6.3");
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        Game.Do("wait 3.5");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MaterialFactoryKeepsOneMaterialPerShader()
    {
        MaterialFactory factory = new MaterialFactory();
        Material bloom = factory.Get("Hidden/Post FX/Bloom");
        Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Equal("PostFX - Bloom", bloom.name);

        factory.Dispose();
        // Unity's overloaded == makes a destroyed Object compare equal to null.
        Assert.True(bloom == null);
        Assert.NotSame(bloom, factory.Get("Hidden/Post FX/Bloom"));
    }

    [Fact]
    public void UpAndDownSpinTheWheel()
    {
        Game.Start(4);
        Rigidbody wheel = Game.Find("Wheel").GetComponent<Rigidbody>();
        Material motion = Game.Find("MotionVectors").GetComponent<Renderer>().material;

        Game.Do("key UpArrow 1");
        Assert.Equal(-10f, wheel.angularVelocity.x, 0.2f);
        Assert.Equal(0.1f, motion.GetFloat("_MotionAmount"), 0.01f);
        Game.Do("key UpArrow 12");
        // The spin is capped at 100 in magnitude: twelve more seconds of Up stop at -100, and 25
        // seconds of Down reach +100, with _MotionAmount at ±0.25.
        Assert.Equal(-100f, wheel.angularVelocity.x, 0.01f);
        Assert.Equal(0.25f, motion.GetFloat("_MotionAmount"));

        Game.Do("key DownArrow 25");
        Assert.Equal(100f, wheel.angularVelocity.x, 0.01f);
        Assert.Equal(-0.25f, motion.GetFloat("_MotionAmount"));
    }
}
