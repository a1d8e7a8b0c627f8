// Stand-in for the Unity engine (its player loop): what Unity does between the game's scripts.
// It loads scenes through the builder the player hands it, sends the lifecycle messages, runs
// coroutines in scaled time, reports trigger overlaps and ends each frame. Not the engine itself.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives the stub engine's frame loop. LoadScene removes every root not kept by
    /// DontDestroyOnLoad. It then lets SceneBuilder create the new objects, holding back Awake and
    /// OnEnable while building is set, and afterwards brings the active root trees alive. Frame
    /// advances scaled time, reports trigger entries, sends Start and then Update, steps
    /// coroutines, clears the one-frame input, carries out queued Destroy calls and only then loads
    /// a requested scene. Messages are found by reflection on name and argument count and cached
    /// per type; exceptions thrown in them are printed and kept in Errors instead of stopping the
    /// loop.
    /// </summary>
    public static class Host
    {
        /// <summary>The fixed frame step in seconds of game time.</summary>
        public const float Step = 1f / 30f;

        /// <summary>While true, new GameObjects are assets (prefabs): never in a scene, never alive.</summary>
        public static bool CreatingAssets;

        public static bool QuitRequested;

        /// <summary>Builds the named scene's objects; set by the player.</summary>
        public static Action<string> SceneBuilder;

        public static string SceneName { get; private set; }

        /// <summary>Every error a script raised or logged since the last Reset.</summary>
        public static readonly List<string> Errors = new List<string>();

        internal static string pendingScene;
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        private static bool building;
        private static int frame;

        /// <summary>Ends every object, as a fresh start of the application would.</summary>
        public static void Reset(string persistentDataPath, int seed)
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            touching.Clear();
            Errors.Clear();
            pendingScene = null;
            QuitRequested = false;
            Time.timeScale = 1;
            Time.time = 0;
            Input.keyDown = KeyCode.None;
            Input.mouseDown = false;
            Application.persistentDataPath = persistentDataPath;
            Random.InitState(seed);
        }

        /// <summary>Replaces the scene: all but DontDestroyOnLoad objects go, then the new scene is built and comes alive.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in Roots())
            {
                if (!go.dontDestroy)
                {
                    DestroyNow(go);
                }
            }
            SceneName = name;
            Console.WriteLine("scene: " + name);
            int first = objects.Count;
            building = true;
            try
            {
                SceneBuilder(name);
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.GetRange(first, objects.Count - first).ToArray())
            {
                if (go.transform.parent == null && go.activeSelf)
                {
                    Propagate(go, true);
                }
            }
            FlushDestroys();
        }

        /// <summary>Runs one frame: triggers, Start, Update, coroutines, then the end of the frame.</summary>
        public static void Frame()
        {
            frame++;
            Time.time += Time.deltaTime;
            Triggers();
            var behaviours = new List<MonoBehaviour>(LiveBehaviours());
            foreach (MonoBehaviour b in behaviours)
            {
                if (!b.started && b.live && b.enabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.live && b.enabled)
                {
                    Send(b, "Update");
                }
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                // A coroutine started or resumed in this frame waits for the next one. One waiting
                // on another coroutine resumes in the frame after that one ends, and any other
                // yielded value waits a single frame.
                if (co.done || co.yieldFrame >= frame)
                {
                    continue;
                }
                var wait = co.waitingFor as WaitForSeconds;
                var child = co.waitingFor as Coroutine;
                if ((wait != null && Time.time + 1e-6 < co.resumeAt) || (child != null && !child.done))
                {
                    continue;
                }
                Advance(co);
            }
            coroutines.RemoveAll(co => co.done);
            Input.keyDown = KeyCode.None;
            Input.mouseDown = false;
            FlushDestroys();
            if (pendingScene != null)
            {
                string next = pendingScene;
                pendingScene = null;
                LoadScene(next);
            }
        }

        /// <summary>Sends a message such as OnApplicationPause or OnApplicationQuit to every live behaviour.</summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour b in new List<MonoBehaviour>(LiveBehaviours()))
            {
                Send(b, message, args);
            }
        }

        public static IEnumerable<GameObject> Roots()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.destroyed)
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<Collider2D> LiveColliders()
        {
            foreach (GameObject go in LiveObjects())
            {
                foreach (Collider2D c in go.GetComponents<Collider2D>())
                {
                    if (c.enabled)
                    {
                        yield return c;
                    }
                }
            }
        }

        private static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            foreach (GameObject go in LiveObjects())
            {
                foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
                {
                    if (b.live)
                    {
                        yield return b;
                    }
                }
            }
        }

        internal static void Register(GameObject go)
        {
            Enroll(go);
            if (!building && go.activeInHierarchy)
            {
                Propagate(go, true);
            }
        }

        private static void Enroll(GameObject go)
        {
            if (go.registered)
            {
                return;
            }
            go.registered = true;
            objects.Add(go);
            foreach (Transform child in go.transform.children)
            {
                Enroll(child.gameObject);
            }
        }

        /// <summary>Brings a subtree alive (Awake, OnEnable) or puts it to rest (OnDisable, coroutines end).</summary>
        internal static void Propagate(GameObject go, bool active)
        {
            if (building || !go.registered)
            {
                return;
            }
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                if (active && !go.activeInHierarchy)
                {
                    return;
                }
                if (active)
                {
                    Activate(b);
                }
                else
                {
                    Deactivate(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Propagate(child.gameObject, active);
                }
            }
        }

        internal static void Activate(MonoBehaviour b)
        {
            if (building || b.live || !b.gameObject.registered)
            {
                return;
            }
            b.live = true;
            if (!b.awakened)
            {
                b.awakened = true;
                Send(b, "Awake");
            }
            if (b.enabled && b.live)
            {
                Send(b, "OnEnable");
            }
        }

        private static void Deactivate(MonoBehaviour b)
        {
            if (!b.live)
            {
                return;
            }
            b.live = false;
            if (b.enabled)
            {
                Send(b, "OnDisable");
            }
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == b)
                {
                    co.done = true;
                }
            }
        }

        internal static void Advance(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                co.done = true;
                Report(e);
                return;
            }
            co.waitingFor = co.routine.Current;
            co.yieldFrame = frame;
            var wait = co.waitingFor as WaitForSeconds;
            if (wait != null)
            {
                co.resumeAt = Time.time + wait.seconds;
            }
        }

        /// <summary>
        /// Only entry is reported: no OnTriggerStay2D or OnTriggerExit2D is sent as in Unity, and
        /// no Rigidbody2D is needed. When both colliders are triggers, the pair is seen in both
        /// orders, so each side gets the entry twice.
        /// </summary>
        private static void Triggers()
        {
            var colliders = new List<Collider2D>(LiveColliders());
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (Collider2D trigger in colliders)
            {
                if (!trigger.isTrigger)
                {
                    continue;
                }
                foreach (Collider2D other in colliders)
                {
                    if (ReferenceEquals(other, trigger) || !other.enabled || !other.gameObject.activeInHierarchy || !trigger.Overlaps(other))
                    {
                        continue;
                    }
                    now.Add((trigger, other));
                    if (!touching.Contains((trigger, other)))
                    {
                        SendTo(trigger.gameObject, "OnTriggerEnter2D", other);
                        SendTo(other.gameObject, "OnTriggerEnter2D", trigger);
                    }
                }
            }
            touching = now;
        }

        private static void SendTo(GameObject go, string message, params object[] args)
        {
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                if (b.live)
                {
                    Send(b, message, args);
                }
            }
        }

        private static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo method = FindMessage(b.GetType(), message, args.Length);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        private static MethodInfo FindMessage(Type type, string message, int argCount)
        {
            string key = type.FullName + "." + message + "/" + argCount;
            MethodInfo found;
            if (messages.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == message && m.GetParameters().Length == argCount)
                    {
                        found = m;
                    }
                }
            }
            messages[key] = found;
            return found;
        }

        private static void Report(Exception e)
        {
            Console.WriteLine("error: " + e);
            Errors.Add(e.ToString());
        }

        private static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                GameObject[] queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (GameObject go in queue)
                {
                    DestroyNow(go);
                }
            }
        }

        /// <summary>
        /// Only OnDisable reaches an active object's behaviours; OnDestroy, which Unity sends, is
        /// never sent here.
        /// </summary>
        private static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            if (go.activeInHierarchy)
            {
                Propagate(go, false);
            }
            if (go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
            }
            MarkDestroyed(go);
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            foreach (Transform child in go.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }
    }
}
