// Stand-in for the Unity engine (UnityEngine, UnityEngine.Audio): the members the mod calls, and a frame loop
// (Engine.RunFrame, not a Unity member) that sends the engine's messages and runs coroutines. It has no
// rendering, physics, rotation, scale or sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661 // equality stays by reference; only a destroyed object also equals null
    public class Object
    {
        internal static readonly List<Object> Live = new List<Object>();
        bool destroyed;

        public Object() { Live.Add(this); }

        public string name { get; set; }

        public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : !Gone(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        static bool Gone(Object o) => ReferenceEquals(o, null) || o.destroyed;

        /// <summary>Destroys at once: a behaviour gets OnDisable (if it was running), then OnDestroy.</summary>
        public static void Destroy(Object obj)
        {
            // Unity waits until the end of the current frame to destroy an object, but this stub
            // sends OnDisable and OnDestroy and removes the object before Destroy returns.
            if (obj == null) return;
            if (obj is GameObject go) foreach (var c in go.components.ToArray()) Destroy(c);
            if (obj is Behaviour b && b.enabled && b.gameObject.activeInHierarchy) b.Send("OnDisable");
            if (obj is Component component)
            {
                component.Send("OnDestroy");
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
            Live.Remove(obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Live.OfType<T>().Where(o => !(o is Component c) || c.gameObject.activeInHierarchy).ToArray();
    }
#pragma warning restore CS0660, CS0661

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live.OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Unity sends OnEnable or OnDisable to the object's enabled behaviours when its active
        /// state changes, but this stub only sets the flag and sends nothing.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            component.Send("Awake");
            if (component is Behaviour b && b.enabled && activeInHierarchy) b.Send("OnEnable");
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => transform.SelfAndDescendants()
            .Where(t => includeInactive || t.gameObject.activeInHierarchy)
            .SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

        /// <summary>Calls an engine message (a method found by name); one that returns IEnumerator runs as a coroutine.</summary>
        internal void Send(string message)
        {
            var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, Type.EmptyTypes, null);
            if (method?.Invoke(this, null) is IEnumerator routine) ((MonoBehaviour)this).StartCoroutine(routine);
        }
    }

    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 localPosition;

        /// <summary>The world position; children follow their parent.</summary>
        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        /// <summary>Setting the parent keeps the world position.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Vector3 TransformPoint(Vector3 point) => position + point;

        /// <summary>
        /// Unity rotates the direction by the transform's rotation, but this stub returns it
        /// unchanged, and TransformPoint above only adds the position.
        /// </summary>
        public Vector3 TransformDirection(Vector3 direction) => direction;

        internal IEnumerable<Transform> SelfAndDescendants() =>
            new[] { this }.Concat(children.SelectMany(c => c.SelfAndDescendants()));
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject.activeInHierarchy) Send(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.Start(this, routine);

        public void StopAllCoroutines() => Engine.Stop(this);
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public static class Engine
    {
        sealed class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator body;
            internal int frame;
            internal double due;
        }

        static readonly List<Routine> routines = new List<Routine>();
        static int frame;
        static double realtime;

        internal static void Start(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
        }

        internal static void Stop(MonoBehaviour owner) => routines.RemoveAll(r => ReferenceEquals(r.owner, owner));

        /// <summary>
        /// Runs one frame of the given length: advances Time.time and the real clock, runs Start once, then
        /// FixedUpdate and LateUpdate on enabled behaviours of active objects, then the coroutines that are due.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            frame++;
            Time.time += seconds;
            realtime += seconds;
            var behaviours = Object.Live.OfType<MonoBehaviour>().ToArray();
            foreach (var b in behaviours)
                if (Runs(b) && !b.started) { b.started = true; b.Send("Start"); }
            foreach (var b in behaviours) if (Runs(b)) b.Send("FixedUpdate");
            foreach (var b in behaviours) if (Runs(b)) b.Send("LateUpdate");
            routines.RemoveAll(r => r.owner == null);
            foreach (var routine in routines.ToArray())
                if (routines.Contains(routine) && routine.frame < frame && routine.due <= realtime) Step(routine);
        }

        static bool Runs(MonoBehaviour b) => b != null && b.enabled && b.gameObject.activeInHierarchy;

        // Runs a coroutine to its next yield: null waits a frame, WaitForSecondsRealtime its seconds.
        static void Step(Routine routine)
        {
            if (!routine.body.MoveNext()) { routines.Remove(routine); return; }
            routine.frame = frame;
            routine.due = realtime + ((routine.body.Current as WaitForSecondsRealtime)?.seconds ?? 0f);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);

        public float sqrMagnitude => x * x + y * y + z * z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Bounds
    {
        Vector3 low, high;

        public Bounds(Vector3 center, Vector3 size)
        {
            low = center - size * 0.5f;
            high = center + size * 0.5f;
        }

        public Vector3 min => low;

        public void Encapsulate(Bounds bounds)
        {
            low = new Vector3(Math.Min(low.x, bounds.low.x), Math.Min(low.y, bounds.low.y), Math.Min(low.z, bounds.low.z));
            high = new Vector3(Math.Max(high.x, bounds.high.x), Math.Max(high.y, bounds.high.y), Math.Max(high.z, bounds.high.z));
        }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    /// <summary>Writes to the console with the level shown.</summary>
    public static class Debug
    {
        /// <summary>
        /// The context argument is ignored here, while the Unity editor uses it to select the
        /// logged object when the message is clicked.
        /// </summary>
        public static void Log(object message, Object context) => Write("Info", message);
        public static void LogWarning(object message, Object context) => Write("Warning", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        static void Write(string level, object message) => Console.WriteLine("[" + level + "] " + message);
    }

    /// <summary>No physics runs: a body only has a position (its transform's) and the values set on it.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void WakeUp() { }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        /// <summary>Not a Unity member: the size of the box, around the transform, that the scene gives it.</summary>
        public Vector3 size;

        public Bounds bounds => new Bounds(transform.position, size);
    }

    public class Material : Object { }

    /// <summary>No sound is made: a source only keeps its settings and whether it plays.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public bool mute;
        public float volume = 1f, maxDistance = 500f;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    /// <summary>A clip holds no data: loading one marked Unloaded loads it; a scene may mark a broken one Failed.</summary>
    public class AudioClip : Object
    {
        public AudioDataLoadState loadState;

        public bool LoadAudioData()
        {
            if (loadState == AudioDataLoadState.Unloaded) loadState = AudioDataLoadState.Loaded;
            return loadState == AudioDataLoadState.Loaded;
        }
    }

    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public sealed class DisallowMultipleComponent : Attribute { }

    /// <summary>
    /// Unity adds the required component when this one is added, but this attribute does nothing,
    /// so AddComponent here never adds it.
    /// </summary>
    public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }

    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        internal readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

        /// <summary>Its groups whose path (here, the name) contains subPath.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => groups.Where(g => g.name.Contains(subPath)).ToArray();
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(AudioMixer mixer, string name)
        {
            audioMixer = mixer;
            this.name = name;
            mixer.groups.Add(this);
        }

        public AudioMixer audioMixer { get; }
    }
}
