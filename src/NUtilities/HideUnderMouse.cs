/*
 * Each frame, deactivates the assigned widget while the mouse is inside its rectangle and
 * reactivates it when the mouse leaves, treating the rectangle as centred on the widget's
 * transform origin.
 */
using UnityEngine;

namespace NUtilities
{
	public class HideUnderMouse : MonoBehaviour {
		[SerializeField]
		private UIWidget mouseOverArea;	
		
		private void Update () {
			if(mouseOverArea)
			{
				Vector3 position = Util.GetMousePositionOnTransform(mouseOverArea.gameObject.transform, null);
				
				float halfWidth = mouseOverArea.width / 2;
				float halfHeight = mouseOverArea.height / 2;
				
				if(position.x >= -halfWidth && position.x <= halfWidth && position.y >= -halfHeight && position.y <= halfHeight)
				{
					mouseOverArea.gameObject.SetActive(false);
				}
				else {
					mouseOverArea.gameObject.SetActive(true);
				}
			}
		}
	}
}
