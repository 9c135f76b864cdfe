/*
 * Serializable pair of integer grid points marking a start and a stop. Both are held by reference,
 * and no order between them is checked.
 */
using System;
using UnityEngine;

namespace NUtilities
{
	[Serializable]
	public class Int2DRange
	{
		[SerializeField]
		private IntVector2 start;
		[SerializeField]
		private IntVector2 stop;

		public Int2DRange(IntVector2 start, IntVector2 stop)
		{
			this.start = start;
			this.stop = stop;
		}
		
		public IntVector2 Start {
			get {
				return start;
			}
			set {
				start = value;
			}
		}

		public IntVector2 Stop {
			get {
				return stop;
			}
			set {
				stop = value;
			}
		}
	}
}
