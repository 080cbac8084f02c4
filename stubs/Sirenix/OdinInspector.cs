// Stand-in for Sirenix Odin Inspector attributes: editor-only markers, they carry nothing.
using System;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes { Small, Medium, Large, Gigantic }
    public enum TitleAlignments { Left, Centered, Right, Split }

    /// <summary>
    /// Every constructor in this stub ignores its arguments, unlike Odin Inspector, whose
    /// attributes keep them in fields for its inspector drawers to read.
    /// </summary>
    public class BoxGroupAttribute : Attribute { public BoxGroupAttribute(string group) { } }
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute() { }
        public ButtonAttribute(ButtonSizes size) { }
        public ButtonAttribute(string name) { }
        public ButtonAttribute(string name, ButtonSizes size) { }
    }
    public class EnableIfAttribute : Attribute { public EnableIfAttribute(string member, object value) { } }
    public class EnumToggleButtonsAttribute : Attribute { }
    public class HorizontalGroupAttribute : Attribute { public HorizontalGroupAttribute(string group) { } }
    public class LabelWidthAttribute : Attribute { public LabelWidthAttribute(float width) { } }
    public class PropertyOrderAttribute : Attribute { public PropertyOrderAttribute(float order) { } }
    public class TitleAttribute : Attribute
    {
        public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left,
            bool horizontalLine = true, bool bold = true) { }
    }
}
