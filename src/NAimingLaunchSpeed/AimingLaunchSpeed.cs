/*
 * Holds a block's launch speed, clamped between a configurable minimum and maximum, and reports
 * changes. Start clamps the serialized value. SetLaunchSpeed, which the LaunchSpeed setter calls,
 * clamps a new value. Only when the value changes does it fire a launch-speed message on the
 * block's event system, and also globally unless the change is remote.
 */
using UnityEngine;
using NGridBlocks;
using NEventSystem;

namespace NAimingLaunchSpeed
{
	public class AimingLaunchSpeed : MonoBehaviour
	{
		[SerializeField] private float minLaunchSpeed;

		[SerializeField] private float maxLaunchSpeed;
		
		[SerializeField] private float launchSpeed;
		
		public float LaunchSpeed
		{
			get { return launchSpeed; }
			set { SetLaunchSpeed(value); }
		}

		public float MinLaunchSpeed
		{
			get { return minLaunchSpeed; }
			// The bound setters do not re-clamp the current speed.
			set { minLaunchSpeed = value; }
		}

		public float MaxLaunchSpeed
		{
			get { return maxLaunchSpeed; }
			set { maxLaunchSpeed = value; }
		}

		private void Start()
		{
			launchSpeed = Mathf.Clamp(launchSpeed, minLaunchSpeed, maxLaunchSpeed);
		}

		public void SetLaunchSpeed(float newLaunchSpeed, bool remote = false)
		{
			newLaunchSpeed = Mathf.Clamp(newLaunchSpeed, minLaunchSpeed, maxLaunchSpeed);

			if (launchSpeed != newLaunchSpeed)
			{
				launchSpeed = newLaunchSpeed;
				EventSystem eventSystem = GetComponent<EventSystem>();

				if (eventSystem)
				{
					GridBlock block = GetComponent<GridBlock>();
					
					if (block != null)
					{
						LaunchSpeedMessage eventMessage = new LaunchSpeedMessage(launchSpeed, block.BlockId);
						eventMessage.Remote = remote;

						eventSystem.Fire(gameObject, eventMessage);

						if (!remote)
						{
							EventSystem.GlobalEventSystem.Fire(gameObject, eventMessage);
						}
					}
				}
			}
		}
	}
}
