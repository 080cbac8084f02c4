// Stand-in for UnityEngine.Events: a UnityEvent calls its listeners in the order they were added.
using System.Collections.Generic;

namespace UnityEngine.Events {

public delegate void UnityAction();

public class UnityEvent {
    readonly List<UnityAction> listeners = new List<UnityAction>();
    public void AddListener(UnityAction call) => listeners.Add(call);
    public void RemoveListener(UnityAction call) => listeners.Remove(call);
    public void RemoveAllListeners() => listeners.Clear();
    public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
}

}

// The game names these namespaces in using directives but uses nothing from them.
namespace UnityEngine.Audio { static class NamespaceMarker {} }
namespace UnityEngine.Animations { static class NamespaceMarker {} }
