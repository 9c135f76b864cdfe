/*
 * Keeps a tower's layout as a width-by-height grid of block ids, with -1 marking empty cells, plus
 * a dictionary from id to the GridBlock component. PlaceBlock and RemoveBlock are the paths that
 * change both structures together, and grid and blocks must stay in step. After each change they
 * fire local and global events, recompute which blocks are connected to the bottom row by flood
 * fill, and rescan the grid for fixed shapes of matching mergeable blocks. The rest of the class
 * serializes the layout to comma strings or (type, id) grids and rebuilds it from them, copies
 * another building on request, and answers queries about blocks, positions, health and collision
 * rectangles. Start must run before any placement, because it creates grid and blocks.
 */
using NUtilities;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using NGridBlocks;
using NGridBuildingVisualization;
using NListeningComponent;
using NBlockCreator;
using NRemoteBuilding;

namespace NGridBuilding
{
    public class GridBuilding : ListeningComponent
    {
        // Two global instances of GridBuildings that will be static
        private static GridBuilding playerBuilding;
        private static GridBuilding enemyBuilding;

        // Define all the patterns that will be merged into Special Blocks
        private static int[][,] blockPatterns = new int[][,]
        {
            // == Key ==
            // Value: -1 Don't Care
            // Any other value is the pattern style given to the block in that slot
            new int[,]
            {
                { 0, 2 },
                { 1, 3 }
            }
            ,
            new int[,]
            {
                { 4, 5 }
            }
        };

        /// <summary>
        /// Column count, serialized but hidden from the inspector; Start sizes grid from it, and
        /// later changes go through Width so grid is resized with it.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private int width;
        [SerializeField]
        [HideInInspector]
        private int height;
        /// <summary>
        /// Per-type caps indexed by (int)EBlockType. PlaceBlock applies an individual cap only when
        /// this list has an entry at the type's index, and GetBlockLimit falls back to these values
        /// when GameDataManager item data is unavailable.
        /// </summary>
        [SerializeField]
        private List<int> blockLimits = null;
        /// <summary>
        /// Cap on the summed Cost of all blocks; Start overwrites any serialized value with the
        /// GameDataManager standard limit.
        /// </summary>
        [SerializeField]
        private int totalBlockLimit;

        [SerializeField]
        private CSSoundManager.Sounds smallCollapseSound;
        [SerializeField]
        private CSSoundManager.Sounds largeCollapseSound;

        // Description of the building, holds the block id
        private int[,] grid;
        // Dictionary for fast lookup using block id
        private Dictionary<int, GridBlock> blocks;

        /// <summary>
        /// Static slot shared by every instance; the setter stores whatever it is given, including
        /// null, with no checks.
        /// </summary>
        public static GridBuilding PlayerBuilding
        {
            get
            {
                return playerBuilding;
            }
            set
            {
                playerBuilding = value;
            }
        }

        public static GridBuilding EnemyBuilding { 
            get
            {
                return enemyBuilding;
            }
            set
            {
                enemyBuilding = value;
            }
        }

        /// <summary>
        /// Builds an 18-by-12 layout of 216 "-1" entries joined by commas. The comma is skipped
        /// only after the final cell (y 11, x 17), so the string has no trailing comma.
        /// </summary>
        public static string EmptyBuildingString
        {
            get
            {
                string emptyString = string.Empty;

                for (int y = 0; y < 12; y++)
                {
                    for (int x = 0; x < 18; x++)
                    {
                        emptyString += "-1";

                        if (y < 11 || x < 17)
                        {
                            emptyString += ',';
                        }
                    }
                }

                return emptyString;
            }
        }

        /// <summary>
        /// Returns a new IntVector2 on each call, so changing the result does not resize the
        /// building.
        /// </summary>
        public IntVector2 Dimensions
        {
            get
            {
                return new IntVector2(width, height);
            }
        }

        /// <summary>
        /// Zero, negative and unchanged values are ignored, so the width can never drop to zero;
        /// any other value resizes grid and fires the dimension event.
        /// </summary>
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                if (value != width && value > 0)
                {
                    SetWidth(value);
                }
            }
        }


        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                if (value != height && value > 0)
                {
                    SetHeight(value);
                }
            }
        }
      
        /// <summary>
        /// Returns the live dictionary rather than a copy, so a caller that edits it bypasses grid
        /// and the events that PlaceBlock and RemoveBlock fire.
        /// </summary>
        public Dictionary<int, NGridBlocks.GridBlock> Blocks
        {
            get
            {
                return blocks;
            }
        }

        public int TotalBlockLimit
        {
            get
            {
                return totalBlockLimit;
            }
        }

        /// <summary>
        /// Creates the lookup structures, which is why every method that reads grid or blocks
        /// depends on Start having run. The limit is read from GameDataManager at this point, not
        /// from the inspector.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            totalBlockLimit = GameDataManager.Instance().standardBuildingLimit;
            blocks = new Dictionary<int, GridBlock>();

            // Initialize all grid positions to -1
            grid = new int[width, height];
            // -1 means empty throughout the class; the array default of 0 would otherwise read as
            // block id 0.
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    grid[x, y] = -1;
                }
            }
        }

        /// <summary>
        /// Copies the overlap of the old and new sizes into a fresh array. Returning while grid is
        /// null lets the setters run before Start and just store the size.
        /// </summary>
        private void OnGridResize()
        {
            if (grid == null)
            {
                return;
            }

            // increase / decrease size
            int[,] newGrid = new int[width, height];

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // New cells beyond the old bounds start empty. Cells beyond the new bounds are
                    // dropped from grid, but the blocks dictionary is not touched.
                    if (x >= grid.GetLength(0) || y >= grid.GetLength(1))
                    {
                        newGrid[x, y] = -1;
                    }
                    else
                    {
                        newGrid[x, y] = grid[x, y];
                    }
                }
            }

            grid = newGrid;
        }

        /// <summary>
        /// Pure bounds test for a rectangle whose lower-left corner is (x, y); it ignores what
        /// already occupies the cells.
        /// </summary>
        private bool DoesFit(IntVector2 attemptSize, int x, int y)
        {
            Util.Assert(attemptSize.X > 0, "Trying to fit something in a tower that has a 0 or negative width");
            Util.Assert(attemptSize.Y > 0, "Trying to fit something in a tower that has a 0 or negative height");

            // Worked example: with height 12, a block 2 tall fits at y 10 (10 + 2 = 12) but not at
            // y 11 (13 > 12). The x check works the same way against width.
            if (y < 0 || y + attemptSize.Y > height)
            {
                return false;
            }

            if (x < 0 || x + attemptSize.X > width)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Clears every block that overlaps the rectangle so a new block can take its cells. The
        /// assert only reports a misfit; the loop still runs.
        /// </summary>
        private void RemoveUnderlyingBlocks(IntVector2 removalArea, int x, int y)
        {
            Util.Assert(DoesFit(removalArea, x, y), "Trying to remove blocks from an invalid area of a tower");

            for (int i = x; i < x + removalArea.X; i++)
            {
                for (int j = y; j < y + removalArea.Y; j++)
                {
                    // Empty cells pass -1, which RemoveBlock rejects at once. A block covering
                    // several cells is removed on its first cell, so later cells no longer hold
                    // its id. Each successful removal recomputes connectivity and merges.
                    RemoveBlock(grid[i, j]);
                }
            }
        }

        /// <summary>
        /// Stores the size, resizes grid, then fires ChangeBuildingDimensionsMessage with the new
        /// width and the current height on this object's event system, if it has one.
        /// </summary>
        private void SetWidth(int width)
        {
            this.width = width;
            OnGridResize();

            // Fire tower has changed size event to get the new size to update gizmos
            NEventSystem.EventSystem eventSystem = gameObject.GetComponent<NEventSystem.EventSystem>();
            if (eventSystem)
            {
                eventSystem.Fire(gameObject, new ChangeBuildingDimensionsMessage(width, height));
            }
        }

        private void SetHeight(int height)
        {
            this.height = height;
            OnGridResize();

            // Fire tower has changed size event to get the new size to update gizmos
            NEventSystem.EventSystem eventSystem = gameObject.GetComponent<NEventSystem.EventSystem>();
            if (eventSystem)
            {
                eventSystem.Fire(gameObject, new ChangeBuildingDimensionsMessage(width, height));
            }
        }

        /// <summary>
        /// Deactivates the GameObject but leaves its id in grid and blocks. RecurseConnect stops
        /// spreading at inactive blocks, so blocks held up only through this one become
        /// disconnected in the recompute.
        /// </summary>
        private void DestroyBlock(GameObject destroyedBlock)
        {
            destroyedBlock.SetActive(false);
            CalculateDisconnectedBlocks();
        }

        /// <summary>
        /// DESTROY_BLOCK handler; the sender must be the block's GameObject, because the cast
        /// throws on any other type.
        /// </summary>
        private void OnDestroyBlock(object sender, NEventSystem.EventMessage message)
        {
            DestroyBlock((GameObject) sender);
        }

        /// <summary>
        /// Resets every block with a BlockConnection to disconnected, so the flood fill that
        /// follows only has to mark blocks that are connected.
        /// </summary>
        private void DisconnectAllBlocks()
        {
            foreach (KeyValuePair<int, GridBlock> entry in blocks)
            {
                NBlockConnection.BlockConnection connection = entry.Value.GetComponent<NBlockConnection.BlockConnection>();
                if (connection)
                {
                    connection.IsConnected = false;
                }
            }
        }

        /// <summary>
        /// Depth-first flood fill over grid cells. Cells are visited one at a time, so a multi-cell
        /// block is reached once for each cell it covers. Recursion depth can reach width * height.
        /// </summary>
        private void RecurseConnect(int x, int y, bool[,] visited)
        {
            if (x < 0 || x >= visited.GetLength(0) || y < 0 || y >= visited.GetLength(1))
            {
                return;
            }

            if (visited[x, y])
            {
                return;
            }

            GridBlock block = GetBlock(x, y);
            if (block == null)
            {
                return;
            }

            NBlockConnection.BlockConnection connection = block.GetComponent<NBlockConnection.BlockConnection>();
            if (connection)
            {
                // The block is marked connected before the active check, so an inactive block next
                // to a connected one is flagged connected but does not pass the connection on.
                connection.IsConnected = true;
            }

            if (!block.gameObject.activeSelf)
            {
                return;
            }

            // Only active cells are marked visited, so an inactive cell may be entered again from
            // another neighbour; the ones that carry the fill are recorded only once.
            visited[x, y] = true;

            // Four-way adjacency only: diagonal neighbours do not connect.
            RecurseConnect(x - 1, y, visited);
            RecurseConnect(x + 1, y, visited);
            RecurseConnect(x, y - 1, visited);
            RecurseConnect(x, y + 1, visited);
        }

        /// <summary>
        /// CheckPattern accepts only blocks whose PatternStyle is -1, so MergeBlocks calls Clear on
        /// every MergeableBlock before it rescans.
        /// </summary>
        private void ClearBlockPatterns()
        {
            foreach (KeyValuePair<int, GridBlock> entry in blocks)
            {
                GridBlock block = entry.Value;
                NMergeableBlock.MergeableBlock mergeableBlock = block.GetComponent<NMergeableBlock.MergeableBlock>();
                if (mergeableBlock)
                {
                    mergeableBlock.Clear();
                }
            }
        }

        /// <summary>
        /// Tests whether the pattern fits with its origin at (x, y). Each non-don't-care slot must
        /// hold a block of one shared type that BlockType.CanMerge accepts and that has a
        /// MergeableBlock whose PatternStyle is still -1. Any failure ends the test at once.
        /// </summary>
        private bool CheckPattern(int x, int y, int patternIndex)
        {
            // The starting value is a placeholder; isPatternSet stays false until the first real
            // block fixes the type.
            EBlockType patternType = EBlockType.ARCHER;
            bool isPatternSet = false;

            int[,] pattern = blockPatterns[patternIndex];
            // The first array index runs along x and the second along y. For pattern 0,
            // {{0,2},{1,3}} gives style 0 at (x,y), 2 at (x,y+1), 1 at (x+1,y) and 3 at (x+1,y+1).
            // Pattern 1, {{4,5}}, is one column: 4 at (x,y) and 5 at (x,y+1).
            for (int j = 0; j < pattern.GetLength(1); j++)
            {
                for (int i = 0; i < pattern.GetLength(0); i++)
                {
                    if (pattern[i,j] == -1)
                    {
                        // dont care
                        continue;
                    }

                    GridBlock block = GetBlock(x + i, y + j);

                    // Block is null so I can shortcut this process
                    if (block == null)
                    {
                        return false;
                    }

                    // Make sure the pattern type set is the same
                    if (isPatternSet && block.BlockType != patternType)
                    {
                        return false;
                    }

                    // Make sure the blocks can merge
                    if (!BlockType.CanMerge(block.BlockType))
                    {
                        return false;
                    }

                    // Check the mergeable block in this slot to see if it is active
                    NMergeableBlock.MergeableBlock mergeableBlock = block.GetComponent<NMergeableBlock.MergeableBlock>();
                    // A style other than -1 means an earlier match already claimed this block, so
                    // two patterns can never share a block within one MergeBlocks pass.
                    if (mergeableBlock == null || mergeableBlock.PatternStyle != -1)
                    {
                        return false;
                    }

                    // If we havent fixed a pattern type, lets use the first block seen here
                    if (!isPatternSet)
                    {
                        isPatternSet = true;
                        patternType = block.BlockType;
                    }
                }
            }

            // If we made it this far, all the types matched and
            // there are no active special blocks in these slots
            return true;
        }

        /// <summary>
        /// Applies a pattern that CheckPattern has accepted. Each slot's block gets that slot's
        /// style, and then every block in the match is linked to all the others.
        /// </summary>
        private void SetPattern(int x, int y, int patternIndex)
        {
            int[,] pattern = blockPatterns[patternIndex];

            List<NMergeableBlock.MergeableBlock> mergeableBlocks = new List<NMergeableBlock.MergeableBlock>();

            // Collect all the mergeable components and set their pattern styles
            for (int j = 0; j < pattern.GetLength(1); j++)
            {
                for (int i = 0; i < pattern.GetLength(0); i++)
                {
                    if (pattern[i, j] == -1)
                    {
                        // dont care
                        continue;
                    }

                    // Block cant be null due to previous validation
                    GridBlock block = GetBlock(x + i, y + j);
                    if (block == null)
                    {
                        return;
                    }

                    NMergeableBlock.MergeableBlock mergeableBlock = block.GetComponent<NMergeableBlock.MergeableBlock>();

                    // The style is the number in the pattern slot, such as 0 to 3 for the 2x2
                    // shape. That is what makes the block non-mergeable for later checks in the
                    // same pass.
                    mergeableBlock.PatternStyle = pattern[i, j];

                    mergeableBlocks.Add(mergeableBlock);
                }
            }

            // Add all the companions for the given pattern
            for (int i = 0; i < mergeableBlocks.Count; i++)
            {
                for (int j = 0; j < mergeableBlocks.Count; j++)
                {
                    if (i == j)
                    {
                        continue;
                    }

                    // Every ordered pair is linked, so n blocks give n * (n - 1) AddCompanion
                    // calls; the 2x2 pattern makes 12.
                    mergeableBlocks[i].AddCompanion(mergeableBlocks[j]);
                }
            }
        }

        /// <summary>
        /// Tries the patterns in array order and applies the first that fits, so an earlier entry
        /// in blockPatterns takes precedence at the same origin. Returns the pattern index, or -1
        /// when none fits.
        /// </summary>
        private int CheckPatterns(int x, int y)
        {
            for (int i = 0; i < blockPatterns.Length; i++)
            {
                if (CheckPattern(x, y, i))
                {
                    SetPattern(x, y, i);
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Registers the DESTROY_BLOCK and COPY_BUILDING handlers on this object's event system, if
        /// it has one.
        /// </summary>
        protected override void Listen()
        {
            NEventSystem.EventSystem eventSystem = gameObject.GetComponent<NEventSystem.EventSystem>();
            if (eventSystem)
            {
                eventSystem.Listen(NEventSystem.EEventType.DESTROY_BLOCK, new NEventSystem.ListenerDelegate(OnDestroyBlock));
                eventSystem.Listen(NEventSystem.EEventType.COPY_BUILDING, new NEventSystem.ListenerDelegate(OnCopyBuilding));
            }
        }

        /// <summary>
        /// Builds fresh delegates for the same methods. C# delegates for the same method and target
        /// compare equal, which is what lets them match the ones registered in Listen.
        /// </summary>
        protected override void StopListening()
        {
            NEventSystem.EventSystem eventSystem = gameObject.GetComponent<NEventSystem.EventSystem>();
            if (eventSystem)
            {
                eventSystem.StopListening(NEventSystem.EEventType.DESTROY_BLOCK, new NEventSystem.ListenerDelegate(OnDestroyBlock));
                eventSystem.StopListening(NEventSystem.EEventType.COPY_BUILDING, new NEventSystem.ListenerDelegate(OnCopyBuilding));
            }
        }

        /// <summary>
        /// Order matters: bounds check, optional limit checks, clearing of overlapped blocks,
        /// writing the id into every covered cell, registering the id, events, connectivity, and
        /// finally merges. A rejection returns before anything changes. With validate false only
        /// the bounds check applies.
        /// </summary>
        public EBlockPlaceStatus PlaceBlock(GridBlock block, int x, int y, bool validate)
        {
			if (!DoesFit(block.Dimensions, x, y))
			{
				return EBlockPlaceStatus.DOESNT_FIT;
			}

			if(validate)
            {
                // Counts every block of this type in blocks, including inactive ones. Worked
                // example: with a limit of 3 and 3 already present, 3 <= 3 and placement is
                // refused.
                int currentQtyOfBlock = GetBlockCount(block.BlockType);
                if (blockLimits != null
                    && blockLimits.Count > (int)block.BlockType 
                    && GetBlockLimit(block.BlockType) <= currentQtyOfBlock)
                {
                    return EBlockPlaceStatus.EXCEEDS_INDIVIDUAL_BLOCK_LIMIT;
                }

                // code for crafting
                if (GameDataManager.Instance() != null 
                      && GameDataManager.Instance().placeableItemsDictionary != null
                      && GetComponent<RemoteBuilding>() == null)
                {
                    // Buildings that carry a RemoteBuilding component skip the cost and inventory
                    // checks. The dictionary indexer throws if the block type has no item entry.
                    PlaceableItems currentItemPlaceableType = GameDataManager.BlockTypeToPlaceableItems(block.BlockType);

                    int amtInInventory;

                    // For craftable items the inventory count is compared against blocks already
                    // placed; -1 switches that comparison off but keeps the total cost check
                    // below.
                    bool checkInventory = GameDataManager.Instance().placeableItemsDictionary[currentItemPlaceableType].isCraftable;
                    
                    if (checkInventory)
                    {
                        amtInInventory = NNetworkAccount.NetworkAccount.Instance.GetCurrentQtyOfPlaceableItem(currentItemPlaceableType);
                    }
                    else
                    {
                        // we don't want to check inventory levels but we still want to check the global placement limit
                        // if the block is not cost-able
                        amtInInventory = -1;
                    }

                    // Worked example: existing cost 40 plus a new block costing 15 gives 55, which
                    // exceeds a limit of 50. A total exactly equal to the limit is allowed.
                    int currentCost = GetBlocksCost() + block.Cost;

                    if (currentCost > totalBlockLimit)
                    {
                        return EBlockPlaceStatus.EXCEEDS_TOTAL_BLOCK_LIMIT;    
                    }

                    else if (amtInInventory != -1 && amtInInventory <= currentQtyOfBlock)
                    {
                        // if we are at our limit, we don't want to add more blocks        
                        return EBlockPlaceStatus.OUT_OF_CRAFTED_BLOCKS;
                    }
                }
            }

			// if the block doesn't fit where we are trying to place it
			// then we need to remove all the blocks underlying the
			// new block and mark those blocks as inactive for rendering
			RemoveUnderlyingBlocks(block.Dimensions, x, y);

            // set the grid to contain the reference to the block id
            for (int xIndex = x; xIndex < x + block.Dimensions.X; xIndex++)
			{
				// Every cell in the block's footprint holds the same id, which is how lookups at
				// any covered cell find the block and how RemoveBlock finds all its cells.
				for (int yIndex = y; yIndex < y + block.Dimensions.Y; yIndex++)
				{
                    grid[xIndex, yIndex] = block.BlockId;
				}
			}


            // Dictionary.Add throws if the id is already registered, so each block instance must
            // have a distinct BlockId.
            blocks.Add(block.BlockId, block);

            // Fire Place Block Event

            NEventSystem.EventSystem eventSystem = GetComponent<NEventSystem.EventSystem>();
            if (eventSystem)
            {
                eventSystem.Fire(gameObject, new PlaceBlockMessage(x, y, block));
            }

            // The global fire is unconditional, while the local one needs an EventSystem on this
            // object.
            NEventSystem.EventSystem.GlobalFire(gameObject, new PlaceBlockMessage(x, y, block));

            // Connectivity is recomputed before merges; both read the grid just written.
            CalculateDisconnectedBlocks();

            MergeBlocks();

            return EBlockPlaceStatus.SUCCESS;
		}

        /// <summary>
        /// Clears every cell holding the id and removes it from blocks. It returns false for -1 or
        /// for an id not found in grid, and in that case changes nothing and fires nothing.
        /// </summary>
        public bool RemoveBlock(int blockId)
        {
            if (blockId == -1)
            {
                return false;
            }

            int x = 0;
            int y = 0;
            bool found = false;

            // clear every grid slot that holds the block id
            for (int xIndex = 0; xIndex < width; xIndex++)
            {
                for (int yIndex = 0; yIndex < height; yIndex++)
                {
                    if (grid[xIndex, yIndex] == blockId)
                    {
                        // The x-major scan finds the smallest x first and then the smallest y, so
                        // the reported position is the block's lower-left cell.
                        if (!found)
                        {
                            x = xIndex;
                            y = yIndex;

                            found = true;
                        }

                        grid[xIndex, yIndex] = -1;
                    }
                }
            }

            if (!found)
            {
                return false;
            }

            // Reached only after at least one cell matched, so grid and blocks are updated
            // together.
            GridBlock.RemoveBlock(blockId);
            blocks.Remove(blockId);

            // Fire Remove Block Event
            NEventSystem.EventSystem eventSystem = GetComponent<NEventSystem.EventSystem>();
            if (eventSystem && found)
            {
                eventSystem.Fire(gameObject, new RemoveBlockMessage(x, y));
            }

            NEventSystem.EventSystem.GlobalFire(gameObject, new RemoveBlockMessage(x, y));
            
            CalculateDisconnectedBlocks();

            MergeBlocks();

            return true;
        }

        /// <summary>
        /// Out-of-range coordinates return false before grid is indexed; an empty cell returns
        /// false through the -1 check in the id overload.
        /// </summary>
        public bool RemoveBlock(int x, int y)
        {
            if (x < 0 || x >= width || y < 0 || y >= height)
            {
                return false;
            }

            int blockId = grid[x, y];

            return RemoveBlock(blockId);
        }

        /// <summary>
        /// Returns -1 for coordinates outside width and height. Any exception from the array
        /// access, such as grid still being null before Start, is logged and also returned as -1.
        /// </summary>
        public int GetBlockId(int x, int y)
        {
            if (x < 0 || x >= width || y < 0 || y >= height)
            {
                return -1;
            }
            try { return grid[x, y]; }
            catch { Debug.LogError("Could not find BLOCK ID!!!"); return -1; }
        }

        /// <summary>
        /// Returns null for empty or out-of-range cells. An id present in grid but missing from
        /// blocks makes the indexer throw KeyNotFoundException.
        /// </summary>
        public GridBlock GetBlock(int x, int y)
        {
            int id = GetBlockId(x, y);
            if (id >= 0)
            {
                return blocks[id];
            }

            return null;
        }

        public GridBlock GetBlock(IntVector2 gridPosition)
        {
            return GetBlock(gridPosition.X, gridPosition.Y);
        }

        /// <summary>
        /// Plain dictionary lookup by id; an unknown id throws KeyNotFoundException.
        /// </summary>
        public GridBlock GetBlock(int id)
        {
            return blocks[id];
        }

        /// <summary>
        /// Public form of the bounds test that takes the block's own dimensions.
        /// </summary>
        public bool DoesFit(GridBlock block, int x, int y)
        {
            if (x < 0 || y < 0)
            {
                return false;
            }

            return DoesFit(block.Dimensions, x, y);
        }

        /// <summary>
        /// Each block appears once, as (type, id) at its first cell in the x-major scan, which is
        /// its lowest-x, lowest-y cell. All of its other cells read (-1, -1). Worked example: a 2x2
        /// block with id 7 and type 3 at (4,0) gives (3,7) at (4,0) and (-1,-1) at (4,1), (5,0) and
        /// (5,1).
        /// </summary>
        public IntVector2[,] GetTypeIdGrid()
        {
            IntVector2[,] typeIdGrid = new IntVector2[width, height];
            HashSet<int> seen = new HashSet<int>();

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    int id = grid[i, j];

                    if (id == -1)
                    {
                        typeIdGrid[i, j] = new IntVector2(-1, -1);
                    }
                    // This block has been checked
                    else if (seen.Contains(id))
                    {
                        typeIdGrid[i, j] = new IntVector2(-1, -1);
                    }
                    else
                    {
                        seen.Add(id);

                        GridBlock block = blocks[id];

                        typeIdGrid[i, j] = new IntVector2((int)block.BlockType, block.BlockId);
                    }
                }
            }

            return typeIdGrid;
        }

        /// <summary>
        /// Rebuilds the layout from a grid in GetTypeIdGrid's format and records in idConversion
        /// which new block id replaced each old id. It returns false if BlockCreator is absent or
        /// any block fails to be created, but it keeps creating the rest after a failure.
        /// </summary>
        public bool Set(IntVector2[,] typeIdGrid, ref Dictionary<int, int> idConversion, bool validate)
        {
            bool success = true;

            // Get block creator
            BlockCreator blockCreator = GetComponent<BlockCreator>();
            if (!blockCreator)
            {
                return false;
            }

            // Clear the grid

            for (int x = 0; x < grid.GetLength(0); x++)
            {
                for (int y = 0; y < grid.GetLength(1); y++)
                {
                    if (grid[x, y] != -1)
                    {
                        // Each removal recomputes connectivity and merges, so clearing costs one
                        // full recompute per block.
                        RemoveBlock(x, y);
                    }
                }
            }

            // The setters ignore zero sizes, so an empty typeIdGrid leaves the previous dimensions
            // in place.
            Width = typeIdGrid.GetLength(0);
            Height = typeIdGrid.GetLength(1);

            // Set the grid
            for (int x = 0; x < typeIdGrid.GetLength(0); x++)
            {
                for (int y = 0; y < typeIdGrid.GetLength(1); y++)
                {
                    int blockTypeId = typeIdGrid[x, y].X;

                    if (blockTypeId != -1)
                    {
                        GridBlock block = blockCreator.CreateBlock(x, y, blockTypeId, validate);
                        
                        if (block == null)
                        {
                            success = false;
                        }
                        else
                        {
                            // The indexer adds or overwrites, so an old id already in the map is
                            // replaced rather than throwing.
                            idConversion[typeIdGrid[x, y].Y] = block.BlockId;

                            NEventSystem.EventSystem eventSystem = block.GetComponent<NEventSystem.EventSystem>();
                            if (eventSystem)
                            {
                                // The remote id is the source building's block id offset by 1000.
                                eventSystem.RemoteId = typeIdGrid[x, y].Y + 1000;
                            }
                        }

                        
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Same rebuild as the overload above, without the id map or any success result.
        /// </summary>
        public void Set(IntVector2[,] typeIdGrid, bool validate)
        {
            // Get block creator
            BlockCreator blockCreator = GetComponent<BlockCreator>();
            if (!blockCreator)
            {
                return;
            }

            // Clear the grid

            for (int x = 0; x < grid.GetLength(0); x++)
            {
                for (int y = 0; y < grid.GetLength(1); y++)
                {
                    if (grid[x, y] != -1)
                    {
                        RemoveBlock(x, y);
                    }
                }
            }

            Width = typeIdGrid.GetLength(0);
            Height = typeIdGrid.GetLength(1);

            // Set the grid
            for (int x = 0; x < typeIdGrid.GetLength(0); x++)
            {
                for (int y = 0; y < typeIdGrid.GetLength(1); y++)
                {
                    int blockTypeId = typeIdGrid[x, y].X;

                    if (blockTypeId != -1)
                    {
                        blockCreator.CreateBlock(x, y, blockTypeId, validate);
                    }
                }
            }
        }

        // Space is relative to a worldspace position
        public List<RectangleEntity> GetCollisionRectangles(Transform targetSpace)
        {
            // Rectangles hold block ids; extra colliders from a CollisionGroup are appended with
            // id -2.
            List<RectangleEntity> collisionRectangles = new List<RectangleEntity>();

            foreach (GridBlock block in blocks.Values)
            {
                // If the block doesnt exist, isnt active, is on its way out, or doesnt have a collider
                if (block == null || !block.gameObject.activeSelf || block.destroyBlockComp || block.BlockType == EBlockType.ARCHER)
                {
                    continue;
                }

                // parent.TransformPoint turns the local position into a world position, and
                // targetSpace.InverseTransformPoint then expresses it in targetSpace's local
                // coordinates.
                Vector3 localPosition = block.gameObject.transform.localPosition;
                Transform directParent = block.gameObject.transform.parent;

                Vector3 parentSpacePosition = directParent.TransformPoint(localPosition);

                Vector3 worldSpacePosition = targetSpace.InverseTransformPoint(parentSpacePosition);

                // Edges are centre plus or minus half of size. Worked example: centre (2,3) with
                // size (1,2) gives top 4, left 1.5, bottom 2, right 2.5.
                float top = worldSpacePosition.y + block.size.y / 2;
                float left = worldSpacePosition.x - block.size.x / 2;
                float bottom = worldSpacePosition.y - block.size.y / 2;
                float right = worldSpacePosition.x + block.size.x / 2;

                RectangleEntity blockRect = new RectangleEntity(block.BlockId, top, left, bottom, right);

                collisionRectangles.Add(blockRect);
            }

            NCollisionGroup.CollisionGroup collisionGroup = GetComponent<NCollisionGroup.CollisionGroup>();
            if (collisionGroup)
            {
                // Same conversion for each BoxCollider2D, using the collider's transform and its
                // size.
                for (int i = 0; i < collisionGroup.Colliders.Count; i++)
                {
                    BoxCollider2D collider = collisionGroup.Colliders[i];

                    Vector3 parentSpacePosition = collider.transform.parent.TransformPoint(collider.transform.localPosition);
                    Vector3 worldSpacePosition = targetSpace.InverseTransformPoint(parentSpacePosition);

                    float top = worldSpacePosition.y + collider.size.y / 2;
                    float left = worldSpacePosition.x - collider.size.x / 2;
                    float bottom = worldSpacePosition.y - collider.size.y / 2;
                    float right = worldSpacePosition.x + collider.size.x / 2;

                    RectangleEntity blockRect = new RectangleEntity(-2, top, left, bottom, right);

                    collisionRectangles.Add(blockRect);
                }
            }

            return collisionRectangles;
        }

        /// <summary>
        /// Loads copyString into the first GridBuilding on this GameObject. When that component is
        /// this one, the method ends right after loading; the copy code below runs only when
        /// another GridBuilding sits first on the object.
        /// </summary>
        public void OnCopyBuildingTutorial(string copyString, NEventSystem.EventMessage message)
        {
            Debug.LogError(copyString);
            GridBuilding originalGridBuilding = GetComponent<GridBuilding>();
            originalGridBuilding.FromString(copyString, false);

            if (originalGridBuilding == this)
            {
                return;
            }

            if (originalGridBuilding)
            {
                // Get block creator
                BlockCreator blockCreator = GetComponent<BlockCreator>();
                if (!blockCreator)
                {
                    return;
                }

                // Clear the grid
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        if (grid[x, y] != -1)
                        {
                            blockCreator.DestroyBlock(x, y);
                        }

                        grid[x, y] = -1;
                    }
                }

                Width = originalGridBuilding.grid.GetLength(0);
                Height = originalGridBuilding.grid.GetLength(1);

                // Set the grid
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        if (grid[x, y] != -1)
                        {
                            // Block has already been placed in this location
                            continue;
                        }

                        if (originalGridBuilding.grid[x,y] != -1)
                        {
                            GridBlock block = GridBlock.GetBlock(originalGridBuilding.grid[x, y]);
                            EBlockType type = block.BlockType;

                            blockCreator.CreateBlock(x, y, (int)type, false);
                        }
                    }
                }
                SetCoreDisguise(originalGridBuilding.GetCoreDisguise());
            }
            else
            {
                Debug.LogError("originalGridBuilding is null");
            }
        }

        /// <summary>
        /// COPY_BUILDING handler. Unless the tutorial step is recorded as done and debug play is
        /// off, it loads the saved tutorial tower string instead. Otherwise it rebuilds this
        /// building from the sender's GridBuilding and copies that building's core disguise.
        /// </summary>
        public void OnCopyBuilding(object sender, NEventSystem.EventMessage message)
        {
            GameObject senderObject = (GameObject)sender;
            GridBuilding sourceBuilding = senderObject.GetComponent<GridBuilding>();
            // PlayerPrefs returns 0 when the key is missing, so a fresh install takes the tutorial
            // branch.
            if (PlayerPrefs.GetInt("TutorialPlayStepDone", 0) != 1 || TutorialManager.Instance.playDebugMode)
            {
                FromString(PlayerPrefs.GetString("TutorialOppTower"), false);
                return;
            }
            if (sourceBuilding)
            {
                // Get block creator
                BlockCreator blockCreator = GetComponent<BlockCreator>();
                if (!blockCreator)
                {
                    return;
                }

                // Clear the grid
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        // Cells are reset to -1 directly here rather than through RemoveBlock, so
                        // no RemoveBlock events or recomputes run during the clear.
                        if (grid[x, y] != -1)
                        {
                            blockCreator.DestroyBlock(x, y);
                        }

                        grid[x, y] = -1;
                    }
                }

                // The setters ignore unchanged or non-positive sizes, so copying a building of
                // equal size keeps the same arrays.
                Width = sourceBuilding.grid.GetLength(0);
                Height = sourceBuilding.grid.GetLength(1);
                
                // Set the grid
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        // Skips cells that are no longer empty, for example cells CreateBlock has
                        // already filled for a multi-cell block placed earlier in this pass.
                        if (grid[x, y] != -1)
                        {
                            // Block has already been placed in this location
                            continue;
                        }

                        if (sourceBuilding.grid[x,y] != -1)
                        {
                            GridBlock block = GridBlock.GetBlock(sourceBuilding.grid[x, y]);
                            EBlockType type = block.BlockType;

                            blockCreator.CreateBlock(x, y, (int)type, false);
                        }
                    }
                }
                // The disguise index is copied after the blocks exist, because SetCoreDisguise
                // does nothing without a core.
                SetCoreDisguise(sourceBuilding.GetCoreDisguise());
            }
        }

        /// <summary>
        /// Counts every registered block, active or not.
        /// </summary>
        public int GetBlockCount()
        {
            return blocks.Count;
        }

        /// <summary>
        /// Linear scan over all registered blocks, including inactive ones.
        /// </summary>
        public int GetBlockCount(EBlockType blockType)
        {
            int numBlocksOfType = 0;

            foreach (KeyValuePair<int, GridBlock> entry in blocks)
            {
                if (entry.Value.BlockType == blockType)
                {
                    numBlocksOfType++;
                }
            }

            return numBlocksOfType;
        }

        /// <summary>
        /// Sums Cost over every registered block, so deactivated blocks still count toward the
        /// total limit in PlaceBlock.
        /// </summary>
        public int GetBlocksCost()
        {
            int blocksCost = 0;

            foreach (KeyValuePair<int, GridBlock> entry in blocks)
            {
                blocksCost += entry.Value.Cost;
            }

            return blocksCost;
        }

		/// <summary>
		/// The GameDataManager item data takes precedence. The serialized list is used only when
		/// that data is absent and the list has an entry for the type. Otherwise the result is -1.
		/// </summary>
		public int GetBlockLimit(EBlockType blockType)
		{
			if(GameDataManager.Instance() != null 
              && GameDataManager.Instance().placeableItemsDictionary != null)
			{
				return GameDataManager.Instance().placeableItemsDictionary[GameDataManager.BlockTypeToPlaceableItems(blockType)].placementLimit;
			}
			else if (blockLimits != null
				&& blockLimits.Count > (int)blockType)
			{
				return blockLimits[(int)blockType];
			}

			return -1;
		}

        /// <summary>
        /// Returns an empty list before Start, when blocks is still null; otherwise it returns a
        /// new list of matches.
        /// </summary>
        public List<GridBlock> GetBlocksByType(EBlockType blockType)
        {
            if (blocks == null)
            {
                return new List<GridBlock>();
            }

            List<GridBlock> blocksList = new List<GridBlock>();
            
            foreach (GridBlock block in blocks.Values)
            {
                if (block.BlockType == blockType)
                {
                    blocksList.Add(block);
                }
            }

            return blocksList;
        }

        public List<GridBlock> GetBlocksByCategory(EBlockCategory blockCategory)
        {
            if (blocks == null)
            {
                return new List<GridBlock>();
            }

            List<GridBlock> blocksList = new List<GridBlock>();

            foreach (GridBlock block in blocks.Values)
            {
                if (block.BlockCategory == blockCategory)
                {
                    blocksList.Add(block);
                }
            }

            return blocksList;
        }

        /// <summary>
        /// Keeps only blocks whose GameObject is active; unlike the by-type variant, it does not
        /// exclude blocks that carry a Rigidbody2D.
        /// </summary>
        public List<GridBlock> GetActiveBlocksByCategory(EBlockCategory blockCategory)
        {
            List<GridBlock> blocks = GetBlocksByCategory(blockCategory);

            if (blocks == null)
            {
                return null;
            }

            List<GridBlock> activeBlocks = new List<GridBlock>();

            for (int i = 0; i < blocks.Count; i++)
            {
                if (blocks[i].gameObject.activeSelf)
                {
                    activeBlocks.Add(blocks[i]);
                }
            }

            return activeBlocks;
        }

        /// <summary>
        /// A block counts as standing only if it is active and has no Rigidbody2D;
        /// GetDestroyedBlocksByType returns exactly the complement of this test.
        /// </summary>
        public List<GridBlock> GetActiveBlocksByType(EBlockType blockType)
        {
            List<GridBlock> blocks = GetBlocksByType(blockType);

            if (blocks == null)
            {
                return null;
            }

            List<GridBlock> activeBlocks = new List<GridBlock>();             

            for (int i = 0; i < blocks.Count; i++)
            {
                GridBlock block = blocks[i];

                if (block.gameObject.activeSelf && block.GetComponent<Rigidbody2D>() == null)
                {
                    activeBlocks.Add(block);
                }
            }

            return activeBlocks;
        }

        /// <summary>
        /// Same standing test as GetActiveBlocksByType, applied to the block at one cell; null
        /// otherwise.
        /// </summary>
        public GridBlock GetActiveBlock(int x, int y)
        {
            int id = GetBlockId(x, y);
            if (id >= 0)
            {
                GridBlock block = blocks[id];

                if (block != null && block.gameObject.activeSelf && !block.GetComponent<Rigidbody2D>())
                {
                    return block;
                }
            }

            return null;
        }

        /// <summary>
        /// Inactive blocks and blocks with a Rigidbody2D are both treated as destroyed.
        /// </summary>
        public List<GridBlock> GetDestroyedBlocksByType(EBlockType blockType)
        {
            List<GridBlock> blocks = GetBlocksByType(blockType);

            if (blocks == null)
            {
                return null;
            }

            List<GridBlock> destroyedBlocks = new List<GridBlock>();

            for (int i = 0; i < blocks.Count; i++)
            {
                GridBlock block = blocks[i];

                if (!block.gameObject.activeSelf || block.GetComponent<Rigidbody2D>() != null)
                {
                    destroyedBlocks.Add(block);
                }
            }

            return destroyedBlocks;
        }

		/// <summary>
		/// Marks all blocks disconnected, then floods from every active block in row 0, which
		/// counts as the ground. Anything the fill cannot reach stays disconnected for
		/// GetDisconnectedBlocks and CollapseDisconnectedBlocks.
		/// </summary>
		public void CalculateDisconnectedBlocks()
		{
			DisconnectAllBlocks();

			bool[,] visited = new bool[width, height];

			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					visited[x, y] = false;
				}
			}

			// Each ground block is handled by its own iteration, so blocks in row 0 do not need
			// the fill to reach one another.
			for (int x = 0; x < grid.GetLength(0); x++)
			{
			    GridBlock block = GetBlock(x, 0);

                if (block == null || !block.gameObject.activeSelf)
                {
                    continue;
                }

                NBlockConnection.BlockConnection connection = block.GetComponent<NBlockConnection.BlockConnection>();
                if (connection)
                {
                    connection.IsConnected = true;
                }

                // The seed cell is marked visited before the fill starts one row up, so the fill
                // returns at once if it steps back down onto it.
                visited[x, 0] = true;
                RecurseConnect(x, 1, visited);
            }

			visited = null;
        }

        /// <summary>
        /// Blocks already being destroyed, inactive blocks and blocks without a BlockConnection
        /// component are never reported.
        /// </summary>
        public List<GridBlock> GetDisconnectedBlocks()
        {
            List<GridBlock> disconnectedBlocks = new List<GridBlock>();

            foreach (KeyValuePair<int, GridBlock> entry in blocks)
            {
                GridBlock block = entry.Value;

                // If the block is on its way out or isnt active
                if (
                  block.destroyBlockComp != null
                  ||
                  !block.gameObject.activeSelf)
                {
                    continue;
                }
                
                NBlockConnection.BlockConnection connection = block.GetComponent<NBlockConnection.BlockConnection>();
                if (connection && !connection.IsConnected)
                {
                    disconnectedBlocks.Add(block);
                }
            }

            return disconnectedBlocks;
        }

        /// <summary>
        /// Returns the half-open cell range from the block's lowest-x, lowest-y cell to that corner
        /// plus its dimensions. Worked example: a 2x3 block at (4,1) gives (4,1) to (6,4). Returns
        /// null if the id is not in grid.
        /// </summary>
        public Int2DRange GetBlockLocation(int blockId)
        {
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (grid[i, j] == blockId)
                    {
                        GridBlock block = blocks[blockId];
                        if (block)
                        {
                            return new Int2DRange(
                                new IntVector2(i, j),
                                new IntVector2(i + block.Dimensions.X, j + block.Dimensions.Y)
                                );
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same x-major scan; the first match is the block's lower-left cell. (-1, -1) means the id
        /// is not in grid.
        /// </summary>
        public IntVector2 GetBlockPosition(int blockId)
        {
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (grid[i, j] == blockId)
                    {
                        return new IntVector2(i, j);
                    }
                }
            }

            return new IntVector2(-1, -1);
        }

        /// <summary>
        /// Walks rings around the block, one cell further out each pass. Cells off the grid read as
        /// empty.
        /// </summary>
        public List<GridBlock> GetSurroundingBlocks(GridBlock block, int range)
        {
            if (range < 1)
            {
                return new List<GridBlock>();
            }

            // If the block is not in grid, the position is (-1, -1) and the rings are walked
            // around that corner.
            IntVector2 position = GetBlockPosition(block.BlockId);

            // The first ring sits just outside the footprint. Worked example: a 1x1 block at (5,5)
            // gives left 4, bottom 4, right 6, top 6, so the first pass covers the eight
            // neighbouring cells.
            int leftX = position.X - 1;
            int bottomY = position.Y - 1;

            int rightX = position.X + block.Dimensions.X;
            int topY = position.Y + block.Dimensions.Y;

            HashSet<GridBlock> surroundingBlocks = new HashSet<GridBlock>();

            // Each side's range is trimmed so that corners are read once per ring; the HashSet
            // also removes a multi-cell block seen on several sides or rings.
            for (int i = 0; i < range; i++)
            {
                for (int y = bottomY; y <= topY; y++)
                {
                    GridBlock adjacentBlock = GetBlock(leftX, y);
                    if (adjacentBlock != null)
                    {
                        surroundingBlocks.Add(adjacentBlock);
                    }
                }

                for (int x = leftX + 1; x <= rightX; x++)
                {
                    GridBlock adjacentBlock = GetBlock(x, topY);
                    if (adjacentBlock != null)
                    {
                        surroundingBlocks.Add(adjacentBlock);
                    }
                }

                for (int y = bottomY; y <= topY - 1; y++)
                {
                    GridBlock adjacentBlock = GetBlock(rightX, y);
                    if (adjacentBlock != null)
                    {
                        surroundingBlocks.Add(adjacentBlock);
                    }
                }

                for (int x = leftX + 1; x <= rightX - 1; x++)
                {
                    GridBlock adjacentBlock = GetBlock(x, bottomY);
                    if (adjacentBlock != null)
                    {
                        surroundingBlocks.Add(adjacentBlock);
                    }
                }

                leftX--;
                bottomY--;

                rightX++;
                topY++;
            }

            return surroundingBlocks.ToList<GridBlock>();
        }

        /// <summary>
        /// Each cell gets the current health of the block covering it, so a multi-cell block
        /// repeats its value in every cell it covers. Empty cells and cells without a BlockHealth
        /// stay 0.
        /// </summary>
        public float[,] GetHealth()
        {
            float[,] healthGrid = new float[grid.GetLength(0), grid.GetLength(1)];

            for (int i = 0; i < grid.GetLength(0); i++)
            {
                for (int j = 0; j < grid.GetLength(1); j++)
                {
                    GridBlock block = GetBlock(i, j);
                    if (block && block.GetComponent<NBlockHealth.BlockHealth>())
                    {
                        NBlockHealth.BlockHealth blockHealth = block.GetComponent<NBlockHealth.BlockHealth>();
                        if (blockHealth)
                        {
                            healthGrid[i, j] = blockHealth.CurrentHealth;
                        }
                    }
                }
            }

            return healthGrid;
        }

        /// <summary>
        /// Applies destruction to every registered block, connected or not. Cores go through their
        /// self-destruct handler, and every other block not already being destroyed gets a
        /// DestroyBlock component with the visualization's effect prefab.
        /// </summary>
        public void ForceDestoryCollapseDisconnectedBlocks()
        {
            List<GridBlock> blocks = Blocks.Values.ToList<GridBlock>();

            if (blocks != null)
            {
                for (int i = 0; i < blocks.Count; i++)
                {
                    GridBlock block = blocks[i];

                    // GetComponent returns null if a core has no SelfDestructBlock, and the call
                    // then throws.
                    if (block.BlockType == EBlockType.CORE)
                    {
                        // If destruction was triggered by core block, just go to the core destroy code
                        block.gameObject.GetComponent<NSelfDestructBlock.SelfDestructBlock>().OnBlockDestroy(this, null);
                    }
                    else
                    {
                        IntVector2 blockPosition = GetBlockPosition(block.BlockId);

                        // A non-null destroyBlockComp marks a block already on its way out;
                        // checking it keeps one DestroyBlock component per block.
                        if (block.destroyBlockComp == null)
                        {
                            NDestroyBlock.DestroyBlock blockComp = block.gameObject.AddComponent<NDestroyBlock.DestroyBlock>();
                            block.destroyBlockComp = blockComp;

                            NGridBuildingVisualization.GridBuildingVisualization visualization = GetComponent<NGridBuildingVisualization.GridBuildingVisualization>();
                            blockComp.DestroyEffectPrefab = visualization.DestroyEffectPrefab;
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Destroys only the blocks GetDisconnectedBlocks reports, but a disconnected core
        /// escalates to destroying the whole building.
        /// </summary>
        public void CollapseDisconnectedBlocks()
        {
            List<GridBlock> disconnectedBlocks = GetDisconnectedBlocks();

            if (disconnectedBlocks != null)
            {
                for (int i = 0; i < disconnectedBlocks.Count; i++)
                {
                    GridBlock block = disconnectedBlocks[i];

                    // Blocks before the core in the list may already carry DestroyBlock
                    // components; the force pass skips them through its destroyBlockComp check.
                    if (block.BlockType == EBlockType.CORE)
                    {
                        // If destruction was triggered by core block, just go to the core destroy code
                        block.gameObject.GetComponent<NSelfDestructBlock.SelfDestructBlock>().OnBlockDestroy(this, null);
                        ForceDestoryCollapseDisconnectedBlocks();
                        return;
                    }
                    else
                    {
                        IntVector2 blockPosition = GetBlockPosition(block.BlockId);

                        if (block.destroyBlockComp == null)
                        {
                            NDestroyBlock.DestroyBlock blockComp = block.gameObject.AddComponent<NDestroyBlock.DestroyBlock>();
                            block.destroyBlockComp = blockComp;

                            NGridBuildingVisualization.GridBuildingVisualization visualization = GetComponent<NGridBuildingVisualization.GridBuildingVisualization>();
                            blockComp.DestroyEffectPrefab = visualization.DestroyEffectPrefab;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every block through RemoveBlock, so each removal fires its events and its
        /// recompute.
        /// </summary>
        public void Clear()
        {
            List<int> blocksKeys = new List<int>();

            // Keys are copied first because RemoveBlock removes entries from blocks, and changing
            // a Dictionary while enumerating it throws InvalidOperationException.
            foreach (KeyValuePair<int, GridBlock> entry in blocks)
            {
                blocksKeys.Add(entry.Key);
            }

            for (int i = 0; i < blocksKeys.Count; i++)
            {
                RemoveBlock(blocksKeys[i]);
            }
        }

        /// <summary>
        /// Recomputes all merges from scratch. Styles are cleared, then every cell is tried as a
        /// pattern origin.
        /// </summary>
        public void MergeBlocks()
        {
            ClearBlockPatterns();

            // Rows go from bottom to top with x innermost, so the lowest, leftmost origin claims
            // contested blocks first.
            for (int i = 0; i < grid.GetLength(1); i++)
            {
                for (int j = 0; j < grid.GetLength(0); j++)
                {
                    CheckPatterns(j, i);
                }
            }
        }

        /// <summary>
        /// Writes one entry per cell in x-major order: the block type covering the cell or -1, each
        /// followed by a comma, and then the core disguise index. Worked example: width 2, height
        /// 1, a type 3 block at (0,0) and disguise 0 give "3,-1,0".
        /// </summary>
        public override string ToString()
        {
            string gridString = string.Empty;

            for (int x = 0; x < grid.GetLength(0); x++)
            {
                for (int y = 0; y < grid.GetLength(1); y++)
                {
                    GridBlock block = GetBlock(x, y);

                    // A multi-cell block writes its type into every cell it covers; FromString
                    // relies on its occupancy check to create it only once.
                    gridString += block == null ? "-1" : ((int)block.BlockType).ToString();

                    gridString += ",";
                }
            }

            gridString += GetCoreDisguise();

            Util.Log("building string: {0}", gridString);

            return gridString;
        }

        /// <summary>
        /// Reads the ToString format back in. It clears the building first, and walks cells using
        /// the current Dimensions rather than a size stored in the string. int.Parse throws
        /// FormatException on any non-numeric entry.
        /// </summary>
        public void FromString(string buildingString, bool validate)
        {
            Clear();

            BlockCreator blockCreator = GetComponent<BlockCreator>();

            string[] splitBuildingString = buildingString.Split(',');

            // Last index holds the core disguise index
            string coreDisguiseIndexString = splitBuildingString[splitBuildingString.Length - 1];
            // The disguise value is split off so that only cell entries remain for the walk below.
            splitBuildingString = Util.RemoveAt<string>(splitBuildingString, splitBuildingString.Length - 1);

            int x = 0;
            int y = 0;

            for (int i = 0; i < splitBuildingString.Length; i++)
            {
                int blockTypeId = int.Parse(splitBuildingString[i]);

                if (blockTypeId != -1)
                {
                    // Skips cells that are already occupied, such as the rest of a multi-cell
                    // block that CreateBlock has filled in from its first cell.
                    if (GetBlock(x, y) == null)
                    {
                        blockCreator.CreateBlock(x, y, blockTypeId, validate);
                    }
                }

                y++;

                // y advances first and wraps to the next column at the height, matching ToString's
                // x-major order.
                if (y >= Dimensions.Y)
                {
                    y = 0;
                    x++;
                }
            }

            SetCoreDisguise(int.Parse(coreDisguiseIndexString));
        }

        /// <summary>
        /// For each type with standing blocks, records how many more are placed than the inventory
        /// holds, counting craftable items only. Worked example: 5 placed and 3 in inventory
        /// records 2. An empty result means the build is fully covered.
        /// </summary>
        public Dictionary<EBlockType, int> ValidateBlocksForBuild()
        {
            Dictionary<EBlockType, int> missingBlocks = new Dictionary<EBlockType, int>();
            foreach (EBlockType bt in System.Enum.GetValues(typeof(EBlockType)))
            {
                List<GridBlock> blocks = GetActiveBlocksByType(bt);
                if (blocks.Count == 0)
                {
                    continue;
                }

                PlaceableItems item = GameDataManager.BlockTypeToPlaceableItems(bt);

                ItemModel eachItemModel = GameDataManager.Instance().placeableItemsDictionary[item];

                // The placeableItemsDictionary indexer throws for a type with standing blocks but
                // no item entry.
                if (blocks.Count > NNetworkAccount.NetworkAccount.Instance.GetCurrentQtyOfPlaceableItem(item) && eachItemModel.isCraftable )
                {
                    missingBlocks.Add(bt, blocks.Count - NNetworkAccount.NetworkAccount.Instance.GetCurrentQtyOfPlaceableItem(item));
                }
            }
            if (missingBlocks.Count > 0)
            {
                Util.Log("Missing Blocks");
                foreach (EBlockType bt in missingBlocks.Keys)
                {
                    Util.Log(bt.ToString() + ": " + missingBlocks[bt]);
                }
            }
            else
            {
                Util.Log("Have All Blocks to Complete");
            }
            return missingBlocks;
        }

        /// <summary>
        /// Reads the disguise index of the first core found; 0 when there is no core. A core
        /// without a BlockDisguise component makes the access throw.
        /// </summary>
        public int GetCoreDisguise()
        {
            List<GridBlock> cores = GetBlocksByType(EBlockType.CORE);
            if (cores != null && cores.Count > 0)
            {
                GridBlock core = cores[0];
                NBlockDisguise.BlockDisguise disguise = core.GetComponent<NBlockDisguise.BlockDisguise>();

                return disguise.DisguiseIndex;
            }

            return 0;
        }


        /// <summary>
        /// Does nothing when no core exists, so it must be called after the core has been created.
        /// </summary>
        public void SetCoreDisguise(int disguiseIndex)
        {
            List<GridBlock> cores = GetBlocksByType(EBlockType.CORE);
            if (cores != null && cores.Count > 0)
            {
                GridBlock core = cores[0];
                NBlockDisguise.BlockDisguise disguise = core.GetComponent<NBlockDisguise.BlockDisguise>();

                disguise.DisguiseIndex = disguiseIndex;
            }
        }
    }
}
