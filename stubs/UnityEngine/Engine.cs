// Stand-in for the engine's player loop, for the host program in example/: scenes registered by
// name and built in code, the frame (Start, FixedUpdate and physics, Update, coroutines, Invoke,
// animators, LateUpdate, rendering, end of frame), life-cycle messages found by name, deferred
// Destroy and scene loading. Nothing here renders.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each Frame advances time by this fixed 1/30 s, whereas the engine's player loop measures
        /// how long each real frame took.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Animator> animators = new List<Animator>();
        internal static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int suspended;
        static string pendingScene;
        static AsyncOperation pendingOperation;
        static float fixedAccumulator;
        internal static bool inFixedStep;

        public static int frameCount { get; private set; }
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Clears every object, scene, timer and setting cache, as a fresh start of the player.
        /// </summary>
        public static void Reset()
        {
            roots.Clear(); pendingDestroy.Clear(); invokes.Clear(); colliders.Clear(); animators.Clear();
            coroutines.Clear(); scenes.Clear(); methods.Clear();
            while (posted.TryDequeue(out _)) { }
            suspended = 0; pendingScene = null; pendingOperation = null; fixedAccumulator = 0; frameCount = 0; QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            PlayerPrefs.Reset();
            EventSystems.EventSystem.current = null;
            AudioListener.volume = 1;
        }

        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

        /// <summary>
        /// Every object in hierarchy order, inactive ones too.
        /// </summary>
        public static IEnumerable<GameObject> AllObjects() =>
            roots.ToList().SelectMany(Walk).Select(t => t.gameObject).Where(go => !go.destroyed);

        internal static IEnumerable<Transform> Walk(Transform t)
        {
            yield return t;
            foreach (var child in t.children.ToList())
                foreach (var d in Walk(child)) yield return d;
        }

        internal static IDisposable Suspend()
        {
            suspended++;
            return new Resume();
        }

        class Resume : IDisposable
        {
            public void Dispose() => suspended--;
        }

        // ---- Life cycle ----

        static IEnumerable<MonoBehaviour> Scripts(GameObject go) => go.components.OfType<MonoBehaviour>().Where(m => !m.destroyed).ToList();

        /// <summary>
        /// Sends Awake and OnEnable, or OnDisable, to the objects under t whose active state changed.
        /// </summary>
        internal static void RefreshActivation(Transform t)
        {
            if (suspended > 0) return;
            foreach (var node in Walk(t).ToList())
            {
                var go = node.gameObject;
                if (go.destroyed) continue;
                bool active = go.activeInHierarchy;
                if (active == go.notifiedActive) continue;
                go.notifiedActive = active;
                foreach (var mb in Scripts(go))
                {
                    if (active) Activate(mb);
                    else Deactivate(mb);
                }
            }
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.owner.notifiedActive || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.enableSent && !mb.destroyed && mb.owner.notifiedActive)
            {
                mb.enableSent = true;
                Call(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (mb.enableSent)
            {
                mb.enableSent = false;
                Call(mb, "OnDisable");
            }
            StopCoroutines(c => c.owner == mb);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Collider col) colliders.Add(col);
            if (c is Animator anim) animators.Add(anim);
            if (suspended == 0 && c is MonoBehaviour mb && c.owner.notifiedActive) Activate(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || !mb.owner.notifiedActive || suspended > 0) return;
            if (mb.enabled) Activate(mb);
            else if (mb.enableSent)
            {
                mb.enableSent = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            var nodes = Walk(go.transform).ToList();
            foreach (var node in nodes)
                foreach (var mb in Scripts(node.gameObject))
                {
                    Deactivate(mb);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
            var t = go.transform;
            if (t.parentTransform != null) t.parentTransform.children.Remove(t);
            else roots.Remove(t);
            foreach (var node in nodes)
            {
                node.gameObject.destroyed = true;
                foreach (var c in node.gameObject.components) Forget(c);
            }
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.destroyed || c is Transform) return;
            if (c is MonoBehaviour mb)
            {
                Deactivate(mb);
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            c.owner.components.Remove(c);
            Forget(c);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is Collider col) colliders.Remove(col);
            if (c is Animator anim) animators.Remove(anim);
            if (c is MonoBehaviour mb) StopCoroutines(co => co.owner == mb);
        }

        // ---- Messages ----

        static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 2 && !m.IsGenericMethod)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = found;
        }

        internal static object Call(MonoBehaviour mb, string name, params object[] args) => Call(mb, name, args, true);

        /// <summary>
        /// Calls the named method, private ones too; an IEnumerator it returns runs as a coroutine
        /// when asked. An exception is written to standard error and the frame goes on.
        /// </summary>
        internal static object Call(MonoBehaviour mb, string name, object[] args, bool runCoroutine)
        {
            var method = FindMethod(mb.GetType(), name);
            if (method == null) return null;
            var parameters = method.GetParameters();
            var actual = new object[parameters.Length];
            for (int i = 0; i < actual.Length; i++) actual[i] = i < args.Length ? args[i] : null;
            try
            {
                var result = method.Invoke(mb, actual);
                if (runCoroutine && result is IEnumerator routine) return StartCoroutine(mb, routine, null);
                return result;
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                LogException(e);
            }
            return null;
        }

        public static void LogException(Exception e) => Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);

        internal static void SendMessage(GameObject go, string name, object value, bool hasValue)
        {
            // A message name that no script on the object defines is skipped silently here,
            // whereas the engine's SendMessage with its default RequireReceiver option logs an
            // error.
            foreach (var mb in Scripts(go))
                Call(mb, name, hasValue ? new[] { value } : new object[0], true);
        }

        /// <summary>
        /// Sends a message to each active and enabled script, in hierarchy order.
        /// </summary>
        static void Broadcast(string name)
        {
            var targets = AllObjects().Where(go => go.notifiedActive).SelectMany(Scripts)
                .Where(mb => mb.enabled && mb.awoken && FindMethod(mb.GetType(), name) != null).ToList();
            foreach (var mb in targets)
                if (!mb.destroyed && mb.enabled && mb.owner.notifiedActive && mb.started) Call(mb, name);
        }

        static void CallStarts()
        {
            var pending = AllObjects().Where(go => go.notifiedActive).SelectMany(Scripts).Where(mb => !mb.started && mb.awoken).ToList();
            foreach (var mb in pending)
                if (!mb.destroyed && mb.enabled && mb.owner.notifiedActive && !mb.started)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
        }

        // ---- Coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.owner.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(which).ToList()) c.done = true;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                LogException(e);
                return;
            }
            c.resumeFrame = frameCount + 1;
            c.resumeTime = -1;
            c.child = null;
            c.custom = null;
            c.endOfFrame = false;
            switch (c.routine.Current)
            {
                case WaitForSeconds w: c.resumeTime = Time.time + w.seconds; break;
                case WaitForEndOfFrame _: c.endOfFrame = true; break;
                case Coroutine child: c.child = child; break;
                case CustomYieldInstruction custom: c.custom = () => !custom.keepWaiting; break;
                case IEnumerator nested: c.child = StartCoroutine(c.owner, nested, null); break;
                case AsyncOperation op: c.custom = () => op.isDone; break;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done) continue;
                if (c.endOfFrame != endOfFrame) continue;
                if (!endOfFrame)
                {
                    if (c.resumeTime >= 0 ? Time.time < c.resumeTime : frameCount < c.resumeFrame) continue;
                    if (c.child != null && !c.child.done) continue;
                    if (c.custom != null && !c.custom()) continue;
                }
                Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvokes()
        {
            foreach (var due in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(due);
                if (due.owner) Call(due.owner, due.method);
            }
        }

        // ---- Scenes and frames ----

        internal static AsyncOperation RequestScene(string name)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException($"Scene '{name}' is not in the build.");
            pendingScene = name;
            return pendingOperation = new AsyncOperation();
        }

        /// <summary>
        /// Destroys every object not kept by DontDestroyOnLoad, builds the scene with no messages
        /// sent, then gives its objects Awake, OnEnable and Start.
        /// </summary>
        public static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException($"Scene '{name}' is not in the build.");
            // The pending operation is completed at once, without reading allowSceneActivation, so
            // a load requested with that flag false still finishes in the same frame; in the
            // engine such a load holds at progress 0.9 until the flag is set true.
            var operation = pendingOperation;
            pendingScene = null;
            pendingOperation = null;
            foreach (var t in roots.ToList())
                if (!t.gameObject.keptOnLoad) DestroyGameObject(t.gameObject);
            var before = roots.ToList();
            using (Suspend()) scenes[name]();
            SceneManagement.SceneManager.activeName = name;
            foreach (var t in roots.Except(before).ToList()) RefreshActivation(t);
            FlushDestroyed();
            CallStarts();
            if (operation != null) operation.isDone = true;
        }

        static void FlushDestroyed()
        {
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var o in list) Object.DestroyImmediate(o);
            }
        }

        /// <summary>
        /// One frame of FrameTime seconds of unscaled time.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            Debug.drawnLines.Clear();
            Time.Advance(FrameTime);
            CallStarts();

            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.timeScale > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics.Step();
                inFixedStep = false;
            }

            Broadcast("Update");
            RunCoroutines(false);
            RunInvokes();
            while (posted.TryDequeue(out var action))
            {
                try { action(); }
                catch (Exception e) { LogException(e); }
            }
            foreach (var anim in animators.ToList()) anim.Tick();
            Broadcast("LateUpdate");
            foreach (var cam in Object.FindObjectsOfType<Camera>()) cam.Render();
            RunCoroutines(true);
            FlushDestroyed();
            Input.EndFrame();
            if (pendingScene != null) LoadScene(pendingScene);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done, endOfFrame;
        internal int resumeFrame;
        internal float resumeTime;
        internal Coroutine child;
        internal Func<bool> custom;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only ever 0 or 1 in this stub, while the engine reports values in between as
        /// a scene loads.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        /// <summary>
        /// Nothing in this stub reads this flag, unlike the engine, where false keeps the load from
        /// activating the scene.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
    }
}
