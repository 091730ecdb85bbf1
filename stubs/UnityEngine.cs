// Stand-in for the Unity engine: the objects, components, player loop, input, camera, small physics,
// PlayerPrefs and Resources that the game's scripts call. Not Unity itself; written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine
{
    public class HideInInspectorAttribute : Attribute { }
    public enum Space { World, Self }
    public enum KeyCode { None, F, G, P }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezeRotationX = 16, FreezeRotationZ = 64 }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:F1}, {y:F1})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public float magnitude => MathF.Sqrt(Dot(this, this));
        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Reflect(Vector3 d, Vector3 n) => d - n * (2 * Dot(d, n));
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public static class Mathf { public static float Sin(float f) => MathF.Sin(f); }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) { random = new System.Random(seed); }
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine(message); }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 here, unlike Unity, where deltaTime is the measured length of the last
        /// frame; each Scene.Frame advances Time.time by exactly this much.
        /// </summary>
        public const float deltaTime = 0.02f;
        public static float time;
    }

    /// <summary>
    /// Fixed at 1080 by 1920 here, unlike Unity, which reports the size of the actual window or
    /// display.
    /// </summary>
    public static class Screen { public const int width = 1080, height = 1920; }

    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool multiTouchEnabled;
        internal static bool down, up;
        internal static KeyCode key;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode k) => k == key;
    }

    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        /// <summary>
        /// Unlike Unity, which clones any Object with its current state, this takes only a
        /// GameObject and rebuilds it from its prefab text, so later changes to the original are
        /// not copied.
        /// </summary>
        public static Object Instantiate(Object original) => Scene.Build(((GameObject)original).prefab, ((GameObject)original).name);
        /// <summary>
        /// Unlike Unity, only a GameObject is destroyed; a component reaches DestroyNow as null and
        /// nothing happens. Removal waits for a timer step of Scene.Frame, not the end of the
        /// current frame.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) { Scene.After(t, () => Scene.DestroyNow(obj as GameObject)); }
        /// <summary>
        /// Does nothing here, and Scene.Reset destroys every object anyway, unlike Unity, which
        /// keeps such objects across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }
    }

    public class GameObject : Object
    {
        internal string prefab;
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public Transform transform { get; }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            if (inScene) Scene.objects.Add(this);
        }
        public GameObject() : this("New Game Object", true) { }
        public GameObject(string name) : this(name, true) { }
        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T), true);
        internal Component AddComponent(Type type, bool awake)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (awake) Scene.Send(c, "Awake");
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Transform parent { get; private set; }
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition, localScale = Vector3.one, eulerAngles;
        public Vector3 position
        {
            // Only parent positions are added here; Unity also applies each parent's rotation and
            // scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }
        /// <summary>
        /// Adds the angles and ignores the space argument, unlike Unity, which composes the
        /// rotation in world or local space.
        /// </summary>
        public void Rotate(Vector3 euler, Space space = Space.Self) { eulerAngles += euler; }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        public void Invoke(string method, float time) { Scene.After(time, () => Scene.Send(this, method)); }
        /// <summary>
        /// Unlike Unity, the yielded value is ignored: the first step runs at once and each later
        /// step runs once per Scene.Frame, so any yielded wait lasts one frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) { if (routine.MoveNext()) Scene.coroutines.Add(routine); }
    }

    /// <summary>
    /// Holds only constraints; nothing here applies gravity or velocity, unlike a Unity Rigidbody.
    /// </summary>
    public class Rigidbody : Component { public RigidbodyConstraints constraints; }

    public abstract class Collider : Component
    {
        public Vector3 center;
        internal Vector3 Center => transform.position + center;
        internal abstract Vector3 ClosestPoint(Vector3 p);
        internal abstract bool Hit(Ray ray, out float distance, out Vector3 normal);
        internal bool Contains(Vector3 p) => Vector3.Distance(ClosestPoint(p), p) < 1e-4f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override Vector3 ClosestPoint(Vector3 p)
        {
            var d = p - Center;
            return d.magnitude <= radius ? p : Center + d.normalized * radius;
        }
        internal override bool Hit(Ray ray, out float distance, out Vector3 normal)
        {
            var oc = ray.origin - Center;
            float b = Vector3.Dot(oc, ray.direction), c = Vector3.Dot(oc, oc) - radius * radius, disc = b * b - c;
            distance = -b - MathF.Sqrt(MathF.Max(disc, 0));
            normal = (ray.GetPoint(distance) - Center).normalized;
            return disc >= 0 && distance >= 0;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 min = Center - size * 0.5f, max = Center + size * 0.5f;
            return new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z));
        }
        internal override bool Hit(Ray ray, out float distance, out Vector3 normal)
        {
            // Slab test: the entering face gives the distance and the normal.
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] c = { Center.x, Center.y, Center.z }, h = { size.x / 2, size.y / 2, size.z / 2 };
            float near = float.MinValue, far = float.MaxValue;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(d[i]) < 1e-6f)
                {
                    if (o[i] < c[i] - h[i] || o[i] > c[i] + h[i]) { near = float.MaxValue; break; }
                    continue;
                }
                float t1 = (c[i] - h[i] - o[i]) / d[i], t2 = (c[i] + h[i] - o[i]) / d[i];
                if (MathF.Min(t1, t2) > near) { near = MathF.Min(t1, t2); axis = i; }
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            distance = near;
            float s = d[axis] > 0 ? -1 : 1;
            normal = new Vector3(axis == 0 ? s : 0, axis == 1 ? s : 0, axis == 2 ? s : 0);
            return near <= far && near >= 0;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float d) => origin + direction * d;
    }

    public struct RaycastHit { public Vector3 point, normal; public Transform transform; }
    public struct ContactPoint { public Vector3 point; }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) => Raycast(new Ray(origin, direction), out hit);
        // Nearest hit, passing over any collider that holds the ray's origin.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float best = float.MaxValue;
            foreach (var c in Scene.Colliders())
                if (!c.Contains(ray.origin) && c.Hit(ray, out float d, out Vector3 n) && d < best)
                {
                    best = d;
                    hit = new RaycastHit { point = ray.GetPoint(d), normal = n, transform = c.transform };
                }
            return hit.transform != null;
        }
    }

    // Top-down orthographic camera: 100 screen pixels a world unit, screen y along world z.
    public class Camera : Component
    {
        const float pixels = 100;
        public static Camera main => Scene.objects.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(s), new Vector3(0, -1, 0));
        public Vector3 ScreenToWorldPoint(Vector3 s) => new Vector3(transform.position.x + (s.x - Screen.width / 2) / pixels,
            transform.position.y - s.z, transform.position.z + (s.y - Screen.height / 2) / pixels);
        public Vector3 WorldToScreenPoint(Vector3 w) => new Vector3((w.x - transform.position.x) * pixels + Screen.width / 2,
            (w.z - transform.position.z) * pixels + Screen.height / 2, transform.position.y - w.y);
    }

    public class AudioClip : Object { public float length; }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop, isPlaying;
        public void Play() { isPlaying = true; Debug.Log("[audio] play " + clip?.name); }
        public void Pause() { isPlaying = false; }
    }

    public class TextAsset : Object
    {
        public string text;
        public override string ToString() => text;
    }

    public static class JsonUtility { public static string ToJson(object obj) => JsonConvert.SerializeObject(obj); }

    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.json";
        static Dictionary<string, string> data;
        static Dictionary<string, string> Data => data ??= File.Exists(file)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        internal static void Reload(bool delete)
        {
            data = null;
            if (delete) File.Delete(file);
        }
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static string GetString(string key, string def = "") => Data.TryGetValue(key, out var v) ? v : def;
        public static void SetString(string key, string value) { Data[key] = value; }
        /// <summary>
        /// Every value is kept as a string here, so GetString also reads a key written by SetInt or
        /// SetFloat, where Unity gives the default for a key of another type.
        /// </summary>
        public static int GetInt(string key, int def = 0) => int.TryParse(GetString(key), out var v) ? v : def;
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static float GetFloat(string key, float def = 0) =>
            float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : def;
        public static void SetFloat(string key, float value) { SetString(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void Save() { File.WriteAllText(file, JsonConvert.SerializeObject(Data, Formatting.Indented)); }
    }

    // Assets are files under Resources/ beside the program; a prefab is text, one GameObject a line.
    public static class Resources
    {
        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        public static Object Load(string path)
        {
            string file = Path.Combine(Root, path), name = Path.GetFileName(path);
            foreach (var ext in new[] { ".json", ".txt" })
                if (File.Exists(file + ext)) return new TextAsset { name = name, text = File.ReadAllText(file + ext) };
            if (File.Exists(file + ".prefab")) return new GameObject(name, false) { prefab = File.ReadAllText(file + ".prefab") };
            if (File.Exists(file + ".wav")) return new AudioClip { name = name };
            return null;
        }
    }

    // The player loop: scene objects, messages by name, timers, coroutines and collisions.
    public static class Scene
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<IEnumerator> coroutines = new List<IEnumerator>();
        static List<(float due, Action act)> timers = new List<(float, Action)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void After(float t, Action act) { timers.Add((Time.time + t, act)); }

        internal static void Send(Component c, string message, params object[] args)
        {
            if (c.gameObject.destroyed) return;
            // Like Unity, an exception in a script is logged and the loop goes on.
            try
            {
                c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        static void SendAll(string message, params object[] args)
        {
            foreach (var mb in objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().Where(m => m.started).ToList())) Send(mb, message, args);
        }

        internal static IEnumerable<Collider> Colliders() => objects.Where(g => !g.destroyed).SelectMany(g => g.components.OfType<Collider>()).ToList();

        internal static GameObject Build(string prefab, string rootName)
        {
            GameObject root = null;
            var made = new List<Component>();
            foreach (var line in (prefab ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var parts = Regex.Matches(line, @"(\w+)(?:\(([^)]*)\))?").Select(m => m.Groups).ToList();
                var go = new GameObject(parts[0][1].Value);
                if (root == null) root = go; else go.transform.SetParent(root.transform);
                foreach (var p in parts.Skip(1))
                {
                    var type = typeof(Scene).Assembly.GetType(p[1].Value) ?? typeof(Scene).Assembly.GetType("UnityEngine." + p[1].Value);
                    var c = go.AddComponent(type, false);
                    foreach (var set in p[2].Value.Split(';', StringSplitOptions.RemoveEmptyEntries))
                    {
                        var field = type.GetField(set.Split('=')[0]);
                        field.SetValue(c, Parse(field.FieldType, set.Split('=')[1]));
                    }
                    made.Add(c);
                }
            }
            root ??= new GameObject(rootName);
            foreach (var c in made) Send(c, "Awake");
            return root;
        }

        static object Parse(Type type, string value)
        {
            if (type.IsArray)
            {
                var parts = value.Split(',');
                var array = Array.CreateInstance(type.GetElementType(), parts.Length);
                for (int i = 0; i < parts.Length; i++) array.SetValue(Parse(type.GetElementType(), parts[i]), i);
                return array;
            }
            if (typeof(Object).IsAssignableFrom(type)) return Resources.Load(value);
            if (type == typeof(Vector3))
            {
                var f = value.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return new Vector3(f[0], f[1], f[2]);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go == null || go.destroyed) return;
            foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            foreach (var mb in go.components.OfType<MonoBehaviour>()) Send(mb, "OnDisable");
            go.destroyed = true;
            go.transform.SetParent(null);
            objects.Remove(go);
        }

        // One frame of 0.02 s: Start, FixedUpdate, collisions, Update, timers, coroutines, LateUpdate.
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            foreach (var mb in objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).Where(m => !m.started))
            {
                mb.started = true;
                Send(mb, "Start");
            }
            SendAll("FixedUpdate");
            Collide();
            SendAll("Update");
            foreach (var t in timers.Where(t => t.due <= Time.time + 1e-4f).ToList())
            {
                timers.Remove(t);
                t.act();
            }
            foreach (var c in coroutines.ToList())
                if (!c.MoveNext()) coroutines.Remove(c);
            SendAll("LateUpdate");
            Input.down = Input.up = false;
            Input.key = KeyCode.None;
        }

        // OnCollisionEnter on both objects when a collider of a Rigidbody object starts to overlap another.
        static void Collide()
        {
            var all = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in all.Where(c => c.GetComponent<Rigidbody>() != null))
                foreach (var b in all.Where(b => b.gameObject != a.gameObject))
                {
                    var s = a as SphereCollider ?? b as SphereCollider;
                    if (s == null) continue;
                    var other = s == a ? b : a;
                    var point = other.ClosestPoint(s.Center);
                    if (Vector3.Distance(point, s.Center) > s.radius) continue;
                    var pair = a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
                    if (!now.Add(pair) || touching.Contains(pair)) continue;
                    var contact = new[] { new ContactPoint { point = point } };
                    foreach (var mb in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(mb, "OnCollisionEnter", new Collision { collider = b, contacts = contact });
                    foreach (var mb in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(mb, "OnCollisionEnter", new Collision { collider = a, contacts = contact });
                }
            touching = now;
        }

        // A new scene: every object is destroyed and the clock, timers and input start over.
        public static void Reset()
        {
            foreach (var go in objects.ToList()) DestroyNow(go);
            objects.Clear();
            timers.Clear();
            coroutines.Clear();
            touching.Clear();
            Time.time = 0;
            Input.down = Input.up = false;
            Input.key = KeyCode.None;
        }
    }
}
