// The game names these namespaces in using directives but uses nothing from them.
namespace UnityEngine.Events { static class NamespaceMarker {} }
namespace UnityEngine.Audio { static class NamespaceMarker {} }
namespace UnityEngine.Animations { static class NamespaceMarker {} }
