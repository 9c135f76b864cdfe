/*
 * Lays a grid of equal squares, columns by rows, inside a UIWidget's local rectangle and returns
 * the centre point of each cell. Init must run before any other member, since every size and edge
 * is read through the parent widget. The space left over on the longer axis is spread as equal
 * margins on both sides of each square.
 */
using System;
using UnityEngine;

namespace NUtilities
{
	[Serializable]
	public class Grid
	{
		private UIWidget parent;
		private float squareLength;
		private float xMargin;
		private float yMargin;
		private float z;
		[SerializeField]
		private int columns;
		[SerializeField]
		private int rows;
		
		public float Width
	    {
	        get { return parent.width; }
	    }
	 
	    public float Height
	    {
	        get { return parent.height; }
	    }
		
		public float SquareLength
	    {
	        get { return squareLength; }
	    }
		
		public float OuterSquareWidth
	    {
	        get { return squareLength + 2f * xMargin; }
	    }
		
		public float OuterSquareHeight
	    {
	        get { return squareLength + 2f * yMargin; }
	    }
		
		public int Squares
		{
			get { return rows * columns; }
		}
		
		public float Left
	    {
	        get { return parent.localCorners[0].x ; }
	    }
	 
	    public float Top
	    {
	        get { return parent.localCorners[1].y; }
	    }
	 
	    public float Right
	    {
	        get { return parent.localCorners[2].x; }
	    }
	 
	    public float Bottom
	    {
	        get { return parent.localCorners[0].y; }
	    }
		
		/// <summary>
		/// Example: a 600 by 300 parent with 4 columns and 3 rows gives 150 and 100, so squares are
		/// 100 wide with a 25 margin on each side, making outer cells 150 by 100.
		/// </summary>
		public void Init(UIWidget initParent)
		{
			parent = initParent;
			
			float widthSquareLength = Width / columns;
			float heightSquareLength = Height / rows;
			
			squareLength = Math.Min(widthSquareLength, heightSquareLength);
			
			if(widthSquareLength > heightSquareLength)
			{
				squareLength = heightSquareLength;
				xMargin = (widthSquareLength - heightSquareLength) / 2f;
				yMargin = 0;
			}
			else {
				squareLength = widthSquareLength;
				yMargin = (heightSquareLength - widthSquareLength) / 2f;
				xMargin = 0;
			}
		}
		
		public Vector3 this[int column, int row]
		{
			get { 
					// Row 0 is the top row: with 3 rows, row 0 uses slot 2 counted up from Bottom.
					return new Vector3(column * OuterSquareWidth + OuterSquareWidth / 2f + Left, (rows - row - 1) * OuterSquareHeight + OuterSquareHeight / 2f + Bottom, z);
				}
		}
	}
}
