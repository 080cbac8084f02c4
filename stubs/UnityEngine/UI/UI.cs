// Stand-in for UnityEngine.UI and the canvas: UI graphics keep their text, colours, sprites and settings; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine {

public class Canvas : Behaviour {
    public Camera worldCamera { get; set; }
}

public class CanvasGroup : Behaviour {
    public float alpha { get; set; } = 1f;
}

}

namespace UnityEngine.UI {

public class CanvasScaler : UIBehaviour {
    public float scaleFactor { get; set; } = 1f;
}

public abstract class Graphic : UIBehaviour {
    public virtual Color color { get; set; } = Color.white;
}

public class Text : Graphic {
    public string text { get; set; } = "";
    public Font font { get; set; }
    public int fontSize { get; set; } = 14;
}

public class Image : Graphic {
    public Sprite sprite { get; set; }
    public float fillAmount { get; set; } = 1f;
    public void SetNativeSize() {} // the sprite has no pixels to take a size from
}

public class RawImage : Graphic {
    public Texture texture { get; set; }
}

public class InputField : UIBehaviour {
    public string text { get; set; } = "";
    public void SetTextWithoutNotify(string input) => text = input; // no change listeners exist to skip
    // While selected in the current event system it takes the characters typed this frame; Backspace deletes one.
    void LateUpdate() {
        var es = EventSystem.current;
        if (es == null || es.currentSelectedGameObject != gameObject) return;
        // Return arrives here as a character and is appended like any other, while Unity's
        // single-line InputField ends editing on it instead.
        foreach (var c in Input.inputString)
            text = c == '\b' ? (text.Length > 0 ? text.Substring(0, text.Length - 1) : text) : text + c;
    }
}

}

namespace UnityEngine.EventSystems {

public abstract class UIBehaviour : MonoBehaviour {}

// The last event system to be enabled is the current one (as in Unity); it remembers the selected object.
public class EventSystem : UIBehaviour {
    public static EventSystem current { get; set; }
    public GameObject currentSelectedGameObject { get; private set; }
    public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    void OnEnable() => current = this;
    void OnDisable() { if (current == this) current = null; }
}

}

namespace UnityEngine.Rendering {

public class SortingGroup : Behaviour {
    public int sortingLayerID { get; set; }
    public int sortingOrder { get; set; }
}

}
