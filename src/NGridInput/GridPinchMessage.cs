/*
 * Event message tagged GRID_PINCH that carries a zoom delta, taken from touch pinches or from
 * signed scroll steps.
 */
using UnityEngine;

using NEventSystem;

namespace NGridInput
{
    public class GridPinchMessage : EventMessage
    {
        float delta;

        public GridPinchMessage(float delta)
        : base(EEventType.GRID_PINCH)
        {
            this.delta = delta;
        }

        public float Delta { get { return delta; } }
    }
}
