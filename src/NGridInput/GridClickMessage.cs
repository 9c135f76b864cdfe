/*
 * Event message tagged GRID_CLICK that carries a grid cell range; GridInput fires it for a click
 * with a one-block selection.
 */
using UnityEngine;

using NUtilities;
using NEventSystem;

namespace NGridInput
{
    class GridClickMessage : EventMessage
    {
        private Int2DRange selection;

        public GridClickMessage(Int2DRange selection)
        : base(EEventType.GRID_CLICK)
        {
            this.selection = selection;
        }

        public Int2DRange Selection
        {
            get { return selection; }
            set { selection = value; }
        }
    }
}
