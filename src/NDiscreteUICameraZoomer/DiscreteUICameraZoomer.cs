/*
 * Moves a camera transform between fixed local Z distances taken by index from a serialized list.
 * After each change it broadcasts a ZoomMessage carrying the new index. ZoomOut steps toward the
 * last index and ZoomIn steps toward 0, and both do nothing at either end of the list.
 */
using UnityEngine;
using System.Collections.Generic;
using NEventSystem;
using NUtilities;

namespace NDiscreteUICameraZoomer
{
	class DiscreteUICameraZoomer: MonoBehaviour
	{
		#region Members
		/// <summary>
		/// The zoom levels.
		/// </summary>
		[SerializeField]
		private List<float> zoomLevels;
		/// <summary>
		/// The target camera to zoom.
		/// </summary>
		[SerializeField]
		private Transform targetCamera;
		
		/// <summary>
		/// Index last applied. It starts at 0 without moving the camera, so the camera keeps its
		/// scene Z until the first SetZoomLevel.
		/// </summary>
		private int currentLevel;
		#endregion
		
		#region Properties
		public Transform TargetCamera
		{
			get { return this.targetCamera; }
			set { this.targetCamera = value; }
		}
		
		public int ZoomLevel
		{
			get { return this.currentLevel; }
			set { this.SetZoomLevel(value); }
		}
		#endregion
		
		#region Public Methmods
		public void SetZoomLevel(int zoomLevelIndex)
		{
			Util.Assert(this.zoomLevels != null && 
			            zoomLevelIndex >= 0 && 
			            zoomLevelIndex < this.zoomLevels.Count,
			            string.Empty);
			if(this.targetCamera)
			{
				Vector3 position = this.targetCamera.localPosition;
				// The list value becomes the camera's local Z directly, and X and Y are untouched.
				// For example, levels [-500, -800] with index 1 put the camera at z=-800.
				float distance = this.zoomLevels[zoomLevelIndex];
				position.z = distance;
				this.targetCamera.localPosition = position;
				// The index and the event change only when a camera is assigned. Otherwise an
				// error is logged and currentLevel keeps its old value.
				this.currentLevel = zoomLevelIndex;
				EventSystem.GlobalFire(this.gameObject, new ZoomMessage(zoomLevelIndex));
			}
			else
			{
				Util.LogError(ELogTag.UTILITIES, "DiscreteUICameraZoomer needs a reference to a camera");
			}
		}
		
		public void ZoomOut()
		{
			if(this.currentLevel + 1 < this.zoomLevels.Count)
			{
				this.SetZoomLevel(this.currentLevel + 1);
			}
		}
		
		public void ZoomIn()
		{
			if(this.currentLevel - 1 >= 0)
			{
				this.SetZoomLevel(this.currentLevel - 1);
			}
		}
		
		/// <summary>
		/// Returns -1 for an empty list.
		/// </summary>
		public int GetMaximumZoomLevel()
		{
			return this.zoomLevels.Count - 1;
		}
		#endregion
	}
}
