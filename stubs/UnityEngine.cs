// Stand-in for the Unity engine (UnityEngine): only the members the game calls. Engine.Step runs
// one frame the way the engine's player loop would.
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
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => ((N.Vector3)this).Length();
        public Vector3 normalized => magnitude > 0 ? N.Vector3.Normalize(this) : zero;

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 operator +(Vector3 a, Vector3 b) => (N.Vector3)a + (N.Vector3)b;
        public static Vector3 operator -(Vector3 a, Vector3 b) => (N.Vector3)a - (N.Vector3)b;
        public static Vector3 operator *(Vector3 a, float d) => (N.Vector3)a * d;
        public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
        public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
        public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";
    }

    public struct Quaternion
    {
        N.Quaternion value;

        Quaternion(N.Quaternion value) { this.value = value; }

        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion(N.Quaternion.CreateFromYawPitchRoll(float.DegreesToRadians(y), float.DegreesToRadians(x), float.DegreesToRadians(z)));

        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(MathF.Atan2(f.x, f.z), -MathF.Asin(f.y), 0));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(N.Quaternion.Inverse(q.value));
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.value * b.value);
        public static Vector3 operator *(Quaternion q, Vector3 v) => N.Vector3.Transform(v, q.value);
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) { generator = new System.Random(seed); }
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
        public static int Range(int min, int max) => generator.Next(min, max);

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do { v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); } while (v.magnitude > 1);
                return v;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Application
    {
        static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");

        /// <summary>
        /// Unity's persistentDataPath is read-only and set by the platform; this stub adds a
        /// setter, which the tests use, and creates the folder on every read.
        /// </summary>
        public static string persistentDataPath { get { Directory.CreateDirectory(path); return path; } set { path = value; } }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }

    public static class Input
    {
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        /// <summary>
        /// A missing axis gives 0 here with no smoothing, whereas Unity throws for an axis name
        /// that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out float value) ? value : 0;
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public class HideInInspector : Attribute { }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }

    public class WaitForEndOfFrame { }

    public class Object
    {
        public string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject clone = source.Clone(null);
            return original is GameObject ? clone as T : clone.Components[source.Components.IndexOf(original as Component)] as T;
        }

        /// <summary>
        /// Destroy removes the object at once here, whereas Unity delays destruction until after
        /// the current Update loop.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            obj.transform.parent = null;
            Engine.Remove(obj);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Live().SelectMany(o => o.Components).OfType<T>().ToArray();

        internal Object Copy() => (Object)MemberwiseClone();
    }

    public class GameObject : Object
    {
        internal List<Component> Components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Components.Add(new Transform { gameObject = this });
            Engine.Objects.Add(this);
        }

        public Transform transform => (Transform)Components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            Components.Add(component);
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return default;
            }
            T found = GetComponent<T>();
            foreach (Transform child in transform.Children)
            {
                if (found == null)
                {
                    found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                }
            }
            return found;
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject clone = new GameObject(name) { active = active };
            clone.transform.parent = parent;
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localRotation = transform.localRotation;
            foreach (Component component in Components.Skip(1))
            {
                // Components are copied with MemberwiseClone, so reference fields keep pointing at
                // the original's objects, unlike Unity, which remaps references inside the cloned
                // hierarchy.
                Component copy = (Component)component.Copy();
                copy.gameObject = clone;
                clone.Components.Add(copy);
            }
            foreach (Transform child in transform.Children)
            {
                child.gameObject.Clone(clone.transform);
            }
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public new string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new List<Transform>();
        internal Quaternion localRotation = Quaternion.identity;
        Transform parentTransform;

        public Vector3 localPosition;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                parentTransform?.Children.Remove(this);
                parentTransform = value;
                value?.Children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public IEnumerator GetEnumerator() => Children.GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal bool Awoken, Started;

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                Engine.Coroutines.Add((this, routine));
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play only sets isPlaying and plays nothing; the flag stays true until Pause, whereas in
        /// Unity it turns false when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
    }

    public class Animator : Component
    {
        public float speed = 1;

        public void SetBool(string name, bool value) { }
        public void SetLayerWeight(int layerIndex, float weight) { }
    }

    public class TrailRenderer : Component { }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;

        public Vector3 position { get => transform.position; set => transform.position = value; }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public class Camera : Component
    {
        public float fieldOfView = 60;

        /// <summary>
        /// The first Camera found, whereas Unity's Camera.main is the enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float depth = 0.5f / MathF.Tan(fieldOfView * MathF.PI / 360);
            Vector3 local = new Vector3((pos.x / Screen.width - 0.5f) * Screen.width / Screen.height, pos.y / Screen.height - 0.5f, depth);
            return new Ray { origin = transform.position, direction = (transform.rotation * local).normalized };
        }
    }

    public static class Physics
    {
        public static RaycastHit[] SphereCastAll(Ray ray, float radius)
        {
            var hits = new List<RaycastHit>();
            foreach (SphereCollider collider in Object.FindObjectsOfType<SphereCollider>())
            {
                Vector3 toCentre = collider.transform.position - ray.origin;
                float along = N.Vector3.Dot(toCentre, ray.direction);
                float reach = radius + collider.radius;
                float offSquared = N.Vector3.Dot(toCentre, toCentre) - along * along;
                if (along >= 0 && offSquared <= reach * reach)
                {
                    hits.Add(new RaycastHit { collider = collider, distance = along - MathF.Sqrt(reach * reach - offSquared) });
                }
            }
            // Only sphere colliders are tested and hits come back sorted by distance; Unity's
            // SphereCastAll tests every collider type and gives no order.
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }

    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour Owner, IEnumerator Routine)> Coroutines = new List<(MonoBehaviour, IEnumerator)>();
        static readonly HashSet<(Collider, Collider)> Touching = new HashSet<(Collider, Collider)>();

        public static void Reset()
        {
            Objects.Clear();
            Coroutines.Clear();
            Touching.Clear();
        }

        public static void MakePrefab(GameObject prefab) { Remove(prefab); }

        internal static void Remove(GameObject obj)
        {
            Objects.Remove(obj);
            obj.transform.Children.ForEach(child => Remove(child.gameObject));
        }

        internal static List<GameObject> Live() => Objects.Where(o => o.activeInHierarchy).ToList();

        static bool Runs(Component component) => Objects.Contains(component.gameObject) && component.gameObject.activeInHierarchy;

        static void Send(List<MonoBehaviour> behaviours, string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in behaviours.Where(Runs))
            {
                behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, args);
            }
        }

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            List<Component> components = Live().SelectMany(o => o.Components).ToList();
            List<MonoBehaviour> behaviours = components.OfType<MonoBehaviour>().ToList();

            // Awake and Start run at the start of the next Step, whereas Unity calls Awake as soon
            // as a component is added or instantiated.
            Send(behaviours.Where(b => !b.Awoken).ToList(), "Awake");
            behaviours.ForEach(b => b.Awoken = true);
            Send(behaviours.Where(b => !b.Started).ToList(), "Start");
            behaviours.ForEach(b => b.Started = true);

            foreach (Rigidbody body in components.OfType<Rigidbody>())
            {
                // Bodies move by velocity alone, with no gravity, drag or collision response,
                // unlike a Unity Rigidbody, which uses gravity by default.
                body.position += body.velocity * deltaTime;
            }

            List<SphereCollider> colliders = components.OfType<SphereCollider>().ToList();
            foreach (SphereCollider a in colliders)
            {
                // Any two sphere colliders where one is a trigger get OnTriggerEnter, with no
                // Rigidbody needed and no OnTriggerStay or OnTriggerExit, unlike Unity.
                foreach (SphereCollider b in colliders.Where(b => b != a && (a.isTrigger || b.isTrigger)))
                {
                    bool overlap = Vector3.Distance(a.transform.position, b.transform.position) <= a.radius + b.radius;
                    if (overlap && Touching.Add((a, b)))
                    {
                        Send(a.gameObject.Components.OfType<MonoBehaviour>().ToList(), "OnTriggerEnter", b);
                    }
                    else if (!overlap)
                    {
                        Touching.Remove((a, b));
                    }
                }
            }

            Send(behaviours, "Update");

            foreach (var coroutine in Coroutines.ToList())
            {
                // Whatever a coroutine yields is ignored and it resumes once per Step, whereas
                // Unity waits as each yield instruction says.
                if (!Runs(coroutine.Owner) || !coroutine.Routine.MoveNext())
                {
                    Coroutines.Remove(coroutine);
                }
            }
        }
    }
}
