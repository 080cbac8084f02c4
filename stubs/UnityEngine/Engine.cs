// Stand-in for Unity's player loop on simulated time: lifecycle messages, fixed steps, coroutines, destroys, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Not Unity's API: what the host (and the tests) call to run the engine.
    public static class Engine
    {
        public static int FrameRate = 60;
        public static bool QuitRequested { get; internal set; }
        public static int ExceptionCount { get; private set; }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> timedDestroy = new List<KeyValuePair<Object, float>>();

        public static IEnumerable<GameObject> LiveObjects() { return objects.Where(go => !go.destroyed).ToArray(); }
        internal static void Register(GameObject go) { if (!go.isAsset && !objects.Contains(go)) objects.Add(go); }

        // Destroys every object and clears the engine's state: a fresh start (tests call it between runs).
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            objects.Clear(); pendingDestroy.Clear(); timedDestroy.Clear();
            QuitRequested = false; ExceptionCount = 0;
            Time.Reset();
            Input.ResetAll();
            SceneManager.Reset();
        }

        // Runs one frame of the player loop.
        public static void Step()
        {
            Input.BeginFrame();
            Time.BeginFrame(1f / FrameRate);
            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.BeginFixed();
                SendToLive("FixedUpdate");
                if (Physics2D.autoSimulation) Physics2D.Simulate(Time.fixedDeltaTime);
                Resume(c => c.waitingFixed);
                Time.EndFixed();
            }
            RunStarts();
            SendToLive("Update");
            Resume(c => c.ReadyAfterUpdate());
            SendToLive("LateUpdate");
            Resume(c => c.waitingEndOfFrame);
            foreach (var pair in timedDestroy.ToArray())
                if (pair.Value <= Time.time) { timedDestroy.Remove(pair); DestroyAtEndOfFrame(pair.Key); }
            foreach (var o in pendingDestroy.ToArray()) DestroyNow(o);
            pendingDestroy.Clear();
            objects.RemoveAll(go => go.destroyed);
            SceneManager.ProcessPendingLoad();
        }

        public static void RegisterScene(int index, string name, Action build) { SceneManager.Register(index, name, build); }

        // Loads scene 0 at once, as Unity does when the player starts.
        public static void Boot()
        {
            SceneManager.LoadScene(0);
            SceneManager.ProcessPendingLoad();
        }

        public static void RunFrames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Step(); }

        static MonoBehaviour[] Behaviours()
        {
            return objects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<MonoBehaviour>().Where(mb => mb.enabled && !mb.destroyed)).ToArray();
        }

        // Unity skips a behaviour disabled, destroyed or made inactive earlier in the same pass.
        static void SendToLive(string message)
        {
            foreach (var mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Send(mb, message);
        }

        static void RunStarts()
        {
            foreach (var mb in Behaviours())
            {
                if (mb.started || !mb.isActiveAndEnabled || mb.destroyed) continue;
                mb.started = true;
                var m = FindMethod(mb.GetType(), "Start", 0);
                if (m != null && Invoke(mb, m, null) is IEnumerator routine) mb.StartCoroutine(routine);
            }
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var go in objects.ToArray())
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                    foreach (var c in mb.coroutines.ToArray())
                        if (!c.done && !c.running && ready(c)) c.Run();
        }

        // ---- lifecycle ----
        internal static void Awaken(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        internal static void Activate(GameObject root)
        {
            foreach (var go in root.SelfAndDescendants().ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        if (c is MonoBehaviour mb) { if (!mb.destroyed) Awaken(mb); }
                        else if (!(c is Transform)) Send(c, "OnEnable");
        }

        internal static void ActivityChanged(GameObject root, bool wasActive)
        {
            bool isActive = root.activeInHierarchy;
            if (wasActive == isActive) return;
            if (isActive) { Activate(root); return; }
            foreach (var go in root.SelfAndDescendants().ToArray())
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
                }
        }

        internal static void DestroyLater(Object obj, float time) { timedDestroy.Add(new KeyValuePair<Object, float>(obj, time)); }
        internal static void DestroyAtEndOfFrame(Object obj) { if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                bool active = go.activeInHierarchy;
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c, active);
                go.transform.SetParentRaw(null);
                go.destroyed = true;
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) { DestroyComponent(c, c.gameObject.activeInHierarchy); c.gameObject.components.Remove(c); }
            else
            {
                Send(obj, "OnDestroy");
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (active && mb.enabled && mb.awoken) Send(mb, "OnDisable");
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        // ---- messages ----
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = type.AssemblyQualifiedName + ":" + name + ":" + argCount;
            if (methods.TryGetValue(key, out var found)) return found;
            MethodInfo m = null;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == argCount && !mi.IsGenericMethod);
            return methods[key] = m;
        }

        public static void Send(Object target, string message, object arg = null)
        {
            var m = FindMethod(target.GetType(), message, arg == null ? 0 : 1);
            if (m != null) Invoke(target, m, arg == null ? null : new[] { arg });
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
        }

        internal static void LogException(Exception e)
        {
            ExceptionCount++;
            Debug.LogException(e);
        }
    }

    public static class Time
    {
        static float frameDelta, fixedTimeValue, timeValue, unscaledTimeValue;
        static bool inFixed;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 1f / 3f;
        public static int frameCount { get; private set; }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta * timeScale; } }
        public static float unscaledDeltaTime { get { return frameDelta; } }
        public static float time { get { return inFixed ? fixedTimeValue : timeValue; } }
        public static float fixedTime { get { return fixedTimeValue; } }
        public static float unscaledTime { get { return unscaledTimeValue; } }
        /// <summary>
        /// Counts simulated unscaled time, while Unity uses wall-clock time, so this value and
        /// WaitForSecondsRealtime advance only as frames are stepped.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTimeValue; } }
        public static float timeSinceLevelLoad { get { return timeValue - levelLoadTime; } }
        static float levelLoadTime;

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            frameDelta = Math.Min(dt, maximumDeltaTime);
            timeValue += frameDelta * timeScale;
            unscaledTimeValue += frameDelta;
        }
        internal static void BeginFixed() { fixedTimeValue += fixedDeltaTime; inFixed = true; }
        internal static void EndFixed() { inFixed = false; }
        internal static void LevelLoaded() { levelLoadTime = timeValue; }
        internal static void Reset()
        {
            frameDelta = fixedTimeValue = timeValue = unscaledTimeValue = levelLoadTime = 0f;
            frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; inFixed = false;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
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
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// An operation counts as done from creation unless set otherwise, and progress is only 0
        /// or 1, while Unity reports values in between while loading.
        /// </summary>
        public virtual bool isDone { get; internal set; } = true;
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitFor;
        int waitFrame;
        internal bool done, running, waitingFixed, waitingEndOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal void Stop() { done = true; owner.coroutines.Remove(this); }

        internal bool ReadyAfterUpdate()
        {
            if (waitingFixed || waitingEndOfFrame || Time.frameCount <= waitFrame) return false;
            switch (waitFor)
            {
                case WaitForSeconds w: return Time.time >= waitStart + w.seconds - 1e-5f;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }
        float waitStart;

        internal void Run()
        {
            running = true;
            waitingFixed = waitingEndOfFrame = false;
            waitFor = null;
            var startedNow = new List<IEnumerator>();
            try
            {
                while (stack.Count > 0 && !done)
                {
                    var top = stack.Peek();
                    bool more;
                    try { more = top.MoveNext(); }
                    catch (Exception e) { Engine.LogException(e); Stop(); return; }
                    if (done) return;
                    if (!more)
                    {
                        stack.Pop();
                        // As in Unity, a nested coroutine that ends as soon as it starts still costs its caller a frame.
                        if (stack.Count > 0 && startedNow.Contains(top)) { waitFrame = Time.frameCount; return; }
                        continue;
                    }
                    var y = top.Current;
                    if (y is IEnumerator nested) { stack.Push(nested); startedNow.Add(nested); continue; }
                    waitFor = y;
                    waitFrame = Time.frameCount;
                    waitStart = Time.time;
                    waitingFixed = y is WaitForFixedUpdate;
                    waitingEndOfFrame = y is WaitForEndOfFrame;
                    return;
                }
                if (!done) Stop();
            }
            finally { running = false; }
        }
    }
}
