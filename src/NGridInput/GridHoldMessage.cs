/*
 * Event message tagged GRID_HOLD that carries a grid cell range; GridInput fires it once a press
 * has lasted holdTime seconds.
 */
using UnityEngine;

using NUtilities;
using NEventSystem;

namespace NGridInput
{
    class GridHoldMessage : EventMessage
    {
        private Int2DRange selection;

        public GridHoldMessage(Int2DRange selection)
        : base(EEventType.GRID_HOLD)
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
