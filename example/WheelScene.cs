using UnityEngine;

// The post-processing sample's scene: a wheel with a Rigidbody spun by Up/Down, and the renderer
// whose motion-vector material shows its speed.
public static class WheelScene
{
    static Rigidbody wheel;
    static Renderer motion;

    public static void Build()
    {
        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -5);

        wheel = new GameObject("Wheel", typeof(Rigidbody)).GetComponent<Rigidbody>();
        ExampleWheelController controller = wheel.gameObject.AddComponent<ExampleWheelController>();
        controller.acceleration = 10f;

        motion = new GameObject("MotionVectors", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        motion.material = new Material(Shader.Find("Hidden/Post FX/Motion Vectors"));
        controller.motionVectorRenderer = motion;
    }

    public static string Show()
    {
        return "wheel angular velocity " + wheel.angularVelocity.x.ToString("0.00") + " rad/s, _MotionAmount " + motion.material.GetFloat("_MotionAmount").ToString("0.00");
    }
}
