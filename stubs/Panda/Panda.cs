// Stand-in for Panda BT (behaviour trees): the component, Task and the [Task] attribute; scripts run by Script.cs.
using System;
using System.Linq;
using UnityEngine;

namespace Panda
{
    public enum Status { Running, Succeeded, Failed }

    // Marks a method (void or bool), or a bool property or field, that a BT script can call as a task.
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public class TaskAttribute : Attribute { }

    // A task's run: while a [Task] method runs, Task.current is its run; a void method completes it.
    public class Task
    {
        public static Task current { get; internal set; }
        public static bool isInspected { get { return false; } }

        public Status status { get; internal set; } = Status.Running;
        // True during the first tick of this run of the task.
        public bool isStarting { get; internal set; }
        // Per-run state kept while the task runs (cleared when it starts again).
        public object item;
        public string debugInfo;

        public void Succeed() { status = Status.Succeeded; }
        public void Fail() { status = Status.Failed; }
        public void Complete(bool succeed) { status = succeed ? Status.Succeeded : Status.Failed; }
    }

    // A script that doesn't parse or doesn't bind; the message names the script and the line.
    public class PandaScriptException : Exception
    {
        public PandaScriptException(string message) : base(message) { }
    }

    public class BehaviourTree : MonoBehaviour
    {
        public enum UpdateOrder { Update, LateUpdate, FixedUpdate, Manual }
        public UpdateOrder tickOn = UpdateOrder.Update;
        // When the root completes, reset the tree and run it again on the next tick.
        public bool autoReset = true;
        // The BT scripts the component runs (set in its prefab); compiled when the component wakes.
        public TextAsset[] scripts = new TextAsset[0];

        [NonSerialized] Script.Node root;
        [NonSerialized] bool compiled, ticking, resetPending;

        void Awake() { CompileScriptsOnce(); }
        void Update() { if (tickOn == UpdateOrder.Update) Tick(); }
        void LateUpdate() { if (tickOn == UpdateOrder.LateUpdate) Tick(); }
        void FixedUpdate() { if (tickOn == UpdateOrder.FixedUpdate) Tick(); }

        void CompileScriptsOnce()
        {
            if (compiled || scripts == null) return;
            var assets = scripts.Where(a => a != null).ToArray();
            if (assets.Length == 0) return;
            compiled = true;
            root = Script.Compile(assets.Select(a => a.text).ToArray(),
                assets.Select((a, i) => string.IsNullOrEmpty(a.name) ? "script " + (i + 1) : a.name).ToArray(), gameObject);
        }

        public void Compile(string[] sources)
        {
            sources = sources ?? new string[0];
            compiled = true;
            root = null;
            root = Script.Compile(sources, sources.Select((s, i) => "script " + (i + 1)).ToArray(), gameObject);
        }

        public void Compile(string source) { Compile(new[] { source }); }

        // Runs the tree one step; a completed root starts again (after a reset) when autoReset is on.
        public void Tick()
        {
            CompileScriptsOnce();
            if (root == null || ticking) return;
            if (root.Completed)
            {
                if (!autoReset) return;
                root.Reset();
            }
            ticking = true;
            try { root.Tick(); }
            finally
            {
                ticking = false;
                if (resetPending) { resetPending = false; root.Reset(); }
            }
        }

        // Puts every node back to not started (a Reset asked for during a tick happens when the tick ends).
        public void Reset()
        {
            CompileScriptsOnce();
            if (root == null) return;
            if (ticking) resetPending = true;
            else root.Reset();
        }

        // Built-in tasks.
        [Task]
        void Wait(float seconds)
        {
            var t = Task.current;
            if (t.isStarting) t.item = Time.time;
            if (Time.time - (float)t.item >= seconds) t.Succeed();
        }

        [Task] void Succeed() { Task.current.Succeed(); }
        [Task] void Fail() { Task.current.Fail(); }
        [Task] void Running() { }
    }

    public class PandaBehaviour : BehaviourTree { }
}
