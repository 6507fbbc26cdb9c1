/*
 * Assembles the intro scene in code: shared managers and a loader, a canvas, a camera whose
 * IntroCamera gets five waypoints with one curve each, a light, a portal, and the IntroManager,
 * IntroPortal, IntroPlayers and IntroTrees components. Build only creates objects and fills public
 * fields; it plays nothing itself. The single portal object is handed by reference to
 * IntroManager, IntroPortal and IntroPlayers, and the same ease curve is given to the camera and
 * the players.
 */
using UnityEngine;

// Scene 1: the camera flies over the valley, Tetras walk, wake, run and jump into the portal,
// trees bend in its wind; after launchTime the menu loads.
public static class IntroScene
{
    public static void Build()
    {
        Ui.Managers();
        Ui.Loader();
        GameObject canvas = Ui.Canvas();

        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        IntroCamera introCamera = camera.AddComponent<IntroCamera>();
        introCamera.points = new Transform[5];
        // Waypoints in flight order, from high and far behind (y 12, z -30) down to just before
        // the portal (z -4). Their count must stay equal to the 5 slots allocated above and to the
        // loop bound.
        Vector3[] points = { new Vector3(0, 12, -30), new Vector3(0, 4, -16), new Vector3(0, 1.5f, -9), new Vector3(-5, 1.5f, -5), new Vector3(0, 2.5f, -4) };
        for (int i = 0; i < 5; i++)
        {
            introCamera.points[i] = new GameObject("CameraPoint" + i).transform;
            introCamera.points[i].position = points[i];
        }
        AnimationCurve ease = AnimationCurve.EaseInOut(0, 0, 1, 1);
        // Unlike the other curves this one runs over 10 time units rather than 0..1, swinging
        // between +0.3 and -0.3 and returning to 0 at both ends.
        AnimationCurve shake = new AnimationCurve(new Keyframe(0, 0), new Keyframe(2.5f, 0.3f), new Keyframe(5, -0.3f), new Keyframe(7.5f, 0.2f), new Keyframe(10, 0));
        // One curve per waypoint, in the same order as points: three eases, the shake for the
        // fourth, and for the last a flat line that holds the value 1 from time 0 to 1.
        introCamera.curves = new AnimationCurve[] { ease, ease, ease, shake, AnimationCurve.Linear(0, 1, 1, 1) };

        Light light = new GameObject("Directional Light").AddComponent<Light>();
        light.color = new Color(1f, 0.96f, 0.84f);
        light.intensity = 1f;

        GameObject portal = new GameObject("Portal");
        portal.transform.position = new Vector3(0.75f, 1.5f, 0);
        GameObject portalMesh = new GameObject("PortalMesh", typeof(SkinnedMeshRenderer));
        portalMesh.transform.SetParent(portal.transform, false);
        portalMesh.GetComponent<SkinnedMeshRenderer>().material = new Material(Shader.Find("Tetra/Portal"));

        IntroManager manager = new GameObject("IntroManager").AddComponent<IntroManager>();
        manager.portal = portal;
        manager.lightDir = light;
        manager.col = new Color(0.55f, 0.35f, 1f);
        manager.logoAnim = Ui.Object(canvas.transform, "IntroLogo").AddComponent<Animation>();
        manager.launchTime = 3;

        IntroPortal introPortal = manager.gameObject.AddComponent<IntroPortal>();
        introPortal.portal = portal;
        introPortal.particules = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            introPortal.particules[i] = new GameObject("PortalParticles" + i, typeof(ParticleSystem));
            // The particle objects are placed at the portal's build-time position but are not
            // parented to it, so moving the portal later leaves them where they are.
            introPortal.particules[i].transform.position = portal.transform.position;
        }

        IntroPlayers players = new GameObject("Players").AddComponent<IntroPlayers>();
        players.playersPF = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            players.playersPF[i] = Host.Prefab("Tetra" + i);
            Host.Child(players.playersPF[i], "Body").AddComponent<Animation>();
        }
        players.playerNb = 8;
        players.curve = ease;
        // Runs linearly from 1 at time 0 down to 0 at time 1.
        players.sizeCurve = AnimationCurve.Linear(0, 1, 1, 0);
        players.portal = portal.transform;

        IntroTrees trees = new GameObject("Trees").AddComponent<IntroTrees>();
        trees.trees = new Animation[4];
        for (int i = 0; i < 4; i++)
        {
            trees.trees[i] = new GameObject("Tree" + i, typeof(Animation)).GetComponent<Animation>();
            // Trees 0 and 1 go at x -3 and trees 2 and 3 at x 4, with z = -6 + 4i giving -6, -2, 2
            // and 6.
            trees.trees[i].transform.position = new Vector3(i < 2 ? -3 : 4, 0, -6 + 4 * i);
        }
    }
}
