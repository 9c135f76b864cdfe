/*
 * Turns the mouse wheel and two-finger touch into global PINCH events that carry a position, a
 * length and a delta. Wheel movement fires one event per frame. For touch, Update keeps the last
 * reported finger distance in oldPinchLength and fires only when the new distance leaves a band of
 * pinchWindow around it. An oldPinchLength of -1 means there is no baseline, and it is set to -1
 * whenever the touch count is not two.
 */
using UnityEngine;
using NEventSystem;

namespace NPinchInput
{
	public class PinchInput : MonoBehaviour
	{
		[SerializeField]
		private float pinchWindow;
		
		[SerializeField]
		private float pinchLength = -1f;
		
		/// <summary>
		/// Any value other than -1 replaces the real touch count in TouchCount.
		/// </summary>
		[SerializeField]
		private int touchCountOverride = -1;

		private float oldPinchLength = -1f;

		public int TouchCount
		{
			get
			{
				if (touchCountOverride != -1) {
					return touchCountOverride;
				}
				else {
					return Input.touchCount;
				}
			}
		}

		public float PinchWindow
		{
			get
			{
				return pinchWindow;
			}
			set
			{
				pinchWindow = value;
			}
		}

		private void OnScroll(float delta) {
			Vector2 centerPinch = Vector2.zero;

			if (pinchWindow != 0) {
				if (delta > 0) {
					EventSystem.GlobalEventSystem.Fire(
						gameObject,
						new PinchInputMessage(centerPinch, pinchWindow, pinchWindow)
					);
				}
				else if (delta < 0) {
					EventSystem.GlobalEventSystem.Fire(
						gameObject,
						new PinchInputMessage(centerPinch, -pinchWindow, -pinchWindow)
					);
				}
			}

			EventSystem.GlobalEventSystem.Fire(
					gameObject,
					new PinchInputMessage(centerPinch, delta, delta)
				);
		}

		private void Update()
		{
			Vector2 centerPinch = Vector2.zero;

			float scrollDelta = Input.GetAxis("Mouse ScrollWheel");
			
			if (scrollDelta != 0) {
				// The wheel value is multiplied by 100 and sent as both length and delta with a
				// zero position; for example, an axis value of 0.1 gives 10.
				EventSystem.GlobalEventSystem.Fire(
					gameObject,
					new PinchInputMessage(centerPinch, scrollDelta * 100, scrollDelta * 100)
				);
			}

			if (TouchCount != 2) {
				oldPinchLength = -1f;

				return;
			}

			if (Input.touchCount == 2) {
				// Store both touches.
				Touch touchZero = Input.GetTouch(0);
				Touch touchOne = Input.GetTouch(1);
				
				// Find the vector between the touches.
				Vector2 touchDeltaPosition = touchZero.position - touchOne.position;
				
				centerPinch = (touchZero.position + touchOne.position)/2;

				pinchLength = touchDeltaPosition.magnitude;
			}

			if (oldPinchLength != -1 && oldPinchLength != pinchLength) {
				// Example: with a baseline of 100 and pinchWindow 5, a distance of 107 fires with
				// delta 7 and moves the baseline to 107. A distance of 103 fires nothing and keeps
				// the baseline at 100.
				if (pinchLength > (oldPinchLength + pinchWindow)) {
					EventSystem.GlobalEventSystem.Fire(
						gameObject,
						new PinchInputMessage(centerPinch, pinchLength, pinchLength - oldPinchLength)
					);

					oldPinchLength = pinchLength;
				}
				else if (pinchLength < (oldPinchLength - pinchWindow)) {
					EventSystem.GlobalEventSystem.Fire(
						gameObject,
						new PinchInputMessage(centerPinch, pinchLength, pinchLength - oldPinchLength)
					);

					oldPinchLength = pinchLength;
				}
			}

			if (oldPinchLength == -1) {
				oldPinchLength = pinchLength;
			}
		}
	}
}
