/*
 * Shows an aiming handle on a block and keeps its rotation in step with the block's AimingAngle.
 * Start finds the event system on the parent building before base.Start, and Listen and
 * StopListening assert it again, because the any-block press subscription lives there. Start then
 * spawns the handle as a child and applies the current angle. An angle-change message re-rotates
 * the handle, a press on this block shows it, and a press on any other block of the building hides
 * it.
 */
using UnityEngine;
using NUtilities;
using NEventSystem;
using NAimingAngle;
using NGridBlocks;
using NListeningComponent;

namespace NAimingAngleVisualization
{
	internal class AimingAngleVisualization : ListeningComponent
	{
		[SerializeField] private GameObject aimingHandlePrefab;

		private GameObject aimingHandle;

		private EventSystem buildingEventSystem;
		
		private void SetAngle()
		{
			if (!aimingHandle)
			{
				return;
			}

			AimingAngle angle = GetComponent<AimingAngle>();
			
			if (angle)
			{
				// Only z is replaced, so any x or y rotation the handle prefab carries is kept.
				Vector3 euler = aimingHandle.transform.localRotation.eulerAngles;
				
				euler.z = angle.Angle;
				
				aimingHandle.transform.localRotation = Quaternion.Euler(euler);
			}
		}

		private void OnAngleChange(object sender, EventMessage message)
		{
			SetAngle();
		}

		private void OnBlockPress(object sender, EventMessage message)
		{
			if (aimingHandle)
			{
				aimingHandle.SetActive(true);
			}
		}

		/// <summary>
		/// Subscribed on the building's event system, so it sees presses on every block; the cast
		/// expects BLOCK_PRESS messages to be BlockPressMessage.
		/// </summary>
		private void OnAnyBlockPress(object sender, EventMessage message)
		{
			NBlockInput.BlockPressMessage blockPressMessage =
				(NBlockInput.BlockPressMessage) message;
			
			GridBlock thisBlock = GetComponent<GridBlock>();
			
			if (!thisBlock)
			{
				return;
			}
			
			if (!aimingHandle)
			{
				return;
			}
			
			if (blockPressMessage.Block != thisBlock)
			{
				aimingHandle.SetActive(false);
			}
		}

		protected override void Start()
		{
			// Expects the block to be parented to the building object that owns the shared event
			// system.
			buildingEventSystem = gameObject.transform.parent.gameObject.GetComponent<EventSystem>();

			Util.Assert(buildingEventSystem, string.Empty);
			
			base.Start();

			Util.Assert(aimingHandlePrefab, string.Empty);
			aimingHandle = NGUITools.AddChild(gameObject, aimingHandlePrefab);

			Vector3 pos = aimingHandle.transform.localPosition;
			// Only the local z is changed to -1; the prefab's x and y offsets stay.
			pos.z = -1;
			
			aimingHandle.transform.localPosition = pos;
			
			SetAngle();
		}

		protected override void Listen()
		{
			EventSystem eventSystem = GetComponent<EventSystem>();

			if (eventSystem)
			{
				eventSystem.Listen((byte) EEventType.AIMING_ANGLE_CHANGED, OnAngleChange);
				eventSystem.Listen((byte) EEventType.BLOCK_PRESS, OnBlockPress);
				
				Util.Assert(buildingEventSystem, string.Empty);
				buildingEventSystem.Listen((byte) EEventType.BLOCK_PRESS, OnAnyBlockPress);
			}
		}

		protected override void StopListening()
		{
			EventSystem eventSystem = GetComponent<EventSystem>();

			if (eventSystem)
			{
				eventSystem.StopListening((byte) EEventType.AIMING_ANGLE_CHANGED, OnAngleChange);
				eventSystem.StopListening((byte) EEventType.BLOCK_PRESS, OnBlockPress);

				Util.Assert(buildingEventSystem, string.Empty);
				buildingEventSystem.StopListening((byte) EEventType.BLOCK_PRESS, OnAnyBlockPress);
			}
		}
	}
}
