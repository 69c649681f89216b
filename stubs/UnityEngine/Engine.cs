// Stand-in for the Unity engine: the frame loop, time, input, logging, cursor, camera and attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // The engine's loop, which the start calls once a frame. Not an engine type: the start's handle on the loop.
    public static class Engine
    {
        internal class Repeat
        {
            public MonoBehaviour behaviour;
            public string method;
            public float next, rate;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(GameObject obj, float due)> destroys = new List<(GameObject, float)>();
        internal static List<Repeat> invokes = new List<Repeat>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // Empties the scene and the clocks, for a new scene.
        public static void Reset()
        {
            objects.Clear();
            destroys.Clear();
            invokes.Clear();
            touching.Clear();
            Time.time = 0;
            Input.SetFrame(new KeyCode[0]);
            Input.SetFrame(new KeyCode[0]);
            Cursor.lockState = CursorLockMode.None;
            Mirror.NetworkServer.active = Mirror.NetworkClient.active = false;
        }

        // Keeps an object out of the loop until it is instantiated, as a prefab is.
        public static GameObject Prefab(GameObject go)
        {
            objects.RemoveAll(go.Tree().Contains);
            return go;
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var body in All<Rigidbody>())
            {
                // Bodies only move by their velocity here; Unity's Rigidbody also applies gravity
                // and collisions.
                body.transform.position += body.velocity * deltaTime;
            }
            Triggers();
            var live = All<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (var b in live.Where(b => !b.started))
            {
                Wake(b);
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in live.Where(b => b && b.enabled && b.gameObject.activeInHierarchy))
            {
                Send(b, "Update");
            }
            foreach (var r in invokes.ToList())
            {
                for (; r.behaviour && r.next <= Time.time; r.next += r.rate)
                {
                    Send(r.behaviour, r.method);
                }
            }
            foreach (var b in All<MonoBehaviour>())
            {
                b.AfterUpdate();
            }
            foreach (var d in destroys.Where(d => d.due <= Time.time).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
        }

        internal static List<T> All<T>() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        // Calls a message by name on the script's type, private ones included.
        internal static void Send(MonoBehaviour b, string name, params object[] args)
        {
            var key = (b.GetType(), name);
            if (!messages.TryGetValue(key, out var method))
            {
                messages[key] = method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            if (b && method != null)
            {
                method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }

        internal static void DestroyNow(GameObject go)
        {
            if (!go)
            {
                return;
            }
            var tree = go.Tree().ToList();
            foreach (var b in tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
            {
                Send(b, "OnDestroy");
            }
            foreach (var g in tree)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
                objects.Remove(g);
            }
            go.transform.parent?.children.Remove(go.transform);
        }

        // OnTriggerEnter and OnTriggerExit go to both objects when a trigger starts or stops overlapping a collider.
        static void Triggers()
        {
            var colliders = All<Collider>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    // Any overlap involving a trigger counts here; Unity sends trigger messages
                    // only when one of the two also has a Rigidbody or CharacterController.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.Overlaps(b))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach (var (a, b) in touching.Except(now).Where(p => p.Item1 && p.Item2).ToList())
            {
                Tell(a, b, "OnTriggerExit");
            }
            foreach (var (a, b) in now.Except(touching).ToList())
            {
                Tell(a, b, "OnTriggerEnter");
            }
            touching = now;
        }

        static void Tell(Collider a, Collider b, string message)
        {
            foreach (var m in a.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                Send(m, message, b);
            }
            foreach (var m in b.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                Send(m, message, a);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        None, A, D, F, G, R, S, W, Space, Mouse0
    }

    // Input held during the current frame, as the start sets it.
    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        static float mouseX, mouseY;

        public static void SetFrame(IEnumerable<KeyCode> keys, float mouseX = 0, float mouseY = 0)
        {
            (before, held) = (held, new HashSet<KeyCode>(keys));
            (Input.mouseX, Input.mouseY) = (mouseX, mouseY);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && before.Contains(key);
        public static bool GetMouseButton(int button) => button == 0 && GetKey(KeyCode.Mouse0);
        public static bool GetMouseButtonDown(int button) => button == 0 && GetKeyDown(KeyCode.Mouse0);
        public static bool GetButtonDown(string buttonName) => buttonName == "Jump" && GetKeyDown(KeyCode.Space);

        /// <summary>
        /// Keys give -1, 0 or 1 at once; Unity's GetAxis smooths keyboard axes toward those values
        /// over several frames, which GetAxisRaw does not.
        /// </summary>
        public static float GetAxis(string axisName) => axisName switch
        {
            "Horizontal" => (GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.A) ? 1 : 0),
            "Vertical" => (GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.S) ? 1 : 0),
            "Mouse X" => mouseX,
            "Mouse Y" => mouseY,
            _ => 0
        };
    }

    // Logs go to standard error, so standard output stays the start's.
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
    }

    public enum CursorLockMode
    {
        None, Locked, Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public class Camera : MonoBehaviour
    {
        public bool orthographic;

        public static Camera main => Engine.objects.Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
