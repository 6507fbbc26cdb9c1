using UnityEngine;

// Scene 0: three logos fade in and out one after another, then the Intro opens.
public static class LogoScene
{
    public static void Build()
    {
        Ui.Managers();

        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";

        GameObject logos = Ui.Object(Ui.Canvas().transform, "Logos");
        logoManager manager = logos.AddComponent<logoManager>();
        manager.nextScene = "Intro";
        manager.animTime = 0.2f;
        manager.displayTime = 1.5f;
        manager.waitTime = 1f;
        foreach (string name in new[] { "StudioLogo", "EngineLogo", "SoundLogo" })
            Ui.Image(logos.transform, name);
    }
}
