/*
 * Resizes this object's UIWidget from the current NGUI camera's local Z each time Scale is called.
 * It maps the range minZ..maxZ onto minScale..maxScale with Util.ConvertNumberRange. The widget's
 * size on the first call is kept as the base, so repeated calls scale from that size instead of
 * compounding.
 */
using UnityEngine;
using NUtilities;

namespace NCameraZToScale
{
	public class CameraZToScale : MonoBehaviour
	{
		#region Private Members
		[SerializeField]
		private float minZ;
		[SerializeField]
		private float maxZ;
		[SerializeField]
		private float minScale;
		[SerializeField]
		private float maxScale;
		#endregion
		
		/// <summary>
		/// A value of -1 means the size has not been captured yet. For example, a base width of 200
		/// with a factor of 1.5 gives a width of 300.
		/// </summary>
		private float originalWidth = -1.0f;
		private float originalHeight = -1.0f;
		
		#region Monobehavior
		void Update()
		{
		}
		#endregion
		
		#region Public Methods
		public void Scale()
		{
			if(UICamera.currentCamera != null)
			{
				float normalizedScale = Util.ConvertNumberRange(UICamera.currentCamera.transform.localPosition.z,
				                                       this.minZ,
				                                       this.maxZ,
				                                       this.minScale,
				                                       this.maxScale);
				UIWidget widget = this.GetComponent<UIWidget>();
				if(widget)
				{
					if(this.originalWidth == -1.0f)
					{
						this.originalWidth = widget.width;
					}
					if(this.originalHeight == -1.0f)
					{
						this.originalHeight = widget.height;
					}
					widget.width = Mathf.RoundToInt(this.originalWidth * normalizedScale);
					widget.height = Mathf.RoundToInt(this.originalHeight * normalizedScale);
				}
			}
		}
		#endregion
	}
}
