/*
 * Event payload carrying a zoom level index. Its event type is fixed to ZOOMED_IN whatever the
 * level, and it passes false as the base constructor's second argument.
 */
using UnityEngine;
using NEventSystem;

namespace NDiscreteUICameraZoomer
{
	public class ZoomMessage : EventMessage
	{
		#region Members
		private int zoomLevel;
		#endregion
		
		#region Constructors
		public ZoomMessage(int zoomLevel):
			base(EEventType.ZOOMED_IN, false)
		{
			this.zoomLevel = zoomLevel;
		}
		#endregion
		
		#region Properties
		public int ZoomLevel
		{
			get { return this.zoomLevel; }
		}
		#endregion
	}
}
