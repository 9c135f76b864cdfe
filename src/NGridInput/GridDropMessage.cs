/*
 * Event message tagged GRID_DROP that carries the grid range under the pointer and the Transform
 * that was dropped. GridInput fires it when it receives a DRAG_DROP event. Listeners can replace
 * the selection, but the dropped object is read-only.
 */
using UnityEngine;

using NUtilities;
using NEventSystem;

namespace NGridInput
{
    class GridDropMessage : EventMessage
    {
        private Int2DRange selection;
        private Transform droppedObject;

        public GridDropMessage(Int2DRange selection, Transform droppedObject)
        : base(EEventType.GRID_DROP)
        {
            this.selection = selection;
            this.droppedObject = droppedObject;
        }

        public Int2DRange Selection
        {
            get { return selection; }
            set { selection = value; }
        }

        public Transform DroppedObject
        {
            get { return droppedObject; }
        }
    }
}
