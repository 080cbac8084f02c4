// Stand-in for UnityEngine's editor and immediate-mode drawing (Gizmos, GUI, GUILayout): nothing is drawn and no button is ever pressed.
namespace UnityEngine {

public static class Gizmos {
    public static Color color { get; set; } = Color.white;
    public static void DrawLine(Vector3 from, Vector3 to) {}
    public static void DrawRay(Vector3 from, Vector3 direction) {}
    public static void DrawWireCube(Vector3 center, Vector3 size) {}
    public static void DrawWireSphere(Vector3 center, float radius) {}
}

public static class GUI {
    public static bool Button(Rect position, string text) => false;
}

public static class GUILayout {
    public static void Box(string text) {}
    public static void BeginHorizontal() {}
    public static void EndHorizontal() {}
}

}
