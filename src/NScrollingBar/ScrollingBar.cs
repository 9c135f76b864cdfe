/*
 * Scrolls the current UI camera along x each frame. While there is input and the pointer is inside
 * this widget's rectangle, the camera moves toward minX at scrollRate per second. With no input it
 * moves back toward maxX, and input outside the widget leaves it still.
 */
using UnityEngine;
using NUtilities;

namespace NScrollingBar
{
	public class ScrollingBar : MonoBehaviour
	{
		[SerializeField]
		private float minX;
		
		[SerializeField]
		private float maxX;

		[SerializeField]
		private float scrollRate;

		[SerializeField]
		private int touchOverride = -1;

		private void Update ()
		{
			Vector3 mousePosition = Util.GetMousePositionOnTransform(gameObject.transform);

			UIWidget widget = GetComponent<UIWidget>();
			Vector3 cameraPosition = UICamera.currentCamera.transform.localPosition;

			int inputCount = touchOverride == -1 ? Input.touchCount : touchOverride;

			if (inputCount > 0 
				&& mousePosition.x >= -widget.width/2
				&& mousePosition.x <= widget.width/2
				&& mousePosition.y >= -widget.height/2
				&& mousePosition.y <= widget.height/2) 
			{

				// Only the position before the step is checked, so the last step can go past minX
				// by up to one frame's movement.
				if (cameraPosition.x > minX) {
					cameraPosition.x -= scrollRate * Time.deltaTime;
				}
			}
			else if (inputCount == 0) {
				if (cameraPosition.x < maxX ) {
					cameraPosition.x += scrollRate	 * Time.deltaTime;
				}
			}
			
			UICamera.currentCamera.transform.localPosition = cameraPosition;
		}
	}
		
}
