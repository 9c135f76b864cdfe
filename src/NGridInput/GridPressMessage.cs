/*
 * Event message tagged GRID_PRESS that carries a grid range and whether this is a press or a
 * release. GridInput sends presses only for valid ranges but sends releases anywhere.
 */
using UnityEngine;

using NUtilities;
using NEventSystem;

namespace NGridInput
{
    class GridPressMessage : EventMessage
    {
        private Int2DRange selection;
        private bool isPressed;

        public GridPressMessage(Int2DRange selection, bool isPressed)
        : base(EEventType.GRID_PRESS)
        {
            this.selection = selection;
            this.isPressed = isPressed;
        }

        public Int2DRange Selection
        {
            get { return selection; }
            set { selection = value; }
        }

        public bool IsPressed
        {
            get { return isPressed ; }
        }
    }
}
