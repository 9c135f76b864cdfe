using UnityEngine;

namespace NUtilities
{
	/// <summary>
	/// Hides the area while the pointer is over it and shows it again otherwise.
	/// </summary>
	public class HideUnderMouse : MonoBehaviour {
		[SerializeField]
		private UIWidget mouseOverArea;	
		
		private void Update () {
			if(mouseOverArea)
			{
				Vector3 position = Util.GetMousePositionOnTransform(mouseOverArea.gameObject.transform, null);
				
				float width = mouseOverArea.width / 2;
				float height = mouseOverArea.height / 2;
				
				// Assumes the widget is centred on its transform origin.
				if(position.x >= -width && position.x <= width && position.y >= -height && position.y <= height)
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
