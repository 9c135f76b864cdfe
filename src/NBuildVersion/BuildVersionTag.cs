/*
 * Shows BuildVersion's dotted version with a "v" prefix, such as v1.2.3, in this object's NGUI
 * label at start.
 */
using UnityEngine;

namespace NBuildVersion
{
	public class BuildVersionTag: MonoBehaviour
	{
		private void Start()
		{
			UILabel label = this.GetComponent<UILabel>();
			if(label)
			{
				label.text = string.Format("v{0}", BuildVersion.GetVersionString());
			}
		}
	}
}
