/*
 * Registers every grid block in a static id table on Awake and describes its footprint of
 * dimensions.X by dimensions.Y sections. It converts between points on the block's UI widget and
 * section coordinates. Per-section state lets callers kill scheduled TimedActions for one section
 * and flag that section as nulled. The lists behind this are created in Start, so
 * AddNullableAction, NullActions, RemoveNull and IsNulled need Start to have run. Lazy getters
 * cache the block's health, event systems and shared visualization, looking each up the first time
 * it is read.
 */
using System.Collections.Generic;
using UnityEngine;
using NEventSystem;
using NSharedVisualization;
using NGridBuilding;
using NGridBuildingVisualization;
using NBlockCharge;
using NTimeline;
using NDestroyBlock;
using NUtilities;
using NBlockHealth;


namespace NGridBlocks
{
	public class GridBlock : MonoBehaviour
	{
		public Vector2 size;
        public DestroyBlock destroyBlockComp;
        public bool hasFiredDesturctionFX;
		
		[SerializeField]
		private IntVector2 dimensions;
				
		[SerializeField]
		private EBlockType blockType;
		
		[SerializeField]
		private EBlockCategory blockCategory;

		[SerializeField]
		private int cost;
		
		[SerializeField]
		private int skin;
		
		/// <summary>
		/// Recorded actions that NullActions kills for the section they were added with; entries
		/// are never removed, so a killed action stays in the list.
		/// </summary>
		private List<TimedAction> nullableActions;
		
		// Same indices as nullableActions	
		private List<IntVector2> nullableActionPositions;
		
		/// <summary>
		/// One flag per section, indexed [x, y]; NullActions sets a flag and RemoveNull clears it.
		/// </summary>
		private bool[,] nulledPositions;

		private int blockId = -1;
		
		/// <summary>
		/// Shared by all blocks; ids start at 0 and the counter only grows, so ids are not reused.
		/// </summary>
		private static int nextBlockId = 0;
		
		private static Dictionary<int, GridBlock> blocks = new Dictionary<int, GridBlock>();
		
		private BlockHealth blockHealth;
		private EventSystem parentEventSystem;
		private EventSystem targetEventSystem;
		private SharedVisualization sharedVisualization;
		
			
		/// <summary>
		/// Stores the block under the current counter value and returns that value before
		/// incrementing, so the first block gets 0 and the next gets 1. Dictionary.Add throws if
		/// the id is already present.
		/// </summary>
		private static int AddBlock(GridBlock block)
		{
			blocks.Add(nextBlockId, block);
			return nextBlockId++;
		}
		
		/// <summary>
		/// Throws KeyNotFoundException for an id that was never added or has already been removed.
		/// </summary>
		public static GridBlock GetBlock(int blockId)
		{
			return blocks[blockId];
		}
		
		public static void RemoveBlock(int blockId)
		{
			blocks[blockId] = null;
			blocks.Remove(blockId);
		}
		
		public int BlockId
		{
			get
			{
				return blockId;
			}
		}

		public IntVector2 Dimensions
		{
			get
			{
				return this.dimensions;
			}
		}
		
		public EBlockType BlockType
		{
			get
			{
				return this.blockType;
			}
		}
		
		public EBlockCategory BlockCategory
		{
			get
			{
				return this.blockCategory;
			}
		}
		
		public int Cost
		{
			get
			{
				return this.cost;
			}
			
			set
			{
				this.cost = value;
			}
		}
		
		public int Skin
		{
			get
			{
				return this.skin;
			}
			
			set
			{
				this.skin = value;
			}
		}

		public BlockHealth GetBlockHealth
		{
			get
			{
				// While the component is missing, the lookup repeats on each read; a value given
				// to the setter replaces the cached one.
				if (blockHealth == null)
				{
					blockHealth = GetComponent<BlockHealth>();
				}
				
				return blockHealth;
			}
			
			set
			{
				blockHealth = value;
			}
		}

		/// <summary>
		/// Needs a parent transform, because the EventSystem is looked up on the parent;
		/// GetTargetEventSystem looks on this object instead.
		/// </summary>
		public EventSystem GetParentEventSystem
		{
			get
			{
				if (parentEventSystem == null)
				{
					parentEventSystem = transform.parent.gameObject.GetComponent<EventSystem>();
				}
				
				return parentEventSystem;
			}
			
			set
			{
				parentEventSystem = value;
			}
		}

		public EventSystem GetTargetEventSystem
		{
			get
			{
				if (targetEventSystem == null)
				{
					targetEventSystem = GetComponent<EventSystem>();
				}
				
				return targetEventSystem;
			}
			
			set
			{
				targetEventSystem = value;
			}
		}

		public SharedVisualization GetSharedVisualization
		{
			get
			{
				if (sharedVisualization == null)
				{
					sharedVisualization = GetComponent<SharedVisualization>();
				}
				
				return sharedVisualization;
			}
			
			set
			{
				sharedVisualization = value;
			}
		}

		/// <summary>
		/// The id is assigned here, before this block's Start runs.
		/// </summary>
		private void Awake()
		{
			this.blockId = AddBlock(this);
					
			Util.LogDebug(ELogTag.GRID_BLOCKS, "New block: ID: {0}, dimensions: {1} x {2} type: {3}",
				this.blockId, this.dimensions.X, this.dimensions.Y, this.blockType);
			
			// Stop children from scaling with parent
			this.gameObject.transform.localScale = Vector3.one;
		}
		
		// Use this for initialization
		void Start ()
		{			
			// Stop children from scaling with parent
			this.gameObject.transform.localScale = Vector3.one;
						
			this.nullableActions = new List<TimedAction>();
			this.nullableActionPositions = new List<IntVector2>();
			// Sized from the serialized dimensions, so every position given to the nullable
			// methods must have X in 0..dimensions.X-1 and Y in 0..dimensions.Y-1, or the array
			// access throws.
			this.nulledPositions = new bool[this.dimensions.X, this.dimensions.Y];
            size = GetComponent<UIWidget>().localSize;

		}
		/// <summary>
		/// Expects a point relative to the widget's center; adding half the width and height moves
		/// the origin to the left and bottom edges before dividing into sections. Example: width
		/// 100 and dimensions.X 4 give 25 per section; x = -10 becomes 40, and 40/25 - 0.5 = 1.1
		/// rounds to column 1. Results are clamped into the grid, and (-1, -1) means there is no
		/// UIWidget.
		/// </summary>
		public IntVector2 GetBlockSectionUnderPoint(Vector3 point)
		{
			UIWidget widget = GetComponent<UIWidget>();
			
			if(widget)
			{
				
				float widgetWidth = widget.width;
				float widgetHeight = widget.height;
				
				float sectionWidth = widgetWidth / dimensions.X;
				float sectionHeight = widgetHeight / dimensions.Y;
				
				point.x += widgetWidth / 2;
				point.y += widgetHeight / 2;
				
				int sectionX = Util.Clamp(Mathf.RoundToInt((point.x / sectionWidth) - 0.5f), 0, dimensions.X - 1);
				int sectionY = Util.Clamp(Mathf.RoundToInt((point.y / sectionHeight) - 0.5f), 0, dimensions.Y - 1);
					
				return new IntVector2(sectionX, sectionY);				
			}
			else
			{
				return new IntVector2(-1, -1);
			}
		}
		
		/// <summary>
		/// Returns the section's center in the parent's local space. The offset of that center from
		/// the block center, counted in sections, is multiplied by the parent
		/// GridBuildingVisualization's block width or height. Example: dimensions.X 3 and section X
		/// 0 give 0.5 - 1.5 = -1, so x lies one BlockWidth left of the block's position; z is kept.
		/// </summary>
		public Vector3 PositionOnBlockToPosition(IntVector2 positionOnBlock)
		{
			float x = transform.localPosition.x;
			float centerX = (float) dimensions.X / 2.0f;
			float posXCentered = positionOnBlock.X + 0.5f;
			float deltaX = posXCentered - centerX; 
			deltaX *= transform.parent.GetComponent<GridBuildingVisualization>().BlockWidth;	
			x += deltaX;
						
			
			float y = transform.localPosition.y;
			float centerY = (float) dimensions.Y / 2.0f;
			float posYCentered = positionOnBlock.Y + 0.5f;
			float deltaY = posYCentered - centerY; 
			deltaY *= transform.parent.GetComponent<GridBuildingVisualization>().BlockHeight;	
			y += deltaY;
			
			
			Vector3 pos = transform.localPosition;
			pos.x = x;
			pos.y = y;
			
			return pos;
		}
		
		/// <summary>
		/// Kills every recorded action whose position equals the given section, passing deathTime
		/// to each. It then marks the section nulled, even when no action matched.
		/// </summary>
		public void NullActions(float deathTime, IntVector2 positionInBlock)
		{
			for (int i = 0; i < nullableActions.Count; ++i)
			{
				TimedAction currAction = nullableActions[i];
				IntVector2 actionPos = nullableActionPositions[i];
					
				if (actionPos.X == positionInBlock.X && actionPos.Y == positionInBlock.Y)
				{		
					currAction.Kill(deathTime);
				}
			}
			
			this.nulledPositions[positionInBlock.X, positionInBlock.Y] = true;
		}
		
		/// <summary>
		/// Only clears the flag; actions killed earlier are not revived.
		/// </summary>
		public void RemoveNull(IntVector2 positionInBlock)
		{
			this.nulledPositions[positionInBlock.X, positionInBlock.Y] = false;
		}
		
		public void AddNullableAction(TimedAction action, IntVector2 positionInBlock)
		{
			this.nullableActions.Add(action);
			this.nullableActionPositions.Add(positionInBlock);
		}
		
		public bool IsNulled(IntVector2 positionInBlock)
		{
			return nulledPositions[positionInBlock.X, positionInBlock.Y];
		}
	}	
}
