/*
 * Event payload carrying a new aiming angle and the id of the block it belongs to, tagged with the
 * aiming-angle-changed event type through the base constructor.
 */
using System;
using NEventSystem;

namespace NAimingAngle
{
	[Serializable]
	internal class AimingAngleMessage : EventMessage
	{
		private float angle;
		private int blockId;

		public AimingAngleMessage(float angle, int blockId) :
			base((byte) EEventType.AIMING_ANGLE_CHANGED)
		{
			this.angle = angle;
			this.blockId = blockId;
		}

		public float Angle
		{
			get
			{
				return angle;
			}
			
			set
			{
				angle = value;
			}
		}

		public int BlockId
		{
			get
			{
				return blockId;
			}
			set
			{
				blockId = value;
			}
		}
	}
}
