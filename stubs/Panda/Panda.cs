// Stand-in for Panda BT (behaviour trees): compile-only in this step. Compile keeps the scripts; Tick runs nothing yet.
using System;

namespace Panda
{
    public enum Status { Running, Succeeded, Failed }

    // Marks a method, property or field that a BT script can call as a task.
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public class TaskAttribute : Attribute { }

    // The task being run; a [Task] method reads Task.current and completes it.
    public class Task
    {
        public static Task current { get; internal set; }
        public static bool isInspected { get; internal set; }

        public Status status { get; internal set; } = Status.Running;
        public bool isStarting { get; internal set; }
        public object item;
        public string debugInfo;

        public void Succeed() { status = Status.Succeeded; }
        public void Fail() { status = Status.Failed; }
        public void Complete(bool succeed) { status = succeed ? Status.Succeeded : Status.Failed; }
    }

    public class BehaviourTree : UnityEngine.MonoBehaviour
    {
        public enum UpdateOrder { Update, LateUpdate, FixedUpdate, Manual }
        public UpdateOrder tickOn = UpdateOrder.Update;
        public bool autoReset = true;
        // The BT scripts the component runs (set in its prefab), and the sources last compiled.
        public UnityEngine.TextAsset[] scripts = new UnityEngine.TextAsset[0];
        string[] sources = new string[0];

        public void Compile(string[] sources) { this.sources = sources == null ? new string[0] : (string[])sources.Clone(); }
        public void Compile(string source) { Compile(new[] { source }); }
        public void Tick() { }
        public void Reset() { }
    }

    public class PandaBehaviour : BehaviourTree { }
}
