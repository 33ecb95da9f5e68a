// Stand-in for the Unity engine (not rebuilt): only the members that the game scripts and the
// example call, with a plain frame loop that the host program runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using N = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        // A destroyed object tests false and equals null, as in Unity.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || !a && !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static Object Instantiate(Object original)
        {
            var map = new Dictionary<Object, Object>();
            Engine.building++;
            // Only a GameObject can be copied here, because the cast fails for anything else;
            // Unity's Instantiate also takes a component and copies its whole object.
            var copy = Copy((GameObject)original, null, map);
            copy.name += "(Clone)";
            Engine.building--;
            // References inside the prefab point to the copies, as Unity does.
            foreach (var c in map.Values.OfType<Component>())
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out var n))
                            f.SetValue(c, n);
            Engine.Wake();
            return copy;
        }

        static GameObject Copy(GameObject s, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, activeSelf = s.activeSelf };
            map[s] = g;
            map[s.transform] = g.transform;
            g.transform.parent = parent;
            g.transform.localPosition = s.transform.localPosition;
            g.transform.localRotation = s.transform.localRotation;
            foreach (var c in s.components.Where(c => c is not Transform))
            {
                // This is a shallow copy: arrays and serializable class objects in fields stay
                // shared between prefab and copy, while Unity gives the copy its own.
                var n = (Component)c.MemberwiseClone();
                n.gameObject = g;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (var child in s.transform.children)
                Copy(child.gameObject, g.transform, map);
            return g;
        }

        public static void Destroy(Object o, float t = 0) => Engine.Destroy(o, t);
        public static T[] FindObjectsOfType<T>() => Engine.Live(true).OfType<T>().ToArray();
        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>
        /// With no receiver this does nothing, while Unity's default options log an error.
        /// </summary>
        public void SendMessage(string method, object arg)
        {
            foreach (var c in gameObject.components.ToArray())
                Engine.Call(c, method, arg);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string method, float time) => InvokeRepeating(method, time, -1);
        public void InvokeRepeating(string method, float time, float repeat) =>
            Engine.timers.Add(new Engine.Timer { target = this, method = method, left = time, repeat = repeat });

        public void StartCoroutine(IEnumerator routine)
        {
            // Whatever the routine yields, it resumes once per frame here; Unity honours yield
            // instructions such as WaitForSeconds.
            if (routine.MoveNext())
                Engine.routines.Add((this, routine));
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new();
        internal List<Component> components = new();
        public Transform transform;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Engine.Wake();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public void SetActive(bool value)
        {
            // Only Awake can follow here; Unity also calls OnEnable and OnDisable, which this
            // engine never calls.
            activeSelf = value;
            Engine.Wake();
        }

        /// <summary>
        /// Only exact names match here; Unity's Find also takes a path with slashes.
        /// </summary>
        public static GameObject Find(string name) => all.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal List<Transform> children = new();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        // Setting the parent keeps the local position and rotation.
        public Transform parent
        {
            get => parentTransform;
            // Unity's parent setter keeps the world position instead, so the results differ
            // whenever either parent is moved or rotated.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            // No scale is modelled here; Unity's world position also applies each parent's scale.
            get => parent ? parent.rotation * localPosition + parent.position : localPosition;
            set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
        }

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up => rotation * Vector3.up;

        // Unity's order: z, then x, then y, in degrees from 0 to 360.
        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = forward, r = rotation * Vector3.right, u = up;
                return new Vector3(Deg(MathF.Asin(Math.Clamp(-f.y, -1, 1))), Deg(MathF.Atan2(f.x, f.z)), Deg(MathF.Atan2(r.y, u.y)));
            }
        }

        static float Deg(float radians) => (radians * 180 / MathF.PI + 360) % 360;

        public void LookAt(Transform target) => forward = target.position - position;
        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
        public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);
        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 down => new(0, -1, 0);
        public static Vector3 forward => new(0, 0, 1);
        public static Vector3 right => new(1, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
        public static implicit operator N.Vector3(Vector3 v) => new(v.x, v.y, v.z);
        public static implicit operator Vector3(N.Vector3 v) => new(v.X, v.Y, v.Z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }

    public struct Quaternion
    {
        N.Quaternion q;
        Quaternion(N.Quaternion q) { this.q = q; }
        const float Rad = MathF.PI / 180;
        public static Quaternion identity => new(N.Quaternion.Identity);
        public static Quaternion Euler(Vector3 e) => new(N.Quaternion.CreateFromYawPitchRoll(e.y * Rad, e.x * Rad, e.z * Rad));
        public static Quaternion Inverse(Quaternion r) => new(N.Quaternion.Inverse(r.q));

        public static Quaternion LookRotation(Vector3 f)
        {
            float length = ((N.Vector3)f).Length();
            return length == 0 ? identity : Euler(new Vector3(MathF.Asin(-f.y / length) / Rad, MathF.Atan2(f.x, f.z) / Rad, 0));
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegrees)
        {
            float angle = 2 * MathF.Acos(MathF.Min(1, MathF.Abs(N.Quaternion.Dot(from.q, to.q)))) / Rad;
            return angle == 0 ? to : new(N.Quaternion.Slerp(from.q, to.q, MathF.Min(1, maxDegrees / angle)));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.q * b.q);
        public static Vector3 operator *(Quaternion r, Vector3 v) => N.Vector3.Transform(v, r.q);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new(1, 0, 0);
        public static Color green => new(0, 1, 0);
        public static Color yellow => new(1, 0.92156863f, 0.015686275f);
        public static Color operator *(Color c, float f) => new(c.r * f, c.g * f, c.b * f, c.a * f);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float unscaledDeltaTime => Engine.frame;
        /// <summary>
        /// This is a fixed 1/30 s times timeScale here; Unity measures each frame's real duration.
        /// </summary>
        public static float deltaTime => Engine.frame * timeScale;
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        // Prefabs that the host builds on request, kept out of the scene.
        public static Dictionary<string, Func<GameObject>> prefabs = new();

        public static Object Load(string path)
        {
            int count = GameObject.all.Count;
            Engine.building++;
            // A missing path throws here, while Unity returns null.
            var prefab = prefabs[path]();
            Engine.building--;
            GameObject.all.RemoveRange(count, GameObject.all.Count - count);
            return prefab;
        }

        public static T Load<T>(string path) where T : TextAsset, new() =>
            new T { name = path, text = File.ReadAllText(Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*")[0]) };

        /// <summary>
        /// Only objects in the scene list are returned, so loaded prefabs are left out; Unity's
        /// version also returns loaded assets.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() => Engine.Live(false).OfType<T>().ToArray();
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values are kept in memory only and are lost when the program ends; Unity saves them to
        /// disk.
        /// </summary>
        static Dictionary<string, object> values = new();
        public static int GetInt(string key, int defaultValue = 0) => values.GetValueOrDefault(key) is int v ? v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0) => values.GetValueOrDefault(key) is float v ? v : defaultValue;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static bool quitRequested;
        public static string loadedLevelName => Engine.scene;

        public static void Quit()
        {
            // This only ends the host's command loop; Unity quits the player application.
            quitRequested = true;
            Console.WriteLine("Application.Quit");
        }
    }

    public static class Random
    {
        static System.Random random = new();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator LayerMask(int mask) => new() { value = mask };
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        // Only active BoxColliders, as boxes along the world axes around their transform.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            hit = default;
            float best = maxDistance;
            N.Vector3 o = origin, d = direction;
            foreach (var box in Object.FindObjectsOfType<BoxCollider>().Where(b => (1 << b.gameObject.layer & layerMask) != 0))
            {
                N.Vector3 c = box.transform.position, h = (N.Vector3)box.size / 2;
                N.Vector3 a = (c - h - o) / d, b = (c + h - o) / d, near = N.Vector3.Min(a, b), far = N.Vector3.Max(a, b);
                float t0 = MathF.Max(near.X, MathF.Max(near.Y, near.Z)), t1 = MathF.Min(far.X, MathF.Min(far.Y, far.Z));
                if (t0 >= 0 && t0 <= t1 && t0 < best)
                {
                    best = t0;
                    hit.point = o + d * t0;
                }
            }
            return best < maxDistance;
        }
    }

    public class BoxCollider : Component
    {
        public Vector3 size = new(1, 1, 1);
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Nothing here simulates bodies, so a Rigidbody never moves or falls as it would under
        /// Unity's physics.
        /// </summary>
        public Vector3 centerOfMass;
    }

    public class Camera : Behaviour
    {
    }

    public class Animator : Behaviour
    {
        public string state;
        public float speed = 1;
        public void CrossFade(string stateName, float transition) => state = stateName;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine(name + " plays " + clip.name);
    }

    public class Material : Object
    {
        public Color color = new(1, 1, 1);
    }

    public class Renderer : Component
    {
        public Material material = new();
    }

    /// <summary>
    /// The frame loop that Unity runs. The host builds a named scene through BuildScene and runs
    /// frames of 1/30 s with Run.
    /// </summary>
    public static class Engine
    {
        public const float frame = 1f / 30;
        public static Action<string> BuildScene;
        internal static string scene, pending;
        internal static int building;
        internal class Timer { public Object target; public string method; public float left, repeat; }
        internal static List<Timer> timers = new();
        internal static List<(MonoBehaviour b, IEnumerator e)> routines = new();

        internal static IEnumerable<Component> Live(bool activeOnly) =>
            GameObject.all.Where(g => !activeOnly || g.activeInHierarchy).SelectMany(g => g.components).ToArray();

        static MonoBehaviour[] Behaviours() => Live(true).OfType<MonoBehaviour>().Where(b => b.enabled).ToArray();

        internal static void Call(object target, string method, object arg = null)
        {
            var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        // Awake of every active component that has not had it.
        internal static void Wake()
        {
            if (building > 0)
                return;
            foreach (var b in Live(true).OfType<MonoBehaviour>().Where(b => !b.awoken))
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        internal static void Destroy(Object o, float t)
        {
            if (t > 0)
                timers.Add(new Timer { target = o, left = t, repeat = -1 });
            // A zero delay destroys the object at once here, so later code in the same frame can
            // no longer find it; Unity destroys it at the end of the frame.
            if (t > 0 || !o)
                return;
            o.destroyed = true;
            if (o is GameObject g)
            {
                foreach (var child in g.transform.children.ToArray())
                    Destroy(child.gameObject, 0);
                foreach (var c in g.components.ToArray())
                    Destroy(c, 0);
                GameObject.all.Remove(g);
                g.transform.parent?.children.Remove(g.transform);
            }
            else if (o is Component c)
            {
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour { awoken: true })
                    Call(c, "OnDestroy");
            }
        }

        public static void Run(float seconds)
        {
            for (int i = 0, n = Math.Max(1, (int)MathF.Round(seconds / frame)); i < n; i++)
                Frame();
        }

        static void Frame()
        {
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in Behaviours().Where(b => b.started))
                Call(b, "Update");
            routines.RemoveAll(r => !r.b || !r.b.gameObject.activeInHierarchy || !r.e.MoveNext());
            foreach (var t in timers.ToArray())
            {
                if (t.target && (t.left -= Time.deltaTime) > 0)
                    continue;
                if (!t.target || t.repeat < 0)
                    timers.Remove(t);
                else
                    t.left += t.repeat;
                if (t.method == null)
                    Destroy(t.target, 0);
                else if (t.target)
                    Call(t.target, t.method);
            }
            foreach (var b in Behaviours().Where(b => b.started))
                Call(b, "LateUpdate");
            DG.Tweening.DOTween.Update();
            if (pending != null)
                Load();
        }

        // Unity's scene change: the old scene's objects go (OnDestroy runs), then the new one is built.
        static void Load()
        {
            scene = pending;
            pending = null;
            foreach (var g in GameObject.all.Where(g => g.transform.parent == null).ToArray())
                Destroy(g, 0);
            building++;
            BuildScene(scene);
            building--;
            Wake();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string name) => Engine.pending = name;
    }
}
