// Stand-in for Unity's player loop. Engine.Frame(deltaTime) is the one stand-in-only call the host
// makes: it advances Time, finishes the web requests in flight, calls Start, Update, the
// coroutines, LateUpdate and the end-of-frame coroutines, destroys what Destroy marked and loads
// the scene that was asked for. Also here: Time, Coroutine and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int deferDepth;
        static int endOfFramePass;

        internal static bool LoadingAssets;
        internal static readonly List<Func<bool>> pendingOperations = new List<Func<bool>>();

        /// <summary>Exceptions thrown by the game's code during lifecycle calls and coroutines, as
        /// Unity logs them and goes on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Raised after each frame.</summary>
        public static event Action onFrameEnd;

        /// <summary>Runs the action at the start of the next frame, as a plug-in's callback from
        /// the platform arrives.</summary>
        internal static void Post(Action action)
        {
            pendingOperations.Add(() =>
            {
                Guard(action);
                return true;
            });
        }

        internal static bool Deferred { get { return deferDepth > 0; } }

        internal static bool InEndOfFrame { get; private set; }
        internal static int EndOfFramePass { get { return endOfFramePass; } }

        /// <summary>Stand-in only, for the host's scene builders: objects made inside the scope
        /// get their fields before anything runs; at its end Awake and OnEnable run on them, as
        /// after a scene's objects are deserialized.</summary>
        public static IDisposable Building()
        {
            int first = objects.Count;
            deferDepth++;
            return new Scope(() =>
            {
                deferDepth--;
                foreach (var go in objects.Skip(first).Where(o => !o.destroyed && o.transform.parent == null).ToList())
                    Awaken(go);
            });
        }

        /// <summary>Stand-in only: objects made inside the scope are assets (prefabs), outside the
        /// scene, as Resources.Load makes them.</summary>
        public static IDisposable Assets()
        {
            bool before = LoadingAssets;
            LoadingAssets = true;
            return new Scope(() => LoadingAssets = before);
        }

        internal static IDisposable DeferLifecycle()
        {
            deferDepth++;
            return new Scope(() => deferDepth--);
        }

        sealed class Scope : IDisposable
        {
            readonly Action end;
            public Scope(Action end) { this.end = end; }
            public void Dispose() { end(); }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        public static IEnumerable<GameObject> AllObjects()
        {
            return objects.Where(o => !o.destroyed).ToList();
        }

        public static IEnumerable<GameObject> RootObjects()
        {
            return objects.Where(o => !o.destroyed && o.transform.parent == null).ToList();
        }

        static IEnumerable<Behaviour> Behaviours()
        {
            return objects.Where(o => !o.destroyed && o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<Behaviour>()).ToList();
        }

        /// <summary>
        /// This loop has no FixedUpdate step, unlike Unity, which calls FixedUpdate zero or more
        /// times each frame before Update.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            CompletePendingOperations();

            foreach (var b in Behaviours())
            {
                if (b.awoken && b.enabled && !b.started && b.IsAlive && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    if (b is MonoBehaviour mb)
                    {
                        var result = Call(mb, "Start");
                        if (result is IEnumerator routine)
                            mb.StartCoroutine(routine);
                    }
                }
            }

            foreach (var b in Behaviours())
            {
                if (!b.started || !b.enabled || !b.IsAlive || !b.gameObject.activeInHierarchy)
                    continue;
                if (b is MonoBehaviour mb)
                    Call(mb, "Update");
                else
                    Guard(b.EngineUpdate);
            }

            RunCoroutines(false);

            foreach (var b in Behaviours())
                if (b is MonoBehaviour mb && b.started && b.enabled && b.IsAlive && b.gameObject.activeInHierarchy)
                    Call(mb, "LateUpdate");

            GUILayout.Labels.Clear();
            // OnGUI runs once per frame here, while Unity may call it several times per frame,
            // once for each GUI event such as layout and repaint.
            foreach (var b in Behaviours())
                if (b is MonoBehaviour mb && b.started && b.enabled && b.IsAlive && b.gameObject.activeInHierarchy)
                    Call(mb, "OnGUI");

            InEndOfFrame = true;
            endOfFramePass++;
            RunCoroutines(true);
            InEndOfFrame = false;

            foreach (var obj in toDestroy.ToList())
                DestroyNow(obj);
            toDestroy.Clear();

            SceneManagement.SceneManager.ProcessPending();
            onFrameEnd?.Invoke();
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var b in Behaviours())
            {
                if (!(b is MonoBehaviour mb) || !b.IsAlive)
                    continue;
                foreach (var c in mb.coroutines.ToList())
                {
                    if (c.done || !mb.gameObject.activeInHierarchy || !mb.IsAlive)
                        continue;
                    if (c.Ready(endOfFrame))
                        c.Step();
                }
                mb.coroutines.RemoveAll(c => c.done);
            }
        }

        internal static void CompletePendingOperations()
        {
            foreach (var op in pendingOperations.ToList())
            {
                if (op())
                    pendingOperations.Remove(op);
            }
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            Exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        static MethodInfo Find(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out var m))
                    return m;
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                    if (m != null)
                        break;
                }
                return methods[(type, name)] = m;
            }
        }

        /// <summary>Calls a message method by name, as Unity does (private ones too); an exception is
        /// reported and swallowed.</summary>
        public static object Call(MonoBehaviour target, string name, params object[] args)
        {
            var m = Find(target.GetType(), name);
            if (m == null)
                return null;
            var parameters = m.GetParameters();
            var callArgs = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
                callArgs[i] = i < args.Length ? args[i] : (parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null);
            try
            {
                return m.Invoke(target, callArgs);
            }
            catch (Exception e)
            {
                Report(e);
                return null;
            }
        }

        internal static void Awaken(GameObject go)
        {
            if (Deferred || !go.activeInHierarchy)
                return;
            foreach (var c in go.components.ToList())
            {
                if (!go.activeInHierarchy)
                    return;
                AwakenComponent(c);
            }
            foreach (var child in go.transform.children.ToList())
                Awaken(child.gameObject);
        }

        internal static void AwakenComponent(Component c)
        {
            if (!(c is Behaviour b) || !c.IsAlive)
                return;
            if (!b.awoken)
            {
                b.awoken = true;
                if (b is MonoBehaviour mb)
                    Call(mb, "Awake");
                else
                    Guard(b.EngineAwake);
            }
            if (b.enabled && !b.enableCalled && b.IsAlive && b.gameObject.activeInHierarchy)
                Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            b.enableCalled = true;
            if (b is MonoBehaviour mb)
                Call(mb, "OnEnable");
            else
                Guard(b.EngineEnable);
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.enableCalled)
                return;
            b.enableCalled = false;
            if (b is MonoBehaviour mb)
                Call(mb, "OnDisable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                if (c is Behaviour b)
                    Disable(b);
                if (c is MonoBehaviour mb)
                    mb.StopAllCoroutines();
            }
            foreach (var child in go.transform.children.ToList())
                Deactivate(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!toDestroy.Contains(obj))
                toDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                    Deactivate(go);
                DestroyTree(go);
                go.transform.SetParentRaw(null);
                objects.RemoveAll(o => o.destroyed);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b && c.gameObject.activeInHierarchy)
                    Disable(b);
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken)
                        Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToList())
                DestroyTree(child.gameObject);
            foreach (var c in go.components.ToList())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken)
                        Call(mb, "OnDestroy");
                }
                c.destroyed = true;
            }
            go.destroyed = true;
        }

        /// <summary>Destroys every object and clears the loop's state, as a fresh start of the
        /// player (used between tests).</summary>
        public static void Reset()
        {
            // Scripts that reach for a singleton while being destroyed make new objects; those go too.
            for (int pass = 0; pass < 5 && objects.Any(o => !o.destroyed); pass++)
            {
                foreach (var go in objects.Where(o => o.transform.parent == null && !o.destroyed).ToList())
                    DestroyNow(go);
            }
            objects.Clear();
            toDestroy.Clear();
            pendingOperations.Clear();
            Exceptions.Clear();
            Time.Reset();
            Resources.UnloadAll();
            SceneManagement.SceneManager.Reset();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// fixedTime always equals time here, unlike Unity, where it advances in steps of
        /// fixedDeltaTime.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get { return time; } }
        /// <summary>
        /// Advances only by the deltas the host passes to Frame, not by wall-clock time as in
        /// Unity, so WaitForSecondsRealtime also follows those deltas.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// Never reset when a scene loads, unlike Unity; it always equals time.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float delta)
        {
            frameCount++;
            unscaledDeltaTime = delta;
            // Unity caps deltaTime at Time.maximumDeltaTime; no cap is applied here.
            deltaTime = delta * timeScale;
            time += deltaTime;
            unscaledTime += delta;
            realtimeSinceStartup += delta;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Unity resumes these after FixedUpdate. Here it falls to the default case in Coroutine.Ready,
    /// so it resumes on the next frame's coroutine pass after Update.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Reports only 0 or 1, unlike Unity, which reports intermediate progress while loading.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        int yieldFrame;
        int yieldEndPass;
        float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Holds(IEnumerator routine)
        {
            return stack.Contains(routine);
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
        }

        internal bool Ready(bool endOfFrame)
        {
            switch (wait)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame && Engine.EndOfFramePass > yieldEndPass;
                case WaitForSeconds w:
                    return !endOfFrame && Time.frameCount > yieldFrame && Time.time >= resumeAt;
                case Coroutine c:
                    return !endOfFrame && c.done;
                case AsyncOperation op:
                    return !endOfFrame && op.isDone;
                case CustomYieldInstruction y:
                    return !endOfFrame && !y.keepWaiting;
                default:
                    return !endOfFrame && Time.frameCount > yieldFrame;
            }
        }

        internal void Step()
        {
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    Stop();
                    return;
                }
                if (done)
                    return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                wait = current;
                yieldFrame = Time.frameCount;
                yieldEndPass = Engine.EndOfFramePass;
                if (current is WaitForSeconds ws)
                    resumeAt = Time.time + ws.seconds;
                if (current is CustomYieldInstruction cy && !cy.keepWaiting)
                    wait = null;
                return;
            }
            done = true;
        }
    }
}
