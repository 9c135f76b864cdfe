/*
 * Read-only payload for PINCH events. Position is the pinch center (zero for wheel input), Length
 * is the finger distance or the scaled wheel amount, and Delta is the change since the last
 * reported distance.
 */
using NEventSystem;
using UnityEngine;

namespace NPinchInput 
{
	public class PinchInputMessage : EventMessage 
	{
		private Vector2 position;

		private float length;
		
		private float delta;

		public PinchInputMessage(Vector2 position, float length, float delta)
			: base(EEventType.PINCH, false)
		{
			this.position = position;

			this.length = length;

			this.delta = delta;
		}

		public Vector2 Position
		{
			get
			{
				return position;
			}
		}

		public float Length
		{
			get
			{
				return length;
			}
		}
		
		public float Delta
		{
			get
			{
				return delta;
			}
		}
	}
}
