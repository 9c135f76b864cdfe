using UnityEngine;
using NUtilities;
using NAimingAngle;
using NAimingLaunchSpeed;

namespace NAimingInput
{
	/// <summary>
	/// Drag handler on the aiming handle; the drag point, in the parent block's space, sets both
	/// the angle and the launch speed.
	/// </summary>
	internal class AimingInput : MonoBehaviour
	{
		[SerializeField] private UISprite launchSpeedLine;

		private float handleOffset;

		[SerializeField] private float maxHandleExtension = 500.0f;

		private Vector3 handleTouchLocation = Vector3.zero;
		
		private void SetAngle()
		{
			AimingAngle angle = gameObject.transform.parent.gameObject.GetComponent<AimingAngle>();
			
			if (!angle)
			{
				return;
			}
			
			// Both axes are flipped because the handle points away from the firing direction, as a
			// pull-back slingshot does.
			Vector3 point = Util.GetMousePositionOnTransform(gameObject.transform.parent, null);
			
			// Flip the coordinates
			point.x = -point.x;
			point.y = -point.y;
			
			Vector3 angleOnXPlane = Vector3.right;
			// Matching z keeps the depth offset out of the angle measurement.
			angleOnXPlane.z = point.z;
			
			// Vector3.Angle returns 0 to 180 without a sign, so the sign is taken from y below.
			float theta = Vector3.Angle(angleOnXPlane, point);
			
			// If the point is below the x axis
			if (point.y < 0)
			{
				theta = -theta;
			}

			angle.Angle = theta;
		}
		
		private void SetLaunchSpeed()
		{
			AimingLaunchSpeed launchSpeed = gameObject.transform.parent.gameObject.GetComponent<AimingLaunchSpeed>();
			
			if (!launchSpeed)
			{
				return;
			}

			AimingAngle angle =
				gameObject.transform.parent.gameObject.GetComponent<AimingAngle>();

			if (!angle)
			{
				return;
			}
			
			float theta = angle.Angle;

			// A point on the angle line always located along the x axis
			Quaternion rotation = Quaternion.AngleAxis(theta + 180, Vector3.forward);// Work out fwd axis
			Vector3 aimDirection = rotation * Vector3.right;
			
			Vector3 handlePosition = Util.GetMousePositionOnTransform(gameObject.transform.parent, null);
			
			// If the handle position is in the opposite direction
			if (Vector3.Dot(aimDirection, handlePosition) < 0)
			{
				// Set the position to zero
				handlePosition = Vector3.zero;
			}
			
			// Project the angle to the mouse onto the line
			handlePosition = aimDirection * handlePosition.magnitude;
			
			// Find the approximate position of the handle grip
			Vector3 slideHandlePosition = handlePosition - (aimDirection * handleOffset);
			
			// If the grip is in the opposite direction
			if (Vector3.Dot(slideHandlePosition, aimDirection) < 0)
			{
				// Set the handle at the line start
				handlePosition = Vector3.zero + aimDirection * handleOffset;
				slideHandlePosition = Vector3.zero;
			}
			
			// Get the length of the slide
			float slideHandleLength = slideHandlePosition.magnitude;
			
			// Convert the length of the slider to launch speed
			float newLaunchSpeed = Util.ConvertNumberRange(slideHandleLength, 0, maxHandleExtension, launchSpeed.MinLaunchSpeed, launchSpeed.MaxLaunchSpeed);
			
			// Set the launch speed
			launchSpeed.LaunchSpeed = newLaunchSpeed;
			
			// If the launch speed got clamped
			if (launchSpeed.LaunchSpeed != newLaunchSpeed)
			{
				// Set the slide handle based on the new value
				slideHandleLength = Util.ConvertNumberRange(launchSpeed.LaunchSpeed, launchSpeed.MinLaunchSpeed, launchSpeed.MaxLaunchSpeed, 0, maxHandleExtension);
				
				slideHandlePosition = slideHandlePosition.normalized * slideHandleLength;
			}
			
			// The handle is kept one unit in front of the block.
			slideHandlePosition.z -= 1;
			gameObject.transform.localPosition = slideHandlePosition;

			launchSpeedLine.width = 0;
		}

		private void OnPress()
		{
			// The touch offset is stored once per press so the handle does not jump to the pointer
			// during the drag.
			handleTouchLocation = Util.GetMousePositionOnTransform(gameObject.transform, null);
			
			handleOffset = handleTouchLocation.magnitude;
			
			AimingLaunchSpeed launchSpeed = gameObject.transform.parent.gameObject.GetComponent<AimingLaunchSpeed>();
			
			if (!launchSpeed)
			{
				return;
			}
		}
		
		/// <summary>
		/// The angle must be set first because SetLaunchSpeed reads it.
		/// </summary>
		private void OnDragStart()
		{
			SetAngle();
			SetLaunchSpeed();
		}

		private void OnDrag()
		{
			SetAngle();
			SetLaunchSpeed();
		}

	}
}
