/*
 * Pans the current NGUI camera in its local X/Y plane while the pointer drags on this object, and
 * keeps the camera inside the rectangle of a bounds widget. A press records where the pointer hits
 * this object's plane. Each drag step measures the movement since the last recorded point, moves
 * the camera the opposite way scaled by dragRate, clamps it, and stores the new point. A press
 * must therefore come before drags for the first delta to be meaningful. Global ZOOMED_OUT and
 * ZOOMED_IN events toggle a flag that turns dragging off while zoomed out. Clamping after a resize
 * and the normalized-position query use the same offset bounds rectangle.
 */
using UnityEngine;
using NEventSystem;
using NUtilities;
using NListeningComponent;

namespace NCameraDragHandler
{
	public class CameraDragHandler : ListeningComponent
	{
		#region Unity Members
		// The bounds of where the camera may go, in local coordinates.
		[SerializeField]
		private UIWidget cameraBounds;
		#endregion
		
		#region Private Members
		/// <summary>
		/// Set by ZOOMED_OUT and cleared by ZOOMED_IN. While it is true, DragCamera returns before
		/// touching anything, including lastPressedPosition.
		/// </summary>
		[SerializeField]
		private bool zoomedOut = false;
		
		/// <summary>
		/// Pointer point from the last press or drag step, used as the reference for the next
		/// delta.
		/// </summary>
		private Vector3 lastPressedPosition = new Vector3(0.0f, 0.0f, 0.0f);
		
		/// <summary>
		/// Multiplies the pointer delta before it is applied. For example, a delta of 10 units with
		/// a rate of 0.5 moves the camera 5 units.
		/// </summary>
		[SerializeField]
		private float dragRate = 1.0f;
		
		[SerializeField]
		private bool scrollHorizontally = true;
		
		[SerializeField]
		private bool scrollVertically = true;
		#endregion
		
		#region Properties
		public bool ScrollHorizontally
		{
			get { return this.scrollHorizontally; }
			set { this.scrollHorizontally = value; }
		}
		
		public bool ScrollVertically
		{
			get { return this.scrollVertically; }
			set { this.scrollVertically = value; }
		}
		#endregion
		
		#region NGUI Callbacks
		private void OnPress()
		{
			this.DragCameraStart();
		}
		
		private void OnDragStart()
		{
			this.DragCamera();
		}
		
		private void OnDrag()
		{
			this.DragCamera();
		}
		#endregion
		
		#region ListeningComponent
		private void OnZoomedOut(object sender, EventMessage message)
		{
			this.zoomedOut = true;
		}
		
		private void OnZoomedIn(object sender, EventMessage message)
		{
			this.zoomedOut = false;
		}
		
		/// <summary>
		/// Subscribes both handlers. StopListening must remove the same delegates for the same
		/// event types, so change the two methods together.
		/// </summary>
		protected override void Listen()
		{
			EventSystem.GlobalListen(EEventType.ZOOMED_OUT, this.OnZoomedOut);
			EventSystem.GlobalListen(EEventType.ZOOMED_IN, this.OnZoomedIn);
		}
		
		protected override void StopListening()
		{
			EventSystem.GlobalStopListening(EEventType.ZOOMED_OUT, this.OnZoomedOut);
			EventSystem.GlobalStopListening(EEventType.ZOOMED_IN, this.OnZoomedIn);
		}
		#endregion
		
		#region Public Methods
		/// <summary>
		/// Pulls the camera back inside the bounds rectangle on X and Y and leaves Z unclamped. It
		/// returns without change when there is no current camera or no bounds widget. The widget's
		/// bounds are shifted by its own local X/Y position, the same adjustment DragCamera and
		/// GetNormalizedPosition make.
		/// </summary>
		public void ClampCamera()
		{	
			if(UICamera.currentCamera == null)
			{
				return;
			}
			if(UICamera.currentCamera.transform == null)
			{
				return;
			}
			if(this.cameraBounds == null)
			{
				return;
			}
			
			Vector3 position = UICamera.currentCamera.transform.localPosition;
			
			Bounds bounds = this.cameraBounds.CalculateBounds();
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;
			min.x += cameraBounds.transform.localPosition.x;
			max.x += cameraBounds.transform.localPosition.x;
			min.y += cameraBounds.transform.localPosition.y;
			max.y += cameraBounds.transform.localPosition.y;
			
			position.x = Util.Clamp(position.x, min.x, max.x);
			position.y = Util.Clamp(position.y, min.y, max.y);
			UICamera.currentCamera.transform.localPosition = position;
		}
		
		public void DragCameraStart()
		{
			this.lastPressedPosition = Util.GetMousePositionOnTransform(this.gameObject.transform, null);
		}
		
		public void DragCamera()
		{
			if(this.zoomedOut)
			{
				return;
			}
			
			// The Z value of set the InputPlane game object is set to the distance from the camera to the
			// plane when the scene was saved, and should never change after that.
			
			// So, create a new position vector that preserves this InputPlane's position
			// on the Z axis, but changes its position on anything else.
			Vector3 newPosition = gameObject.transform.localPosition;
			// Sets this object's local Z to the negative of the camera's local Z, so a camera at
			// z=-500 puts this plane at z=500. This happens before the pointer is sampled on the
			// plane.
			newPosition.z = -UICamera.currentCamera.transform.localPosition.z;
			gameObject.transform.localPosition = newPosition;
			
			Vector3 currentPosition = Util.GetMousePositionOnTransform(this.gameObject.transform, null);
			// The camera moves against this delta on each enabled axis.
			Vector3 pressedDelta = currentPosition - this.lastPressedPosition;
			Vector3 cameraPosition = UICamera.currentCamera.transform.localPosition;
			
			Bounds bounds = this.cameraBounds.CalculateBounds();
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;
			min.x += cameraBounds.transform.localPosition.x;
			max.x += cameraBounds.transform.localPosition.x;
			min.y += cameraBounds.transform.localPosition.y;
			max.y += cameraBounds.transform.localPosition.y;
			
			// Each axis is moved and clamped only when its scroll flag is on. A disabled axis
			// keeps its current value and is not clamped here.
			if(this.scrollHorizontally)
			{
				cameraPosition.x -= pressedDelta.x * this.dragRate;
				cameraPosition.x = Util.Clamp(cameraPosition.x, min.x, max.x);
			}
			
			if(this.scrollVertically)
			{
				cameraPosition.y -= pressedDelta.y * this.dragRate;
				cameraPosition.y = Util.Clamp(cameraPosition.y, min.y, max.y);
			}
			
			UICamera.currentCamera.transform.localPosition = cameraPosition;
			
			// Storing the current point makes the next step measure only new movement, not the
			// total since the press.
			this.lastPressedPosition = currentPosition;
		}
		
		/// <summary>
		/// Changes the bounds widget's size and then clamps, so shrinking the area cannot leave the
		/// camera outside it.
		/// </summary>
		public void Resize(int width, int height)
		{
			this.cameraBounds.width = width;
			this.cameraBounds.height = height;
			this.ClampCamera();
		}
		
		/// <summary>
		/// Rescales the camera's X and Y from the offset bounds range to 0..1 through
		/// Util.ConvertNumberRange. Z in the result is always 0.
		/// </summary>
		public Vector3 GetNormalizedPosition()
		{
			Vector3 position = UICamera.currentCamera.transform.localPosition;
			
			Bounds bounds = this.cameraBounds.CalculateBounds();
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;
			min.x += cameraBounds.transform.localPosition.x;
			max.x += cameraBounds.transform.localPosition.x;
			min.y += cameraBounds.transform.localPosition.y;
			max.y += cameraBounds.transform.localPosition.y;
			
			float outPositionX = Util.ConvertNumberRange(position.x, min.x, max.x, 0.0f, 1.0f);
			float outPositionY = Util.ConvertNumberRange(position.y, min.y, max.y, 0.0f, 1.0f);
			
			return new Vector3(outPositionX, outPositionY, 0.0f);
		}
		#endregion
	}
}
