/*
 * Zooms this camera object along local z in response to PINCH events and resizes the drag area to
 * match. OnPinch ignores events while any listed popup or panel is active. Otherwise ZoomAround
 * adds delta times zoomRate to z, clamps it, fires ZOOMED_OUT or ZOOMED_IN and resizes
 * cameraDragHandler. Start records the bounds size, places the camera at minCameraZ and runs a
 * zero-delta zoom shortly after.
 */
using UnityEngine;
using NEventSystem;
using NUtilities;
using NListeningComponent;
using NCameraDragHandler;
using NPinchInput;

namespace NPinchInputZMover
{
	public class PinchInputZMover : ListeningComponent
	{
		[SerializeField]
		private float minCameraZ;
		
		[SerializeField]
		private float maxCameraZ;
		
		[SerializeField]
		private float zoomRate;
		
		[SerializeField]
		private bool overrideZoomedOutPosition;
		
		[SerializeField]
		private Vector3 zoomedOutPosition;
		
		[SerializeField]
		private UIWidget cameraBounds;
		
		[SerializeField]
		private CameraDragHandler cameraDragHandler;
		
		private float startingCameraBoundsWidth;

		private float startingCameraBoundsHeight;

		private void ZoomAround(float delta)
		{
			Vector3 pos = gameObject.transform.localPosition;
			
			pos.z += delta * zoomRate;
			
			pos.z = Util.Clamp(pos.z, minCameraZ, maxCameraZ);
			
			// At the minimum z, x and y snap to zoomedOutPosition, so the fully zoomed-out view is
			// always the same.
			if (pos.z == minCameraZ) 
			{
				pos = zoomedOutPosition;
				
				pos.z = minCameraZ;
				
				EventSystem.GlobalFire(gameObject, EEventType.ZOOMED_OUT);
			} 
			else 
			{
				EventSystem.GlobalFire(gameObject, EEventType.ZOOMED_IN);
			}
			
			gameObject.transform.localPosition = pos;

			// This factor, taken from z within the minCameraZ to maxCameraZ range onto 0 to 1,
			// scales the starting bounds size before the result is rounded.
			float scale = Util.ConvertNumberRange(
				pos.z, 
				minCameraZ, 
				maxCameraZ, 
				0f, 
				1f
			);
			
			cameraDragHandler.Resize(Mathf.RoundToInt(startingCameraBoundsWidth*scale), Mathf.RoundToInt(startingCameraBoundsHeight*scale));
		}

		private void OnPinch(object sender, EventMessage message)
		{
			if ( TutorialManager.Instance.panel.gameObject.activeInHierarchy ||
			     NBuildScreenUI.BuildScreenUI.Instance.saveLoadPopup.activeInHierarchy ||
			     FFIAPManager.Instance.storeWindow.activeInHierarchy ||
			     NBuildScreen.BuildScreen.Instance.mManager.gameObject.activeInHierarchy ||
			     NBuildScreenUI.BuildScreenUI.Instance.playPopup.activeInHierarchy ||
			     NBuildScreenUI.BuildScreenUI.Instance.coreDisguisePanel.activeInHierarchy ||
			     NBuildScreenUI.BuildScreenUI.Instance.infoPopupContainer.activeInHierarchy)
				return;
			
			PinchInputMessage pinchInputMessage = message as PinchInputMessage;;
			
			// Only pinches centered at or left of 80% of the screen width zoom. Wheel events have
			// a zero position, so they always pass this check.
			if (pinchInputMessage.Position.x/Screen.width <= 0.8f) {
				ZoomAround(pinchInputMessage.Delta);
			}
		}
		
		protected override void Start ()
		{
			base.Start();
			
			if (!overrideZoomedOutPosition) {
				// Without the override, the starting position becomes the zoomed-out view.
				zoomedOutPosition = gameObject.transform.localPosition;
			}
			
			startingCameraBoundsWidth = cameraBounds.width;
			
			startingCameraBoundsHeight = cameraBounds.height;

			transform.localPosition = new Vector3(86, -19, minCameraZ); 
			// The call is deferred by 0.03 s. At minCameraZ, ZoomAround(0) snaps to
			// zoomedOutPosition, fires ZOOMED_OUT and sizes the drag bounds.
			Invoke("SetZoom", 0.03f);
		}

		private void SetZoom() {
			ZoomAround(0);
		}

		protected override void Listen ()
		{
			EventSystem.GlobalListen
			(
				EEventType.PINCH,
				OnPinch
			);
		}
		
		protected override void StopListening ()
		{
			EventSystem.GlobalStopListening
			(
				EEventType.PINCH,
				OnPinch
			);
		}
	}
}
