/*
 * Shows the build date from BuildVersion in the NGUI label on this object when it starts, and does
 * nothing if no label is present.
 */
using UnityEngine;

namespace NBuildVersion
{
	public class BuildDateTag: MonoBehaviour
	{
		private void Start()
		{
			UILabel label = this.GetComponent<UILabel>();
			if(label)
			{
				label.text = string.Format("Build date: {0}", BuildVersion.GetBuildDate());
			}
		}
	}
}
