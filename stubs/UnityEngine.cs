// Stands in for the Unity engine (UnityEngine and UnityEngine.SceneManagement): objects, components,
// the scene and the host's frame step with its messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a || b ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other && this == other;
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Transform parent = null)
        {
            // Copies only this object's own components, field by field, unlike Unity, which also
            // clones children and redirects references inside the hierarchy to the copies; the
            // clone's Awake waits for the next Engine.Step instead of running at once.
            GameObject copy = new GameObject(original.name + "(Clone)") { layer = original.layer, activeSelf = original.activeSelf };
            copy.components.Clear();
            foreach (Component c in original.components)
            {
                Component clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour b) { b.awoken = b.started = false; }
                copy.components.Add(clone);
            }
            copy.transform = copy.GetComponent<Transform>();
            copy.transform.parent = parent;
            return copy;
        }

        public static void Destroy(Object o)
        {
            // Takes effect at once and accepts only GameObjects, unlike Unity, which also destroys
            // components and delays destruction to the end of the frame.
            GameObject g = (GameObject)o;
            if (!g) { return; }
            foreach (MonoBehaviour b in g.Behaviours().Where(b => b.awoken))
            {
                if (g.activeInHierarchy && b.enabled) { Engine.Send(b, "OnDisable"); }
                Engine.Send(b, "OnDestroy");
            }
            Engine.StopAll(g);
            g.components.ForEach(c => c.destroyed = true);
            g.destroyed = true;
            Engine.scene.Remove(g);
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
            Engine.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public enum FindObjectsSortMode { None, InstanceID }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public int layer;
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public bool activeInHierarchy { get => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy); }

        internal IEnumerable<MonoBehaviour> Behaviours() => components.OfType<MonoBehaviour>().ToList();

        /// <summary>
        /// Messages go only to this object's own behaviours, unlike Unity, which also reaches
        /// active children; an object first activated here is awoken at the next step rather than
        /// at once.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value) { return; }
            activeSelf = value;
            if (!value) { Engine.StopAll(this); }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.awoken && b.enabled))
            {
                Engine.Send(b, value ? "OnEnable" : "OnDisable");
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// The new component's Awake runs at the next Engine.Step, unlike Unity, where AddComponent
        /// on an active object calls it at once.
        /// </summary>
        Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type required in r.types.Where(t => !components.Any(t.IsInstanceOfType))) { AddComponent(required); }
            }
            Component c = (Component)System.Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get => gameObject.transform; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
        public Transform parent;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public void StartCoroutine(IEnumerator routine) => Engine.Start(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.routines.RemoveAll(r => r.routine == routine);
    }

    /// <summary>The host side: the scene, the frame step, messages and coroutines.</summary>
    public static class Engine
    {
        internal class Routine { public MonoBehaviour owner; public IEnumerator routine; public double since; public int frame; }

        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        static double _clock;
        static int _frame;

        internal static void Send(MonoBehaviour b, string message) =>
            b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(b, null);

        internal static void Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext()) { routines.Add(new Routine { owner = owner, routine = routine, since = _clock, frame = _frame }); }
        }

        internal static void StopAll(GameObject g) => routines.RemoveAll(r => r.owner.gameObject == g);

        static void Each(Func<MonoBehaviour, bool> when, string message)
        {
            foreach (MonoBehaviour b in Live().Where(when).ToList())
            {
                if (b && b.enabled && b.gameObject.activeInHierarchy) { Send(b, message); }
            }
        }

        static IEnumerable<MonoBehaviour> Live() => scene.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.Behaviours());

        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void Step(float frameLength)
        {
            SceneManagement.SceneManager.LoadPending();
            Time.deltaTime = frameLength * Time.timeScale;
            _clock += Time.deltaTime;
            _frame++;

            List<MonoBehaviour> fresh;
            while ((fresh = Live().Where(b => !b.awoken).ToList()).Count > 0)
            {
                foreach (MonoBehaviour b in fresh)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                    if (b && b.enabled) { Send(b, "OnEnable"); }
                }
            }

            Each(b => b.awoken && !b.started, "Start");
            Live().ToList().ForEach(b => b.started |= b.awoken && b.enabled);
            Each(b => b.started, "Update");

            foreach (Routine r in routines.ToList())
            {
                if (!routines.Contains(r) || r.frame == _frame) { continue; }
                if (r.routine.Current is WaitForSeconds w && _clock - r.since < w.seconds) { continue; }
                if (r.routine.MoveNext()) { r.since = _clock; r.frame = _frame; }
                else { routines.Remove(r); }
            }

            Each(b => b.started, "LateUpdate");
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public static class Physics
    {
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            int count = 0;
            foreach (Collider c in Object.FindObjectsByType<Collider>(FindObjectsSortMode.None))
            {
                // Tests only the distance to each collider's transform position, unlike Unity,
                // which tests the collider's shape and size.
                if (count < results.Length && Vector3.Distance(c.transform.position, position) <= radius
                    && (layerMask & (1 << c.gameObject.layer)) != 0
                    && !(c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore))
                {
                    results[count++] = c;
                }
            }
            return count;
        }
    }

    public struct LayerMask
    {
        internal static string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static string LayerToName(int layer) => names[layer];
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f;
        public bool isPlaying;
        /// <summary>
        /// isPlaying stays true after Play, unlike Unity, where it turns false once the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> _parameters = new Dictionary<string, bool>();
        public void SetTrigger(string name) => _parameters[name] = true;
        public void SetBool(string name, bool value) => _parameters[name] = value;
        public bool GetBool(string name) => _parameters.TryGetValue(name, out bool value) && value;
    }

    public class Sprite : Object { }

    public static class Gizmos
    {
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Application
    {
        public static bool isMobilePlatform;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed width, unlike Unity, which reports the real screen.
        /// </summary>
        public static int width = 1920;
    }

    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public class RequireComponent : Attribute
    {
        internal Type[] types;
        public RequireComponent(params Type[] types) { this.types = types; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>Host side: the builder of each build index's scene.</summary>
        public static Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static Scene _active;
        static int? _pending;

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(int buildIndex) => _pending = buildIndex;

        internal static void LoadPending()
        {
            if (_pending == null) { return; }
            _active.buildIndex = _pending.Value;
            _pending = null;
            Engine.scene.ToList().ForEach(Object.Destroy);
            builders[_active.buildIndex]();
        }
    }
}
