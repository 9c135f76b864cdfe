/*
 * Mutable serializable integer pair whose ToString output, such as "(3, -4)", can be read back by
 * FromString.
 */
using System;
using UnityEngine;

namespace NUtilities
{
	[Serializable]
	public class IntVector2
	{
		[SerializeField]
		private int x;
		[SerializeField]
		private int y;

		public IntVector2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
		
		public int X {
			get {
				return x;
			}
			set {
				x = value;
			}
		}

		public int Y {
			get {
				return y;
			}
			set {
				y = value;
			}
		}
		
		public override string ToString ()
		{
			return string.Format ("({0}, {1})", x, y);
		}


		/// <summary>
		/// Ignores text before '(', takes x up to the comma, then builds y from every later
		/// character except ')' and spaces. "(3, -4)" yields x 3 and y -4, and an empty part makes
		/// Int32.Parse throw.
		/// </summary>
		public void FromString(string data)
		{
			string xtmp = string.Empty;
			string ytmp = string.Empty;
			
			int state = 0;
			
			for (int i = 0; i < data.Length; i++) {
				char c = data[i];
				
				switch (state)
				{
				case 0:
					if (c == '(')
					{
						state = 1;
					}
					break;
				case 1:
					if (c == ',')
					{
						state = 2;
					}
					else {
						xtmp += c;
					}					
					break;
				case 2:
					if (c != ')' && c != ' ')
					{
						ytmp += c;								
					}
					break;
				}
			}
			x = Int32.Parse(xtmp);
			y = Int32.Parse(ytmp);
		}
	}			
}
