/*
 * Event message tagged GRID_HOLD_DRAG that carries a grid cell range; GridInput fires it for drags
 * that follow a completed hold.
 */
using UnityEngine;

using NUtilities;
using NEventSystem;

namespace NGridInput
{
    class GridHoldDragMessage : EventMessage
    {
        private Int2DRange selection;

        public GridHoldDragMessage(Int2DRange selection)
        : base(EEventType.GRID_HOLD_DRAG)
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
