/*
 * Event payload carrying a block's new launch speed and its block id, tagged through the base
 * constructor with the launch-speed-changed event type so listeners can tell it apart.
 */
using System;
using NEventSystem;

namespace NAimingLaunchSpeed
{
	[Serializable]
	internal class LaunchSpeedMessage : EventMessage
	{
		private float launchSpeed;
		private int blockId;

		public LaunchSpeedMessage(float launchSpeed, int blockId) :
			base((byte) EEventType.LAUNCH_SPEED_CHANGED)
		{
			this.launchSpeed = launchSpeed;
			this.blockId = blockId;
		}

		public float LaunchSpeed
		{
			get
			{
				return launchSpeed;
			}
			
			set
			{
				launchSpeed = value;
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
