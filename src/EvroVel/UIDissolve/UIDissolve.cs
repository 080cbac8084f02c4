using UnityEngine;
using UnityEngine.EventSystems;

namespace EvroVel.UIDissolve
{
    /// <summary> UI dissolve effect: how far the graphic is dissolved and from which side </summary>
    public class UIDissolve : UIBehaviour
    {
        /// <summary>
        /// These are plain fields and setting them marks nothing; SetDirty is the separate call for
        /// that.
        /// </summary>
        public float DissolveAmount;
        public Vector2 DissolveOffsetDir;

        /// <summary> Marks the effect to be applied again (the graphic is not drawn here) </summary>
        public void SetDirty()
        {
        }
    }
}
