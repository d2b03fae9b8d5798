// Stand-in for the engine's services: Time, Input, Screen, Camera, physics, renderers, assets, PlayerPrefs, Application, Resources, Debug, GUI.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale = 1f;
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static Touch[] touches { get; internal set; } = new Touch[0];
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        /// <summary>
        /// True while the key is in the host's key set, where Unity answers true only in the frame
        /// the key is released.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return keys.Contains(key); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 pixels whatever the display, where Unity reports the real screen
        /// size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 1f);
        internal int renders;

        public float aspect { get { return Screen.width / (float)Screen.height; } }
        public static Camera main
        {
            get
            {
                return EngineHost.AllObjects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }
        /// <summary>
        /// Only counts the call in renders; nothing is drawn, unlike Unity.
        /// </summary>
        public void Render() { renders++; }

        /// <summary>
        /// Always maps orthographically, even when orthographic is false, and ignores the camera's
        /// rotation, where Unity uses the camera's projection and full transform.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((p.y - c.y) / (2f * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
        }
        public Ray ScreenPointToRay(Vector3 p)
        {
            // The direction is always world +z whatever the camera's rotation, where Unity aims
            // the ray along the camera's view.
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), new Vector3(0f, 0f, 1f));
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        /// <summary>The nearest active BoxCollider that the ray meets (boxes in their own transform's space).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            // Only BoxColliders are tested, with no distance limit or layer mask, where Unity
            // tests every enabled 3D collider kind.
            hitInfo = default(RaycastHit);
            float best = float.PositiveInfinity;
            foreach (GameObject g in EngineHost.AllObjects)
            {
                if (!g.activeInHierarchy) continue;
                foreach (BoxCollider b in g.GetComponents<BoxCollider>())
                {
                    if (!b.enabled) continue;
                    Transform t = b.transform;
                    Vector3 o = t.InverseTransformPoint(ray.origin);
                    Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
                    Vector3 min = b.center - b.size * 0.5f, max = b.center + b.size * 0.5f;
                    float enter = 0f, exit = float.PositiveInfinity;
                    if (!Slab(o.x, d.x, min.x, max.x, ref enter, ref exit) || !Slab(o.y, d.y, min.y, max.y, ref enter, ref exit)
                        || !Slab(o.z, d.z, min.z, max.z, ref enter, ref exit)) continue;
                    Vector3 point = t.TransformPoint(o + d * enter);
                    float dist = (point - ray.origin).magnitude;
                    if (dist < best)
                    {
                        best = dist;
                        hitInfo = new RaycastHit { collider = b, point = point, distance = dist };
                    }
                }
            }
            return hitInfo.collider != null;
        }

        static bool Slab(float o, float d, float min, float max, ref float enter, ref float exit)
        {
            if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            if (a > b) { float s = a; a = b; b = s; }
            enter = Math.Max(enter, a);
            exit = Math.Min(exit, b);
            return enter <= exit;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, new Vector3(0, 0, 0)); } }

        internal Bounds Box(Vector3 center, Vector3 size)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = min * -1f;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = transform.TransformPoint(center + new Vector3(((i & 1) - 0.5f) * size.x, (((i >> 1) & 1) - 0.5f) * size.y, (((i >> 2) & 1) - 0.5f) * size.z));
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = new Vector3(0, 0, 0);
        public Vector3 size = new Vector3(1, 1, 1);
        public override Bounds bounds { get { return Box(center, size); } }
    }

    /// <summary>
    /// Unity's Collider2D derives from Behaviour, not Collider; here it inherits Collider's enabled
    /// field and Box helper.
    /// </summary>
    public class Collider2D : Collider { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset = new Vector2(0, 0);
        public Vector2 size = new Vector2(1, 1);
        /// <summary>A 2-D box: its depth is taken as unbounded so that points at any z fall inside.</summary>
        public override Bounds bounds
        {
            get
            {
                Bounds b = Box(new Vector3(offset.x, offset.y, 0), new Vector3(size.x, size.y, 0));
                return new Bounds(b.center, new Vector3(b.size.x, b.size.y, 1e6f));
            }
        }
    }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public bool simulated = true;
        public float mass = 1f, gravityScale = 1f, angularVelocity;
        public Vector2 velocity;
        Vector2 force;
        float torque;

        public void AddForce(Vector2 f) { AddForce(f, ForceMode2D.Force); }
        public void AddForce(Vector2 f, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse) velocity = velocity + f * (1f / mass); else force = force + f;
        }
        public void AddTorque(float t) { AddTorque(t, ForceMode2D.Force); }
        /// <summary>
        /// Impulse torque is divided by mass here, where Unity divides by the body's rotational
        /// inertia.
        /// </summary>
        public void AddTorque(float t, ForceMode2D mode) { if (mode == ForceMode2D.Impulse) angularVelocity += t / mass; else torque += t; }

        /// <summary>One step of plain motion: forces of this step, gravity, then position and z rotation.</summary>
        internal void Step(float dt)
        {
            // No collisions, drag or constraints are applied, unlike Unity's 2D physics, and
            // gravity is a fixed -9.81 scaled by gravityScale.
            if (!simulated || !gameObject.activeInHierarchy || dt <= 0f) return;
            velocity = velocity + force * (dt / mass) + new Vector2(0f, -9.81f * gravityScale * dt);
            angularVelocity += torque * dt / mass;
            force = new Vector2(0, 0);
            torque = 0f;
            transform.position = transform.position + new Vector3(velocity.x, velocity.y, 0f) * dt;
            transform.Rotate(new Vector3(0f, 0f, angularVelocity * dt));
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        /// <summary>A sprite of one world unit times the lossy scale, centred on the transform.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0f));
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Sprite : Object { }
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Empty, so no pixels are read from the screen, unlike Unity, and EncodeToPNG always gives
        /// a white image.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>A blank white image of the texture's size, as PNG bytes.</summary>
        public byte[] EncodeToPNG()
        {
            var ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new MemoryStream();
            WriteInt(ihdr, width); WriteInt(ihdr, height);
            ihdr.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            Chunk(ms, "IHDR", ihdr.ToArray());
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + width * 3];
                for (int i = 1; i < row.Length; i++) row[i] = 255;
                for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
            }
            Chunk(ms, "IDAT", raw.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }

        static void WriteInt(Stream s, int v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            WriteInt(s, data.Length);
            byte[] td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(td, 0, td.Length);
            uint crc = 0xffffffff;
            foreach (byte b in td)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteInt(s, (int)~crc);
        }
    }

    /// <summary>Kept in a file under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath { get { return Path.Combine(EngineHost.DataPath, "PlayerPrefs.txt"); } }
        internal static void Forget() { values = null; }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Unescape(p[1]), v = Unescape(p[2]);
                        if (p[0] == "i") values[key] = int.Parse(v);
                        else if (p[0] == "f") values[key] = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
                        else values[key] = v;
                    }
                return values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static void Save()
        {
            var lines = Values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key) + "\t"
                + Escape(kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString()));
            string tmp = FilePath + ".tmp";
            File.WriteAllLines(tmp, lines);
            File.Move(tmp, FilePath, true);
        }

        static void Set(string key, object value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string persistentDataPath { get { return EngineHost.DataPath; } }
        /// <summary>
        /// Fixed values: the platform always reports Android, and the identifier, product name and
        /// version never change, unlike Unity's build settings.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string identifier { get { return "com.example.blockpuzzle"; } }
        public static string productName { get { return "Block Puzzle"; } }
        public static string version { get { return "1.0"; } }
        public static NetworkReachability internetReachability { get { return EngineHost.InternetReachability; } }
        /// <summary>
        /// Only records the URL and logs it; nothing is opened, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Unity closes the player here; this stub only calls the host's RaiseQuit.
        /// </summary>
        public static void Quit() { EngineHost.RaiseQuit(); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static void Forget() { assets.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>A registered prefab for GameObject; any other asset type is a blank placeholder named after the path.</summary>
        public static Object Load(string path, Type type)
        {
            GameObject prefab = EngineHost.Prefab(path);
            if (prefab != null && type.IsAssignableFrom(typeof(GameObject))) return prefab;
            if (type == typeof(GameObject) || type == typeof(Object) || type.IsAbstract || typeof(Component).IsAssignableFrom(type))
            {
                if (typeof(Component).IsAssignableFrom(type) && prefab != null) return prefab.GetComponent(type);
                Debug.LogWarning("Resources.Load: nothing at '" + path + "' for " + type.Name);
                return null;
            }
            string key = type.FullName + ":" + path;
            if (!assets.TryGetValue(key, out Object asset))
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = path.Substring(path.LastIndexOf('/') + 1);
                assets[key] = asset;
            }
            return asset;
        }
    }

    public static class Debug
    {
        static void Write(string kind, object message, bool always)
        {
            string line = kind + message;
            EngineHost.Log.Add(line);
            EngineHost.WritePlayerLog(line);
            if (always || EngineHost.Verbose) Console.Error.WriteLine(line);
        }
        public static void Log(object message) { Write("", message, false); }
        public static void LogWarning(object message) { Write("Warning: ", message, true); }
        public static void LogError(object message) { Write("Error: ", message, true); }
        public static void LogException(Exception exception) { Write("Exception: ", exception, true); }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>
        /// Empty body: nothing is drawn, unlike Unity's GUI.Label.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}
