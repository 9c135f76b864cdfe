/*
 * Event messages produced from a GridBuilding. BlockBreakdownMessage reports how many blocks of
 * each type a building holds, as display strings or as dictionary entries. BuildingMessage carries
 * the type and id grid with the core disguise value. BuildingStateMessage carries a per-cell
 * health grid and a game time. The last two are [Serializable], which lets BinaryFormatter write
 * them.
 */
using System;
using System.Collections.Generic;
using NGridBlocks;
using NEventSystem;
using NUtilities;

namespace NGridBuilding
{
	internal class BlockBreakdownMessage : EventMessage
	{
		/// <summary>
		/// Only a reference is kept, so counts reflect the building when they are requested, not
		/// when the message was created.
		/// </summary>
		private GridBuilding building;
		
		public BlockBreakdownMessage(GridBuilding building) : base((int)EEventType.BLOCK_BREAKDOWN, false)
		{
			this.building = building;
		}
		
		public override string ToString()
		{
			return string.Format("Tower contents");
		}
		
		public override string[] GetDetails()
		{
			// Index i is cast to EBlockType, which assumes the enum's values run 0 to count-1
			// without gaps. For example, five values give five strings, from index 0 to 4.
			int numberOfBlockTypes = Enum.GetValues(typeof(NGridBlocks.EBlockType)).Length;
			string[] details = new string[numberOfBlockTypes];
			
			for(int i = 0; i < numberOfBlockTypes; ++i)
			{
				EBlockType blockType = (EBlockType)i;
				
				List<GridBlock> blocks = building.GetBlocksByType(blockType);
				details[i] = string.Format("{0}: {1}", BlockType.GetBlockTypeName(blockType), blocks.Count);
			}
			
			return details;
		}
		
		public override Dictionary<string, string> ToDictionary()
		{
			Dictionary<string, string> dict = base.ToDictionary();
			
			// This iterates the actual enum values. A block type name equal to a base key
			// overwrites that entry.
			foreach(NGridBlocks.EBlockType blockType in Enum.GetValues(typeof(NGridBlocks.EBlockType)))
			{
				List<GridBlock> blocks = building.GetBlocksByType(blockType);
				dict[BlockType.GetBlockTypeName(blockType)] = blocks.Count.ToString();
			}
			
			return dict;
		}
	}

	[Serializable()]
	internal class BuildingMessage : EventMessage
	{
		public int CoreDisguise
		{
			get
			{
				return coreDisguise;
			}
		}

		/// <summary>
		/// The array reference is stored as given, and GetGrid returns that same array.
		/// </summary>
		private IntVector2[,] grid;
		private int coreDisguise;
		
		public BuildingMessage(IntVector2[,] grid, int coreDisguise) : base((int)EEventType.BUILDING, false)
		{
			this.grid = grid;
			this.coreDisguise = coreDisguise;
		}
	
		public IntVector2[,] GetGrid()
		{
			return grid;
		}
	}

    [Serializable()]
    internal class BuildingStateMessage : EventMessage
    {
        /// <summary>
        /// One health value per grid cell, as supplied by GridBuilding.GetHealth in the replicator.
        /// </summary>
        private float[,] blockHealth;
        float gameTime;

        public BuildingStateMessage(float[,] blockHealth, float gameTime)
            : base((int)EEventType.BUILDING_STATE, false)
        {
            this.blockHealth = blockHealth;
			this.gameTime = gameTime;
        }

        public float[,] BlockHealth
        {
            get
            {
                return blockHealth;
            }
        }

        public float GameTime
        {
            get
            {
                return gameTime;
            }
        }
    }
}
