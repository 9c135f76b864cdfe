/*
 * Mutable record of an integer id and four float edges. Nothing checks that top and bottom, or
 * left and right, are in any order.
 */
namespace NUtilities
{
	public class RectangleEntity
	{
		private int id;
		private float top;
		private float left;
		private float bottom;
		private float right;
		
		/// <summary>
		/// Arguments come in the order top, left, bottom, right.
		/// </summary>
		public RectangleEntity (int id, float top, float left, float bottom, float right)
		{
			this.id = id;
			this.top = top;
			this.left = left;
			this.bottom = bottom;
			this.right = right;
		}

		public int Id {
			get {
				return id;
			}
			set {
				id = value;
			}
		}

		public float Top {
			get {
				return top;
			}
			set {
				top = value;
			}
		}

		public float Left {
			get {
				return left;
			}
			set {
				left = value;
			}
		}

		public float Bottom {
			get {
				return bottom;
			}
			set {
				bottom = value;
			}
		}

		public float Right {
			get {
				return right;
			}
			set {
				right = value;
			}
		}
	}
}
