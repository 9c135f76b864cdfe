/*
 * Holds one block's aiming angle in degrees, normalized and clamped between a minimum and a
 * maximum, and reports changes. The Angle setter goes through SetAngle, which fires a change
 * message on the block's own event system and, for local changes, on the global one too. The bound
 * setters only turn two marker sprites.
 */
using UnityEngine;
using NUtilities;
using NEventSystem;
using NGridBlocks;

namespace NAimingAngle
{
	public class AimingAngle : MonoBehaviour
	{
		/// <summary>
		/// Hidden from the inspector; Start normalizes and clamps whatever value was serialized.
		/// </summary>
		[HideInInspector] [SerializeField] private float angle = 0;

		[SerializeField] private float minAngle = -45.0f;

		[SerializeField] private float maxAngle = 90.0f;

		public Transform angle1Sprite;

		public Transform angle2Sprite;

		public float Angle
		{
			get { return angle; }
			set { SetAngle(value); }
		}

		public float MinAngle
		{
			get { return minAngle; }
			set
			{
				// Neither bound setter re-clamps the current angle; that only happens on the next
				// SetAngle.
				minAngle = value;

				if (angle2Sprite)
				{
					angle2Sprite.localRotation = Quaternion.Euler(0, 0, minAngle);
				}
			}
		}

		public float MaxAngle
		{
			get { return maxAngle; }
			set
			{
				maxAngle = value;

				if (angle1Sprite)
				{
					angle1Sprite.localRotation = Quaternion.Euler(0, 0, maxAngle);
				}
			}
		}
		
		void Start()
		{
			minAngle = Util.NormalizeAngle(minAngle);
			maxAngle = Util.NormalizeAngle(maxAngle);
			
			angle = Util.NormalizeAngle(angle);
			angle = Util.ClampAngle(angle, minAngle, maxAngle);
		}

		public void SetAngle(float newAngle, bool remote = false)
		{
            newAngle = Util.NormalizeAngle(newAngle);
            newAngle = Util.ClampAngle(newAngle, minAngle, maxAngle);

			// The comparison happens after clamping, so repeated requests past a bound fire no
			// message.
			if (angle != newAngle)
			{
				angle = newAngle;

				EventSystem eventSystem = GetComponent<EventSystem>();

				if (eventSystem)
				{
					GridBlock block = GetComponent<GridBlock>();
					
					// Without a GridBlock there is no id for the message, so the new angle is
					// stored but never announced.
					if (block == null)
					{
						return;
					}

					AimingAngleMessage eventMessage = new AimingAngleMessage(angle, block.BlockId);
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
