using UnityEngine;
using UnityEngine.EventSystems;

/// <summary> UI text effect: spacing between letters, width of spaces and spacing before the first letter </summary>
public class LetterSpacing : UIBehaviour
{
    /// <summary>
    /// These values are only held here; nothing in this class applies them.
    /// </summary>
    public float spacing;
    public float spaceWidthModify;
    public float startSpaceModify;
}
