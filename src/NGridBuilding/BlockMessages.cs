// The game's block messages of GridBuilding (placed, removed, resized), beside Messages.cs.
using NGridBlocks;
using NEventSystem;

namespace NGridBuilding
{
	/// <summary>
	/// A block was placed with its anchor cell at X, Y.
	/// </summary>
	internal class PlaceBlockMessage : EventMessage
	{
		private int x;
		private int y;
		private GridBlock block;

		public PlaceBlockMessage(int x, int y, GridBlock block) : base((int)EEventType.PLACE_BLOCK, false)
		{
			this.x = x;
			this.y = y;
			this.block = block;
		}

		public int X
		{
			get
			{
				return x;
			}
		}

		public int Y
		{
			get
			{
				return y;
			}
		}

		public GridBlock Block
		{
			get
			{
				return block;
			}
		}
	}

	/// <summary>
	/// The block with its anchor cell at X, Y was removed.
	/// </summary>
	internal class RemoveBlockMessage : EventMessage
	{
		private int x;
		private int y;

		public RemoveBlockMessage(int x, int y) : base((int)EEventType.REMOVE_BLOCK, false)
		{
			this.x = x;
			this.y = y;
		}

		public int X
		{
			get
			{
				return x;
			}
		}

		public int Y
		{
			get
			{
				return y;
			}
		}
	}

	/// <summary>
	/// The grid is now X cells wide and Y cells high.
	/// </summary>
	internal class ChangeBuildingDimensionsMessage : EventMessage
	{
		private int x;
		private int y;

		public ChangeBuildingDimensionsMessage(int width, int height) : base((int)EEventType.CHANGE_BUILDING_DIMENSIONS, false)
		{
			this.x = width;
			this.y = height;
		}

		public int X
		{
			get
			{
				return x;
			}
		}

		public int Y
		{
			get
			{
				return y;
			}
		}
	}
}
