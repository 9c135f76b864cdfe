/*
 * Event message tagged GRID_DRAG that carries a grid cell range; GridInput fires it for drags that
 * happen when no hold is active.
 */
using UnityEngine;

using NUtilities;
using NEventSystem;

namespace NGridInput
{
    class GridDragMessage : EventMessage
    {
        private Int2DRange selection;

        public GridDragMessage(Int2DRange selection)
        : base(EEventType.GRID_DRAG)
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
