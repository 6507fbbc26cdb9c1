// Stands in for rendering, sound and animation as plain state: Renderer/Material/Shader, sprites,
// Light, Camera (Camera.main), Texture2D (blank pixels, a valid PNG), Animation (clips last 1 s),
// Animator, AudioSource, ParticleSystem, TextAsset and Rigidbody (torque turns the transform).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly List<string> ids = new List<string>();
        public static Shader Find(string name)
        {
            // Any name yields a shader, created on first use and cached. Unity's Shader.Find
            // returns null for a name it cannot find.
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name) { int i = ids.IndexOf(name); if (i < 0) { ids.Add(name); i = ids.Count - 1; } return i; }
        internal static string NameOf(int id) { return ids[id]; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureOffset;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        /// <summary>
        /// The shader argument is dropped and the material keeps no shader. Only color,
        /// mainTextureOffset and floats set through SetFloat are stored.
        /// </summary>
        public Material(Shader shader) { }
        public Material(Material source)
        {
            color = source.color; mainTextureOffset = source.mainTextureOffset;
            floats = new Dictionary<string, float>(source.floats);
            name = source.name;
        }
        public void SetFloat(int nameID, float value) { floats[Shader.NameOf(nameID)] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
    }

    public class Renderer : Component
    {
        Material shared;
        bool instanced;
        public int sortingOrder;
        // Reading material gives this renderer its own copy of the shared material, once.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    shared = shared == null ? new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" }
                                            : new Material(shared) { name = shared.name + " (Instance)" };
                    instanced = true;
                }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
        public Material sharedMaterial { set { shared = value; instanced = false; } }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class AnimationClip : Object { }
    public class Texture : Object { public virtual int width { get; set; } public virtual int height { get; set; } }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public enum TextureFormat { RGB24 = 3 }

    public class Texture2D : Texture
    {
        readonly TextureFormat format;
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; format = textureFormat; }
        /// <summary>
        /// Nothing is read from the screen, unlike Unity, which copies the active render target.
        /// This is why EncodeToPNG sees only blank pixels.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
        public void Apply() { }

        // A PNG of width x height blank pixels.
        public byte[] EncodeToPNG()
        {
            int channels = format == TextureFormat.RGB24 ? 3 : 4;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new MemoryStream();
            WriteInt(header, width); WriteInt(header, height);
            header.Write(new byte[] { 8, (byte)(channels == 3 ? 2 : 6), 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * channels];
                for (int y = 0; y < height; y++) z.Write(row);
            }
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(Stream s, int v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            WriteInt(s, data.Length);
            byte[] t = Encoding.ASCII.GetBytes(type);
            s.Write(t);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (byte[] part in new[] { t, data })
                foreach (byte b in part)
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            WriteInt(s, (int)~crc);
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                    if (!go.destroyed && !go.asset && go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }
        // Screen x,y is world x,y.
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, position.y, transform.position.z), Vector3.forward); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public string playing { get; private set; }
        double started;
        // A clip plays for AnimationClip length (1 s) of simulated time.
        public bool isPlaying { get { return playing != null && Engine.time - started < 1.0; } }
        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation) { playing = animation; started = Engine.time; return true; }
        public void Stop() { playing = null; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) { bools[name] = value; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop is called. In Unity it turns false by itself once a
        /// non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// No sound state changes, so isPlaying is unaffected.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public bool isPlaying { get; private set; } = true;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public enum ForceMode { Force = 0, Acceleration = 5 }

    // Mass and inertia 1: Force/Acceleration change angularVelocity by torque * dt, the others by torque.
    public class Rigidbody : Component
    {
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7f;

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Vector3 d = transform.rotation * torque;
            angularVelocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? d * Time.deltaTime : d;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }

        internal void Turn()
        {
            float speed = angularVelocity.magnitude;
            // angularVelocity never decays here. Unity applies the Rigidbody's angular drag, 0.05
            // by default, on every physics step, so a spin set by a single torque keeps its speed
            // here indefinitely.
            if (speed > 0) transform.rotation = Quaternion.AngleAxis(speed * Time.deltaTime * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }
    }
}
