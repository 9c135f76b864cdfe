/*
 * Draws and maintains the on-screen form of the GridBuilding on the same GameObject: grid lines,
 * block scaling and placement, and hit and destruction effects. Start subscribes to that
 * GameObject's EventSystem and sizes two cell-indexed arrays from GridBuilding.Dimensions. After
 * that, place, remove, resize, damage and destroy messages update those arrays, the line renderers
 * and pooled FX. The fields width, height, blockWidth and blockHeight are shared state: the
 * setters keep each total equal to cell size times dimension, and every layout and query method
 * reads them. The public query methods turn local points, measured from the building's centre,
 * into cell indices, neighbouring cells and block lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NGridBuilding;
using NGridBlocks;
using NEventSystem;
using NUtilities;
using NPlayScreen;
using System;
using NNetworkAccount;
using PathologicalGames;
using NCompletionPopup;
using NSharedVisualization;
using NNetworkMatch;

namespace NGridBuildingVisualization {

// Displays a particular Grid Building
public class GridBuildingVisualization : MonoBehaviour {

    /// <summary>
    /// Prefab cloned once per grid line by CreateGridLine; when it is null, CreateGridLines returns
    /// early and no lines are made.
    /// </summary>
    [SerializeField]
    private LineRenderer gridLinePrefab = null;

    /// <summary>
    /// Serialized so the choice persists, but hidden in the Inspector. Start shows lines when it is
    /// true; after that, change it through ShowingGridLines so the renderers follow.
    /// </summary>
    [SerializeField, HideInInspector]
    private bool showingGridLines = false;
    /// <summary>
    /// Acts only on a real transition. Setting true while already showing, or false while hidden,
    /// does nothing, so repeated sets never re-create or re-toggle lines.
    /// </summary>
    public bool ShowingGridLines {
        get {
            return showingGridLines;
        }
        set {
            if ( !showingGridLines && value ) {
                ShowGridLines();
            }
            else if ( showingGridLines && !value ) {
                HideGridLines();
            }
        }
    }

    /// <summary>
    /// Total width in local units, kept equal to blockWidth times the grid's X dimension by the
    /// setters and by dimension-change messages. With the defaults, 64 / 4 gives 16 columns.
    /// </summary>
    [SerializeField, HideInInspector]
    private float width = 64f;
    /// <summary>
    /// Assigning an equal value is ignored. Any other value goes through SetWidth, which derives
    /// blockWidth from it and refreshes the lines and component sizes.
    /// </summary>
    public float Width { 
        get {
            return width;
        }
        set {
            if ( width != value ) {
                SetWidth( value );
            }
        }
    }

    /// <summary>
    /// Total height, paired with blockHeight the same way; with the defaults, 96 / 4 gives 24 rows.
    /// </summary>
    [SerializeField, HideInInspector]
    private float height = 96f;
    /// <summary>
    /// Same rule as Width, routed through SetHeight.
    /// </summary>
    public float Height { 
        get {
            return height;
        }
        set {
            if ( height != value ) {
                SetHeight( value );
            }
        }
    }

    /// <summary>
    /// Width of one grid cell. It is multiplied by a block's own X dimension to size blocks that
    /// span several cells.
    /// </summary>
    [SerializeField, HideInInspector]
    private float blockWidth = 4f;
    /// <summary>
    /// Changing the cell width rescales the whole width through SetBlockWidth; the column count
    /// stays the same.
    /// </summary>
    public float BlockWidth {
        get {
            return blockWidth;
        }
        set {
            if ( blockWidth != value ) {
                SetBlockWidth( value );
            }
        }
    }

    /// <summary>
    /// Height of one grid cell, used the same way as blockWidth along Y.
    /// </summary>
    [SerializeField, HideInInspector]
    private float blockHeight = 4f;
    /// <summary>
    /// Changing the cell height rescales the whole height through SetBlockHeight.
    /// </summary>
    public float BlockHeight {
        get {
            return blockHeight;
        }
        set {
            if ( blockHeight != value ) {
                SetBlockHeight( value );
            }
        }
    }

    /// <summary>
    /// Serialized but exposed read-only; nothing in this class changes it.
    /// </summary>
    [SerializeField]
    private bool facingRight = true;
    public bool FacingRight {
        get {
            return facingRight;
        }
    }
    /// <summary>
    /// Holds one renderer per grid line: the first X+1 entries are vertical lines and the next Y+1
    /// are horizontal. It stays null until lines are first shown or the dimensions change. It may
    /// hold more entries than needed, with the extra ones deactivated.
    /// </summary>
    private List< LineRenderer > lineRenderers = null;

	[SerializeField]
	private ParticleSystem blockDestroyEffectPrefab;

    // Tracks which blocks have been destroyed (by id)
    private List<int> gridBlocksDestroyed = null;

    /// <summary>
    /// Copy of placed blocks indexed [x, y], filled by OnPlaceBlock at the cell named in each
    /// message and rebuilt by ResizeGrids.
    /// </summary>
    private GridBlock[,] gridBlocks = null;
    /// <summary>
    /// Visualization objects matching gridBlocks cell for cell; entries stay null for blocks
    /// without a SharedVisualization.
    /// </summary>
    private GameObject[,] gridBlockVisualizations = null;
    public ParticleSystem DestroyEffectPrefab {
        get {
            return blockDestroyEffectPrefab;
        }
    }

    /// <summary>
    /// Particle systems that Update polls each frame; finished ones are destroyed together with
    /// their GameObject and removed from the list.
    /// </summary>
    private List<ParticleSystem> playingParticles = null;
    private ParticleSystem blockEffect;
    private ParticleSystem blockEffect2;
    private ParticleSystem woodEffect;
    private ParticleSystem woodEffect2;
    private ParticleSystem stoneEffect;
    private ParticleSystem stoneEffect2;
    private ParticleSystem peopleEffect;
    private ParticleSystem peopleEffect2;
    private ParticleSystem bloodEffect;
    private ParticleSystem electricEffect;
    private ParticleSystem electricEffect2;
    private ParticleSystem coreEffect;
    private ParticleSystem coreEffect2;

	/// <summary>
	/// Runs setup in this order: line visibility, component sizes from the serialized width and
	/// height, event subscriptions, then the cell arrays. Messages arrive only through an
	/// EventSystem on this same GameObject; without one, this object receives no place, remove,
	/// damage or destroy messages.
	/// </summary>
	private void Start() {
		if ( PlayerPrefs.HasKey( "BuildMinimapOff" ) ) {
			
		}

		playingParticles = new List<ParticleSystem>();

        if ( showingGridLines ) {
            ShowGridLines();
        }

        // Matches the sprite and collider to the serialized sizes before any message arrives; the
        // nearest-line and block-size queries read the collider.
        UpdateComponentSizes();

        EventSystem eventSystem = gameObject.GetComponent< EventSystem >();
        if (eventSystem) {
            eventSystem.Listen(EEventType.CHANGE_BUILDING_DIMENSIONS, OnBuildingDimensionsChange);
            eventSystem.Listen(EEventType.PLACE_BLOCK, OnPlaceBlock);
            eventSystem.Listen(EEventType.REMOVE_BLOCK, OnRemoveBlock);
            eventSystem.Listen(EEventType.DESTROY_BLOCK, OnDestroyBlock);
            eventSystem.Listen(EEventType.DAMAGE_BLOCK, OnDamageBlock);
        }
		
        // PLACE_BLOCK and REMOVE_BLOCK handling index these arrays, which exist only from this
        // point.
        CreateGrids();
	}

    /// <summary>
    /// Set once the missing-tower check has started, so Update launches it a single time per
    /// component.
    /// </summary>
    private bool failSafeTowerCheck = false;
    /// <summary>
    /// Filled lazily by GetBlocksAroundBlock so it doesn't repeat GetComponent calls.
    /// </summary>
    private GridBuilding cachedGridBuilding;
    private void Update() {
        //check for particle
        if ( playingParticles != null ) {
            // Walks backwards so that RemoveAt does not shift an unvisited entry into the current
            // index. IsAlive(true) also counts child particle systems.
            for ( int i = playingParticles.Count - 1; i >= 0; --i ) {
                if ( playingParticles[i] != null && playingParticles[i].IsAlive( true ) == false ) {
                    // particle is done, destroy the gameobject as well
                    Destroy( playingParticles[i].gameObject );
                    playingParticles.RemoveAt( i );
                }
            }
        }
        //fail safe to prevent destroyed livingTower situation (can be caused by connection lost)
		if (!failSafeTowerCheck && NetworkMatch.GetNetworkMatch()!=null && NetworkMatch.GetNetworkMatch().matchStarted) {
			// The flag is set before starting, so the coroutine runs at most once.
			failSafeTowerCheck=true;
            // Started by name, so this string must match the iterator method's name exactly.
            StartCoroutine("CheckForMissingTower");
        }
    }
    
    /// <summary>
    /// Waits four seconds after the match is seen as started, then asks PlayScreen to end the match
    /// as empty if the cell array has no cells. Length of a two-dimensional array is X times Y, so
    /// the result depends on the grid dimensions, not on how many blocks were placed.
    /// </summary>
    private IEnumerator CheckForMissingTower() {
        yield return new WaitForSeconds(4);
        if(gridBlocks.Length == 0) {
            PlayScreen.Instance.EmptyMatch();
        }
    }

    /// <summary>
    /// Unsubscribes the same five handlers Start registered, so the EventSystem keeps no delegates
    /// to a destroyed component.
    /// </summary>
    void OnDestroy() {
        EventSystem eventSystem = gameObject.GetComponent< EventSystem >();
        if (eventSystem) {
            eventSystem.StopListening(EEventType.CHANGE_BUILDING_DIMENSIONS, OnBuildingDimensionsChange);
            eventSystem.StopListening(EEventType.PLACE_BLOCK, OnPlaceBlock);
            eventSystem.StopListening(EEventType.REMOVE_BLOCK, OnRemoveBlock);
            eventSystem.StopListening(EEventType.DESTROY_BLOCK, OnDestroyBlock);
            eventSystem.StopListening(EEventType.DAMAGE_BLOCK, OnDamageBlock);
        }
    }

    public void PreLoadFX()
    {
    }
    
    /// <summary>
    /// Rebuilds both arrays at the current GridBuilding.Dimensions. It copies every cell inside
    /// both the old and the new bounds and repositions each kept block with the current cell sizes;
    /// new cells start empty. Example: going from 16x24 to 18x24 copies columns 0 to 15 and leaves
    /// columns 16 and 17 null.
    /// </summary>
    private void ResizeGrids() {
        GridBuilding gridBuilding = GetComponent< GridBuilding >();
        Util.Assert( gridBuilding, string.Empty );
        GridBlock[,] newGrids = new GridBlock[ gridBuilding.Dimensions.X, gridBuilding.Dimensions.Y ];
        GameObject[,] newVisualizationGrids = new GameObject[ gridBuilding.Dimensions.X, gridBuilding.Dimensions.Y ];

        for ( int x = 0; x < gridBuilding.Dimensions.X; ++x ) {
            for ( int y = 0; y < gridBuilding.Dimensions.Y; ++y ) {
                // Reads the old arrays only inside their bounds, which matters when the grid
                // grows.
                if ( x < gridBlocks.GetLength( 0 ) && y < gridBlocks.GetLength( 1 ) ) {
                    GridBlock block = gridBlocks[ x, y ];
                    newGrids[ x, y ] = block;
                    newVisualizationGrids[ x, y ] = gridBlockVisualizations[ x,y ];
                    // If there was a block at this position, re-position it
                    if ( block != null ) {
                        PositionBlock( block, x, y );
                    }
                }
                else {
                    newGrids[ x, y ] = null;
                    newVisualizationGrids[ x, y ] = null;
                }
            }
        }

        gridBlocks = newGrids;
        gridBlockVisualizations = newVisualizationGrids;
    }
    
    /// <summary>
    /// Allocates empty arrays at the GridBuilding's current dimensions, replacing any previous
    /// contents.
    /// </summary>
    private void CreateGrids() {
        GridBuilding gridBuilding = GetComponent< GridBuilding >();
        Util.Assert( gridBuilding, string.Empty );

        gridBlocks = new GridBlock[ gridBuilding.Dimensions.X, gridBuilding.Dimensions.Y ];
        gridBlockVisualizations = new GameObject[ gridBuilding.Dimensions.X, gridBuilding.Dimensions.Y ];
    }

    private void PositionGridLines() {
        if ( lineRenderers == null || lineRenderers.Count == 0 ) {
            return;
        }

        GridBuilding gridBuilding = GetComponent< GridBuilding >();
        // The list must hold at least X+1 vertical plus Y+1 horizontal lines; any extra entries
        // keep their old positions.
        Util.Assert(gridBuilding.Dimensions.X + gridBuilding.Dimensions.Y + 2 <= lineRenderers.Count, string.Empty);

        // Sizes here are multiplied by the lossy scale, while UpdateComponentSizes uses the
        // unscaled fields.
        float scaledWidth = width * this.gameObject.transform.lossyScale.x;
        float scaledHeight = height * this.gameObject.transform.lossyScale.y;
        float scaledHalfWidth = scaledWidth * 0.5f;
        float scaledHalfHeight = scaledHeight * 0.5f;
        float scaledBlockWidth = blockWidth * this.gameObject.transform.lossyScale.x;
        float scaledBlockHeight = blockHeight * this.gameObject.transform.lossyScale.y;
        float z = 0f;

        float centerX = 0f;
        float centerY = 0f;

        // Declared outside the loop so that after the vertical pass it holds X+1, which becomes
        // the base index of the horizontal lines.
        int totalLinesDrawn = 0;
        // Draw vertical lines
        for ( totalLinesDrawn = 0; totalLinesDrawn < gridBuilding.Dimensions.X + 1; ++totalLinesDrawn ) {
            LineRenderer line = lineRenderers[ totalLinesDrawn ];
            line.SetPosition( 0, new Vector3( centerX - scaledHalfWidth + ( totalLinesDrawn * scaledBlockWidth ), -scaledHalfHeight, z ) );
            line.SetPosition( 1, new Vector3( centerX - scaledHalfWidth + ( totalLinesDrawn * scaledBlockWidth ), scaledHalfHeight, z ) );
        }

        // Draw horizontal lines
        for ( int y = 0; y < gridBuilding.Dimensions.Y + 1; ++y ) {
            // Horizontal lines follow the vertical ones in the list; with X = 16 they start at
            // index 17.
            LineRenderer line = lineRenderers[ totalLinesDrawn + y ];
            line.SetPosition( 0, new Vector3( centerX - scaledHalfWidth, -scaledHalfHeight + ( y * scaledBlockHeight ), z ) );
            line.SetPosition( 1, new Vector3( centerX + scaledHalfWidth, -scaledHalfHeight + ( y * scaledBlockHeight ), z ) );
        }
    }
    
    /// <summary>
    /// Instantiates one line under this object and appends it to lineRenderers, which must already
    /// exist. The line starts inactive while lines are hidden, so a new line never appears while
    /// the grid is hidden.
    /// </summary>
    private void CreateGridLine() {
        LineRenderer newRenderer = ( GameObject.Instantiate( gridLinePrefab, new Vector3( 0, 0, 0.00001f ), Quaternion.identity ) as LineRenderer );
        newRenderer.gameObject.transform.parent = this.gameObject.transform;
        newRenderer.gameObject.transform.localPosition = Vector3.zero;
        lineRenderers.Add( newRenderer );

        if ( showingGridLines == false ) {
            newRenderer.gameObject.SetActive( false );
        }
    }
    
    /// <summary>
    /// Handles a grid resize. It recomputes width and height from the unchanged cell sizes, makes
    /// sure enough line renderers exist, repositions the lines, resizes the sprite and collider,
    /// then rebuilds the cell arrays. Example: a message of 18 by 24 with 4-unit cells gives width
    /// 72, height 96, and needs 18 + 24 + 2 = 44 lines.
    /// </summary>
    private void OnBuildingDimensionsChange(object sender, EventMessage message) {
        ChangeBuildingDimensionsMessage castMessage = message as ChangeBuildingDimensionsMessage;
        Util.LogDebug(ELogTag.GRID_BUILDING, "Got change building dimensions message");

        // The amount of grid lines we need now
        int totalLinesNeeded = castMessage.X + castMessage.Y + 2;
        width = blockWidth * castMessage.X;
        height = blockHeight * castMessage.Y;
        // We can use our existing line renderers
        if ( lineRenderers == null ) {
            // On the first resize the whole set is built, sized from GridBuilding.Dimensions
            // rather than from the message.
            CreateGridLines();
        }
        else if ( lineRenderers.Count < totalLinesNeeded ) {
            for ( int i = lineRenderers.Count; i < totalLinesNeeded; ++i ) {
                CreateGridLine();
            }
        }
        else if ( lineRenderers.Count > totalLinesNeeded ) {
            // Surplus renderers are only deactivated, so they can be reused when the grid grows
            // again.
            for ( int i = totalLinesNeeded; i < lineRenderers.Count; ++i ) {
                lineRenderers[ i ].gameObject.SetActive( false );
            }
        }

        // Must come after width and height are updated above, because line positions and component
        // sizes read those fields.
        PositionGridLines();
        UpdateComponentSizes();
        // Runs after the size fields change, so kept blocks are repositioned with the new layout.
        ResizeGrids();

        // Reactivates only the lines now needed and leaves surplus ones hidden. While lines are
        // hidden, any lines created above were already made inactive.
        if ( showingGridLines ) {
            for ( int i = 0; i < totalLinesNeeded; ++i ) {
                lineRenderers[ i ].gameObject.SetActive( true );
            }
        }
    }

    /// <summary>
    /// Builds the full set of X+1 plus Y+1 lines from scratch and positions them. Without a prefab
    /// it returns silently and lineRenderers stays null.
    /// </summary>
    private void CreateGridLines() {
        if ( gridLinePrefab == null ) {
            return;
        }

        GridBuilding gridBuilding = GetComponent< GridBuilding >();
        Util.Assert( gridBuilding != null, "Need a Grid Building component" );

        Util.Assert( gridLinePrefab != null, "Need to specify a Grid Line Prefab in the Grid Building Visualization component in order to show grid lines" );

        lineRenderers = new List< LineRenderer >();

        // One line for each block, and two for the outer boundaries
        for ( int i = 0; i < gridBuilding.Dimensions.X + 1 + ( gridBuilding.Dimensions.Y + 1 ); ++i ) {
            CreateGridLine();
        }

        PositionGridLines();
    }
    
    /// <summary>
    /// Sets the flag before creating lines so CreateGridLine leaves the new lines active. On later
    /// calls it reactivates every existing renderer, including surplus ones.
    /// </summary>
    private void ShowGridLines() {
        showingGridLines = true;
        
        if ( lineRenderers == null ) {
            CreateGridLines();
        }
        else {
            for ( int i = 0; i < lineRenderers.Count; ++i ) {
                lineRenderers[ i ].gameObject.SetActive( true );
            }
        }
    }
    
    /// <summary>
    /// Only deactivates the renderers; they are kept for the next ShowGridLines.
    /// </summary>
    private void HideGridLines() {
        showingGridLines = false;
        
        if ( lineRenderers != null ) {
            for ( int i = 0; i < lineRenderers.Count; ++i ) {
                lineRenderers[ i ].gameObject.SetActive( false );
            }
        }
    }

    /// <summary>
    /// Matches the UISprite and BoxCollider to width and height, keeping the collider's z size.
    /// Either component may be absent. Sprite dimensions are rounded to whole units, so a width of
    /// 64.4 gives 64.
    /// </summary>
    private void UpdateComponentSizes() {
        UISprite spriteComponent = GetComponent< UISprite >();
        if ( spriteComponent ) {
            spriteComponent.SetDimensions( Mathf.RoundToInt( width ), Mathf.RoundToInt( height ) );
        }
        
        BoxCollider boxCollider = GetComponent< BoxCollider >();
        if ( boxCollider ) {
            Vector3 newSize = boxCollider.size;
            newSize.x = width;
            newSize.y = height;
            boxCollider.size = newSize;
        }
    }

	// Takes the width of the whole visualization
	private void SetWidth( float width ) {
        GridBuilding gridBuilding = GetComponent< GridBuilding >();

		this.width = width;
		// The column count stays fixed; only the cell width changes. Example: 80 across 16 columns
		// gives a cell width of 5.
		blockWidth = width / gridBuilding.Dimensions.X;

		PositionGridLines();
		UpdateComponentSizes();
    }

	// Takes the height of the whole visualization
	private void SetHeight( float height ) {
        GridBuilding gridBuilding = GetComponent< GridBuilding >();

		this.height = height;
		// Same as SetWidth along Y: 120 across 24 rows gives a cell height of 5.
		blockHeight = height / gridBuilding.Dimensions.Y;

        PositionGridLines();
		UpdateComponentSizes();
    }

    // Takes the width of each individual block
    private void SetBlockWidth( float width ) {
        GridBuilding gridBuilding = GetComponent< GridBuilding >();
		
        // Inverse of SetWidth: the total width follows from the cell width, so 5 times 16 columns
        // gives 80.
        blockWidth = width;
        this.width = blockWidth * gridBuilding.Dimensions.X;
		
		PositionGridLines();
		UpdateComponentSizes();
    }
    
    // Takes the height of each individual block
    private void SetBlockHeight( float height ) {
        GridBuilding gridBuilding = GetComponent< GridBuilding >();
		
        // The total height follows from the cell height times the row count.
        blockHeight = height;
        this.height = blockHeight * gridBuilding.Dimensions.Y;

		PositionGridLines();
		UpdateComponentSizes();
    }
    
    /// <summary>
    /// Collects the transforms of active blocks along the eight straight and diagonal rays from the
    /// given block, stepping 1 to radius cells along each ray; it does not cover the full square.
    /// Each block id is added once, so a block that several rays hit appears once. The origin block
    /// itself can appear if it spans neighbouring cells. Returns null, not an empty list, when
    /// nothing is found. With radius 4 it probes up to 32 cells.
    /// </summary>
    public List<Transform> GetBlocksAroundBlock(NGridBlocks.GridBlock block, int radius = 1){
        if(cachedGridBuilding == null) {
            cachedGridBuilding = GetComponent<GridBuilding>();
        }
        IntVector2 blockPosition = cachedGridBuilding.GetBlockPosition(block.BlockId);
        List<Transform> neighbourTransforms = new List<Transform>();
        List<int> seenBlockIds = new List<int>();
        int tempX = 0;
        int tempY = 0;
        // i picks the direction, going clockwise from straight up (+Y); t is the distance along
        // that ray.
        for(int i = 0; i <= 7; i++) {
            for(int t = 1; t <= radius; t++) {
                switch(i) {
                    case 0: tempX = 0 * t; tempY = 1 * t; break;
                    case 1: tempX = 1 * t; tempY = 1 * t; break;
                    case 2: tempX = 1 * t; tempY = 0 * t; break;
                    case 3: tempX = 1 * t; tempY = -1 * t; break;
                    case 4: tempX = 0 * t; tempY = -1 * t; break;
                    case 5: tempX = -1 * t; tempY = -1 * t; break;
                    case 6: tempX = -1 * t; tempY = 0 * t; break;
                    case 7: tempX = -1 * t; tempY = 1 * t; break;
                    default: break;
                }
                // Only blocks that are active and enabled count. The same coordinates are looked
                // up again for each check and each add.
                if(cachedGridBuilding.GetBlock(blockPosition.X + tempX, blockPosition.Y + tempY) != null && cachedGridBuilding.GetBlock(blockPosition.X + tempX, blockPosition.Y + tempY).isActiveAndEnabled) {
                    if(!seenBlockIds.Contains(cachedGridBuilding.GetBlock(blockPosition.X + tempX, blockPosition.Y + tempY).BlockId)) {
                        neighbourTransforms.Add(cachedGridBuilding.GetBlock(blockPosition.X + tempX, blockPosition.Y + tempY).transform);
                        seenBlockIds.Add(cachedGridBuilding.GetBlock(blockPosition.X + tempX, blockPosition.Y + tempY).BlockId);
                    }
                }
            }
        }
        if(neighbourTransforms.Count > 0) {
            return neighbourTransforms;
        }
        return null;
    }
    
    /// <summary>
    /// Spawns a pooled FireHit effect on each given block in turn, 100 units along the block's
    /// negative local z and on the foreground sorting layer. It waits 0.003 seconds between spawns.
    /// Since WaitForSeconds resumes on a later frame, this gives at most about one spawn per frame.
    /// </summary>
    private IEnumerator CoreDestructAwesome(List<Transform> blocks) {
        foreach(Transform block in blocks) {
            Transform fireEffect = PoolManager.Pools["FX"].Spawn(
            "FireHit",
            block.TransformPoint(new Vector3(0, 0, -100)),
            Quaternion.identity);
            fireEffect.localPosition = block.TransformPoint(new Vector3(0, 0, -100));
            fireEffect.GetComponent<ParticleSystem>().renderer.sortingLayerName = "foreground";
            fireEffect.GetComponent<ParticleSystem>().renderer.sortingOrder = 2;
            yield return new WaitForSeconds(0.003f);
        }
    }

    /// <summary>
    /// Handles a block's destruction once per block id. It records the id, awards XP and counts
    /// outside the Practice scene, plays type-specific effects, plays a generic hit effect unless
    /// one has already fired, then hides the visualization and deactivates the block. The sender
    /// must be the destroyed block's GameObject.
    /// </summary>
    private void OnDestroyBlock(object sender, EventMessage message) {
        GameObject destroyed = (GameObject)sender;
        SharedVisualization visualization = destroyed.GetComponent< SharedVisualization >();
        GridBlock block = destroyed.GetComponent< GridBlock >();

        if ( gridBlocksDestroyed == null ) {
            gridBlocksDestroyed = new List<int>();
        }

        // Repeated DESTROY_BLOCK messages for the same id are ignored, so XP and effects happen
        // only once.
        if ( gridBlocksDestroyed.Contains( block.BlockId ) ) {
            return;
        }

        gridBlocksDestroyed.Add( block.BlockId );

        if ( visualization ) {
            // Rewards count only outside the "Practice" scene and only for blocks to the right of
            // the world origin (x > 0).
            if ( Application.loadedLevelName != "Practice" ) {
                if ( block.transform.position.x > 0 ) {
                    LevelManager.AddXP( LevelManager.GetUnquieBlockXP( block ) );
                    NetworkAccount.Instance.blockDestoriesCount++;
                }
            }

            // Catapult, ballista and lightning storm blocks spawn the Dudesflying effect, except
            // on low-memory devices. A ballista gets 2 particles and Switch(true); the other two
            // types get 1 particle and Switch(false).
            if ( block.BlockType == EBlockType.CATAPULT || block.BlockType == EBlockType.BALLISTA || block.BlockType == EBlockType.LIGHTNING_STORM ) {
                if ( !GameDataManager.Instance().isLowMemoryDevice ) {
                    Transform flyingObj = PoolManager.Pools["FX"].Spawn(
                        "Dudesflying",
                        visualization.gameObject.transform.TransformPoint( new Vector3( 0, 0, -100 ) ),
                        Quaternion.identity );

                    if ( flyingObj != null ) {
                        flyingObj.localPosition = visualization.gameObject.transform.TransformPoint(new Vector3(0, 0, -100));
                        flyingObj.GetComponent<ParticleSystem>().renderer.sortingLayerName = "foreground";
                        flyingObj.GetComponent<ParticleSystem>().renderer.sortingOrder = 2;
                        if ( block.BlockType == EBlockType.BALLISTA ) {
                            flyingObj.GetComponent<ParticleSystem>().maxParticles = 2;
                            flyingObj.GetComponent< DudeFlyingScript >().Switch( true );
                        }
                        else {
                            flyingObj.GetComponent<ParticleSystem>().maxParticles = 1;
                            flyingObj.GetComponent< DudeFlyingScript >().Switch( false );
                        }
                    }
                }

                // In this branch and in the two below, outside Practice, losing a block left of
                // the origin (x < 0) clears CompletionPopup.flawlessGood.
                if ( Application.loadedLevelName != "Practice" ) {
                    if ( block.transform.position.x < 0 ) {
                        CompletionPopup.flawlessGood = false; 
                    }
                }
            }
            else if ( block.BlockType == EBlockType.DRAGONS_FIRE || block.BlockType == EBlockType.MYSTIC_SHIELD
                      || block.BlockType == EBlockType.NULL_MAGIC || block.BlockType == EBlockType.SLOW_TIME ) {

                if ( Application.loadedLevelName != "Practice" ) {
                    if ( block.transform.position.x < 0 ) {
                        CompletionPopup.flawlessGood = false; 
                    }
                }
            }
            else if ( block.BlockType == EBlockType.BRICK || block.BlockType == EBlockType.STONE ) {
                // Brick and stone share the pooled BrickBlockBreak effect; wood uses
                // WoodBlockBreak below.
                if ( !GameDataManager.Instance().isLowMemoryDevice ) {
                    Transform hitObj = PoolManager.Pools["FX"].Spawn(
                        "BrickBlockBreak",
                        visualization.gameObject.transform.TransformPoint( new Vector3( 0, 0, -100 ) ),
                        Quaternion.identity );

                    if ( hitObj != null ) {
                        hitObj.localPosition = visualization.gameObject.transform.TransformPoint(new Vector3(0, 0, -100));
                        hitObj.GetComponent<ParticleSystem>().renderer.sortingLayerName = "foreground";
                        hitObj.GetComponent<ParticleSystem>().renderer.sortingOrder = 2;
                    }
                }
            }
            else if ( block.BlockType == EBlockType.WOOD) {
                if ( !GameDataManager.Instance().isLowMemoryDevice && visualization.gameObject != null ) {
                    Transform hitObj = PoolManager.Pools["FX"].Spawn(
                        "WoodBlockBreak",
                        visualization.gameObject.transform.TransformPoint( new Vector3( 0, 0, -100 ) ),
                        Quaternion.identity );

                    if ( hitObj != null ) {
                        hitObj.localPosition = visualization.gameObject.transform.TransformPoint(new Vector3(0, 0, -100));
                        hitObj.GetComponent<ParticleSystem>().renderer.sortingLayerName = "foreground";
                        hitObj.GetComponent<ParticleSystem>().renderer.sortingOrder = 2;
                    }
                }
            }
            else if ( block.BlockType == EBlockType.CORE ) {
                if ( Application.loadedLevelName != "Practice" ) {
                    if ( block.transform.position.x < 0 ) {
                        CompletionPopup.flawlessGood = false; 
                    }
                }

                // Core destroyed effect!
                if ( !GameDataManager.Instance().isLowMemoryDevice ) {
                    // A destroyed core also sets fire, one block after another, to active blocks
                    // up to four cells away along the eight rays.
                    List<Transform> surroundingBlocks = GetBlocksAroundBlock(block,4);
                    if(surroundingBlocks != null) {
                        StartCoroutine(CoreDestructAwesome(surroundingBlocks));
                    }
                }

                // The core's own destruction effect fires once per block. Setting the flag also
                // suppresses the generic hit effect below.
                if ( !block.hasFiredDesturctionFX ) {
                    Transform destroyedObj = PoolManager.Pools["FX"].Spawn(
                        "CoreDestruction",
                        visualization.gameObject.transform.TransformPoint( new Vector3( 0, 0, -100 ) ),
                        Quaternion.identity );

                    if ( destroyedObj != null ) {
                        destroyedObj.localPosition = visualization.gameObject.transform.TransformPoint(new Vector3(0, 0, -100));
                        destroyedObj.GetComponent<ParticleSystem>().renderer.sortingLayerName = "foreground";
                        destroyedObj.GetComponent<ParticleSystem>().renderer.sortingOrder = 2;
                        block.hasFiredDesturctionFX = true;
                    }
                }
            }
            
            // The generic hit effect plays for every block type unless the flag is already set;
            // before this point only the core branch sets it.
            if ( block.hasFiredDesturctionFX == false ) {
                string hitEffectGameObjectName = "CatapultHitNew";
                // The effect name comes from the first hitEffect entry of the message's
                // projectile. If the message is not a DamageMessage, the cast throws and the
                // exception is caught, so the default name stays. A missing projectile or a null
                // first entry also keeps the default.
                if (message !=null) {
                    try {
                        DamageMessage damages = (DamageMessage)message;
                        if ( damages.DamageByProjectile != null && damages.DamageByProjectile.hitEffect[0] != null ) {
                            hitEffectGameObjectName = damages.DamageByProjectile.hitEffect[0].name;
                        }
                    }
                    catch {
                    }
                }

                Transform hitObj = PoolManager.Pools["FX"].Spawn(
                        hitEffectGameObjectName,
                        visualization.gameObject.transform.TransformPoint( new Vector3( 0, 0, -100 ) ),
                        Quaternion.identity );
                
                if ( hitObj != null ) {
                    hitObj.localPosition = visualization.gameObject.transform.TransformPoint(new Vector3(0, 0, -100));
                    hitObj.GetComponent<ParticleSystem>().renderer.sortingLayerName = "foreground";
                    hitObj.GetComponent<ParticleSystem>().renderer.sortingOrder = 2;
                    block.hasFiredDesturctionFX = true;
                }
            }

            // Hides the visual child the SharedVisualization refers to; the block object is
            // deactivated separately below.
            visualization.Visualization.gameObject.SetActive( false );
        }

        if ( block ) {
            block.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Plays a hit effect at a damaged block that has a SharedVisualization, choosing the effect
    /// name the same way OnDestroyBlock does. Blocks without a SharedVisualization get no effect,
    /// and no state in this class changes.
    /// </summary>
    private void OnDamageBlock( object sender, EventMessage message ) {
        GameObject damaged = (GameObject)sender;

        SharedVisualization visualization = damaged.GetComponent<SharedVisualization>();
        if ( visualization != null ) {
            string hitEffectGameObjectName = "CatapultHitNew";
            if ( message !=null ) {
                try {
                    DamageMessage damages = (DamageMessage)message;
                    if ( damages.DamageByProjectile != null && damages.DamageByProjectile.hitEffect[0] != null ) {
                        hitEffectGameObjectName = damages.DamageByProjectile.hitEffect[0].name;
                    }
                }
                catch {
                    // Maybe it isn't a damage message
                }
            }
            
            Transform hitObj = PoolManager.Pools["FX"].Spawn(
                hitEffectGameObjectName,
                visualization.gameObject.transform.TransformPoint( new Vector3( 0, 0, -100 ) ),
                Quaternion.identity );

            if ( hitObj != null ) {
                hitObj.localPosition = visualization.gameObject.transform.TransformPoint(new Vector3(0, 0, -100));
                hitObj.GetComponent<ParticleSystem>().renderer.sortingLayerName = "foreground";
                hitObj.GetComponent<ParticleSystem>().renderer.sortingOrder = 2;
            }
        }
    }

    // This function will scale, position, and initialize a grid block
    private void PositionBlock( GridBlock gridBlock, int x, int y ) {
        // Scales the block so that its UIWidget's local size covers blockWidth times its X
        // dimension by blockHeight times its Y dimension. It then centres the block over its
        // cells, measuring from the left and bottom edges. Example: a 2-wide block with 4-unit
        // cells and a widget local width of 8 gets an x scale of 1.
        GameObject block = gridBlock.gameObject;
        GridBuilding gridBuilding = GetComponent< GridBuilding >();
        if ( !gridBuilding ) {
            return;
        }

        Vector3 newScale = block.transform.localScale;
        UIWidget uiWidget = block.GetComponent< UIWidget >();
        Util.Assert( uiWidget, string.Empty );

        newScale.x = ( blockWidth * gridBlock.Dimensions.X ) / uiWidget.localSize.x;
        newScale.y = ( blockHeight * gridBlock.Dimensions.Y ) / uiWidget.localSize.y;
        newScale.z = 1f;
        block.transform.localScale = newScale;

        float halfWidth = width * 0.5f;
        float halfHeight = height * 0.5f;

        float blockWidthWithDimensions = blockWidth * gridBlock.Dimensions.X;
        float blockHeightWithDimensions = blockHeight * gridBlock.Dimensions.Y;

        Vector3 newPosition = block.transform.localPosition;
        // The offset is the cell index times width divided by GridBuilding.Width, plus half the
        // block's span. When that ratio equals blockWidth, a 2-wide block at x = 3 with width 64
        // lands at -32 + 12 + 4 = -16.
        newPosition.x = -halfWidth + ( x * ( width / gridBuilding.Width ) ) + ( blockWidthWithDimensions * 0.5f );
        newPosition.y = -halfHeight + ( y * ( height / gridBuilding.Height ) ) + ( blockHeightWithDimensions * 0.5f );
        newPosition.z = 0;
        block.transform.localPosition = newPosition;
        block.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Records the placed block at the message's cell, sizes its visualization widget to the
    /// block's span in whole units, then positions the block. The cell must lie within the current
    /// arrays. Example: a 1x2 block with 4-unit cells gets a 4 by 8 widget.
    /// </summary>
    public void OnPlaceBlock(object sender, EventMessage message) {
        PlaceBlockMessage castMessage = (PlaceBlockMessage)message;
        GridBlock gridBlock = castMessage.Block;
        gridBlocks[ castMessage.X, castMessage.Y ] = gridBlock;

        SharedVisualization visualization = gridBlock.gameObject.GetComponent< SharedVisualization >();
        if ( visualization ) {
            gridBlockVisualizations[ castMessage.X, castMessage.Y ] = visualization.Visualization.gameObject;
            UIWidget uiWidget = visualization.Visualization.gameObject.GetComponent<UIWidget>();
            uiWidget.width = Mathf.RoundToInt( blockWidth * gridBlock.Dimensions.X );
            uiWidget.height = Mathf.RoundToInt( blockHeight * gridBlock.Dimensions.Y );
        }

        // position block
        PositionBlock( gridBlock, castMessage.X, castMessage.Y );
    }

    /// <summary>
    /// Destroys the block and the visualization stored at the message's cell. The array entries are
    /// not cleared, but Unity's overloaded null checks treat destroyed objects as null, so later
    /// checks see the cell as empty.
    /// </summary>
    public void OnRemoveBlock(object sender, EventMessage message) {
        RemoveBlockMessage castMessage = (RemoveBlockMessage)message;
        GridBlock gridBlock = gridBlocks[ castMessage.X, castMessage.Y ];
        if ( gridBlock ) {
            Destroy( gridBlock.gameObject );
        }
        
        GameObject gridVisualization = gridBlockVisualizations[ castMessage.X, castMessage.Y ];
        if ( gridVisualization ) {
            Destroy( gridVisualization.gameObject );
        }
    }

    // Return the nearest grid line based on a dimension,
    // the total length of the building visualization,
    // and a position relative to the center of the building visualization
    public int GetNearestGridLine( int dimension, float totalLength, float pos ) {
        float halfTotalLength = totalLength / 2.0f;
        float offset = pos + halfTotalLength;
        float positionInBetweenLines = ( offset * dimension / totalLength );
        return Mathf.RoundToInt( positionInBetweenLines );
    }

    // Returns the nearest grid line to given x position
    public int GetNearestVerticalGridLine( float x ) {
        // Uses the collider width as the total length, so it depends on UpdateComponentSizes
        // having matched the collider to width. Returns -1 when either component is missing.
        GridBuilding gridBuilding = GetComponent< GridBuilding >();
        if ( gridBuilding == null ) {
            return -1;
        }

        BoxCollider boxCollider = GetComponent< BoxCollider >();
        if ( boxCollider == null ) {
            return -1;
        }

        return GetNearestGridLine( gridBuilding.Dimensions.X, boxCollider.size.x, x );
    }

    // Returns the nearest grid line to given y position
    public int GetNearestHorizontalGridLine( float y ) {
        // Same as the vertical case, using the collider height and the row count.
        GridBuilding gridBuilding = GetComponent< GridBuilding >();
        if ( gridBuilding == null ) {
            return -1;
        }

        BoxCollider boxCollider = GetComponent< BoxCollider >();
        if ( boxCollider == null ) {
            return -1;
        }

        return GetNearestGridLine( gridBuilding.Dimensions.Y, boxCollider.size.y, y );
    }

    // Returns width of an individual block
    public float GetBlockWidth() {
        // Derived from the collider rather than the blockWidth field; the two agree once
        // UpdateComponentSizes has run. -1 signals a missing component.
        BoxCollider boxCollider = GetComponent< BoxCollider >();
        if ( boxCollider == null ) {
            return -1;
        }

        GridBuilding gridBuilding = GetComponent< GridBuilding >();
        if ( gridBuilding == null ) {
            return -1;
        }

        return boxCollider.size.x / gridBuilding.Dimensions.X;
    }

    // Returns height of an individual block
    public float GetBlockHeight() {
        // Collider height divided by the row count; -1 signals a missing component.
        BoxCollider boxCollider = GetComponent< BoxCollider >();
        if ( boxCollider == null ) {
            return -1;
        }

        GridBuilding gridBuilding = GetComponent< GridBuilding >();
        if ( gridBuilding == null ) {
            return -1;
        }

        return boxCollider.size.y / gridBuilding.Dimensions.Y;
    }

    // Converts the given pos into a grid position from Top Lef to Bottom Right
    public int GetGridPosUnderPoint1D( float pos, float gridSize, float totalSize ) {
        // Example with 4-unit cells over 64 units: pos 5 becomes 37, then 9.25, and rounding 8.75
        // gives cell 9, which spans 36 to 40. Subtracting 0.5 turns rounding into flooring, except
        // on cell edges, where Mathf.RoundToInt rounds half to the even neighbour. Points outside
        // the grid give negative or too-large indices.
        pos += totalSize / 2.0f;  // Convert to pos from left to right 0 to totalSize
		pos /= gridSize;

        return Mathf.RoundToInt( pos - 0.5f );
    }

    // Returns position of grid underneath a given point
    public IntVector2 GetGridPosUnderPoint( Vector3 point ) {
        // Both axes are measured from the centre, with x running left to right and y bottom to
        // top.
        int x = GetGridPosUnderPoint1D( point.x, blockWidth, width );
        int y = GetGridPosUnderPoint1D( point.y, blockHeight, height );

        return new IntVector2( x, y );
    }

    // Gets the coordinates of the center of a given grid position
    public Vector3 GetGridCenter( IntVector2 gridPos ) {
        // Measured from the bottom-left corner, not the centre: cell 9 with 4-unit cells has
        // centre x 38. Callers shift their point into the same frame before comparing.
        return new Vector3( 0.5f * blockWidth + ( blockWidth * gridPos.X ), 0.5f * blockHeight + ( blockHeight * gridPos.Y ), 0 );
    }

    /// <summary>
    /// Returns how far the given cell is from the bottom-left corner of the block covering it,
    /// counting cells with the same id straight to the left and straight below. Example: a 2x2
    /// block over columns 4-5 and rows 6-7 gives (1, 1) for cell (5, 7). Returns (-1, -1) without a
    /// GridBuilding or when the cell is empty.
    /// </summary>
    public IntVector2 ConvertTowerGridPositionToBlockGridPosition( IntVector2 towerGridPosition ) {
        GridBuilding gridBuilding = GetComponent< GridBuilding >();
        if ( gridBuilding == null ) {
            return new IntVector2( -1, -1 );
        }

        GridBlock blockAtPosition = gridBuilding.GetBlock( towerGridPosition );
        if ( blockAtPosition == null ) {
            return new IntVector2( -1, -1 );
        }

        IntVector2 blockStart = new IntVector2( 0, 0 );

        for ( int x = towerGridPosition.X - 1; x >= 0; --x ) {
            if ( gridBuilding.GetBlock(x, towerGridPosition.Y) == null || gridBuilding.GetBlock( x, towerGridPosition.Y ).BlockId != blockAtPosition.BlockId ) {
                break;
            }

            blockStart.X++;
        }

        for ( int y = towerGridPosition.Y - 1; y >= 0; --y ) {
            if ( gridBuilding.GetBlock(towerGridPosition.X, y) == null || gridBuilding.GetBlock( towerGridPosition.X, y ).BlockId != blockAtPosition.BlockId ) {
                break;
            }
            
            blockStart.Y++;
        }

        return blockStart;
    }

    // Converts the given x and y position from the left and top respectively
    // Into the grid positions of the 2x2 grid found underneath the point
    public IntVector2[] GetGridPositionsIn2x2Range( Vector3 point ) {
        IntVector2[] gridPositions = new IntVector2[ 4 ];

        // The cell under the point comes first; the other three are its neighbours on the side of
        // that cell where the point lies.
        gridPositions[ 0 ] = GetGridPosUnderPoint( point );
        // Convert point to have 0,0 at bottom left
        point.x += width / 2;  // Convert to pos from left to right 0 to totalSize
		point.y += height / 2;

        Vector3 gridPosCenter = GetGridCenter( gridPositions[ 0 ] );
        // Example: point x 5 shifts to 37, which is below cell 9's centre of 38, so the second
        // cell is column 8.
        if ( gridPosCenter.x < point.x ) {
            gridPositions[ 1 ] = new IntVector2( gridPositions[ 0 ].X + 1, gridPositions[ 0 ].Y );
        }
        else {
            gridPositions[ 1 ] = new IntVector2( gridPositions[ 0 ].X - 1, gridPositions[ 0 ].Y );
        }

        // Entries 2 and 3 share the same vertical step, forming a 2x2 square whose cells may lie
        // outside the grid.
        if ( gridPosCenter.y < point.y ) {
            gridPositions[ 2 ] = new IntVector2( gridPositions[ 0 ].X, gridPositions[ 0 ].Y + 1 );
            gridPositions[ 3 ] = new IntVector2( gridPositions[ 1 ].X, gridPositions[ 0 ].Y + 1 );
        }
        else {
            gridPositions[ 2 ] = new IntVector2( gridPositions[ 0 ].X, gridPositions[ 0 ].Y - 1 );
            gridPositions[ 3 ] = new IntVector2( gridPositions[ 1 ].X, gridPositions[ 0 ].Y - 1 );
        }

        return gridPositions;
    }

    /// <summary>
    /// Returns range cells: first the one under the point, then one column further left each time.
    /// Range 3 at column 9 gives 9, 8, 7. A range below 1 gives an empty array.
    /// </summary>
    public IntVector2[] GetGridPositionsInHorizontalRange( Vector3 point, int range ) {
        if ( range < 1 ) {
            return new IntVector2[]{ };
        }

        IntVector2[] gridPositions = new IntVector2[ range ];

        gridPositions[ 0 ] = GetGridPosUnderPoint( point );
        // Convert point to have 0,0 at bottom left
        point.x += width / 2;  // Convert to pos from left to right 0 to totalSize
		point.y += height / 2;

        Vector3 gridPosCenter = GetGridCenter( gridPositions[ 0 ] );
        for ( int i = 1; i < range; ++i ) {
            gridPositions[ i ] = new IntVector2( gridPositions[ 0 ].X - i, gridPositions[ 0 ].Y );
        }

        return gridPositions;
    }

    //Width = width of range - MUST BE AN ODD NUMBER
    //Depth = depth of range - 1 = square
    public IntVector2[] GetGridPositionsInVerticalRange( Vector3 point, int width, int depth ) {
        // Returns width*depth cells. For each row, starting at the point's row and going downward,
        // it lists the centre column, then left and right pairs out to width/2. Example with width
        // 3 and depth 2 at (9, 10): (9,10), (8,10), (10,10), (9,9), (8,9), (10,9). Sizes below 1
        // give an empty array.
        if ( width < 1 || depth < 1) {
            return new IntVector2[]{ };
        }
        
        IntVector2[] gridPositions = new IntVector2[ width * depth ];
        
        gridPositions[ 0 ] = GetGridPosUnderPoint( point );
        // Convert point to have 0,0 at bottom left
        point.x += width / 2;  // Convert to pos from left to right 0 to totalSize
		point.y += height / 2;
        
        Vector3 gridPosCenter = GetGridCenter( gridPositions[ 0 ] );
        int currentIndex = 1;
        for ( int i = 0; i < depth; ++i ) {
            // The centre cell of row 0 is already at index 0, so only later rows add their centre
            // here.
            if ( i > 0 ) {
                gridPositions[ currentIndex++ ] = new IntVector2( gridPositions[ 0 ].X, gridPositions[ 0 ].Y - i );
            }

            for ( int j = 1; j <= width / 2; ++j ) {
                gridPositions[ currentIndex++ ] = new IntVector2( gridPositions[ 0 ].X - j, gridPositions[ 0 ].Y - i );
                gridPositions[ currentIndex++ ] = new IntVector2( gridPositions[ 0 ].X + j, gridPositions[ 0 ].Y - i );
            }
        }
        
        return gridPositions;
    }

    /// <summary>
    /// Looks up each position in GridBuilding and keeps one entry per distinct block. A repeat of a
    /// block already seen adds null instead, and empty cells add nothing, so the list does not line
    /// up index for index with the positions. Returns an empty list without a GridBuilding.
    /// </summary>
    public List<GridBlock> GetBlocksInGridPositions( IntVector2[] gridPositions ) {
        GridBuilding gridBuilding = GetComponent< GridBuilding >();
        if ( !gridBuilding ) {
            return new List< GridBlock >();
        }

        HashSet< GridBlock > encounteredBlocks = new HashSet<GridBlock>();
        List< GridBlock > blocks = new List<GridBlock>();

        for ( int i = 0; i < gridPositions.Length; ++i ) {
            GridBlock block = gridBuilding.GetBlock( gridPositions[ i ].X, gridPositions[ i ].Y );
            if ( block ) {
                if ( encounteredBlocks.Add( block ) ) {
                    blocks.Add( block );
                }
                else {
                    blocks.Add( null ); // Don't add a block twice
                }
            }
        }
		
        return blocks;
    }

    /// <summary>
    /// Blocks under the 2x2 square near the point; repeated blocks appear as null entries.
    /// </summary>
    public List< GridBlock > GetBlocksIn2x2Range( Vector3 point ) {
        GridBuilding gridBuilding = GetComponent< GridBuilding >();
        if ( !gridBuilding ) {
            return new List< GridBlock >();
        }

        IntVector2[] gridPositions = GetGridPositionsIn2x2Range( point );

        return GetBlocksInGridPositions( gridPositions );
    }

    /// <summary>
    /// Blocks in the leftward run of range cells starting under the point.
    /// </summary>
    public List<GridBlock> GetBlocksInHorizontalRange( Vector3 point, int range ) {
        GridBuilding gridBuilding = GetComponent< GridBuilding >();
        if ( !gridBuilding ) {
            return new List< GridBlock >();
        }
        
        IntVector2[] gridPositions = GetGridPositionsInHorizontalRange( point, range );
        
        return GetBlocksInGridPositions( gridPositions );
    }
    
    //Width = width of range - MUST BE AN ODD NUMBER
    //Depth = depth of range - 1 = square
    public List< GridBlock > GetBlocksInVerticalRange( Vector3 point, int width, int depth ) {
        // Blocks in the width-by-depth area below the point, built by
        // GetGridPositionsInVerticalRange.
        GridBuilding gridBuilding = GetComponent< GridBuilding >();
        if ( !gridBuilding ) {
            return new List< GridBlock >();
        }
        
        IntVector2[] gridPositions = GetGridPositionsInVerticalRange( point, width, depth );
        
        return GetBlocksInGridPositions( gridPositions );
    }

    /// <summary>
    /// Centre of a cell relative to the building's centre, the inverse of GetGridPosUnderPoint.
    /// Cell 9 with width 64 and 4-unit cells gives 36 - 32 + 2 = 6, which maps back to cell 9.
    /// </summary>
    public Vector3 GetPositionFromGridPosition(IntVector2 gridPosition) {
        float xPos = (gridPosition.X * blockWidth) - this.width / 2 + blockWidth / 2;
        float yPos = (gridPosition.Y * blockHeight) - this.height / 2 + blockHeight / 2;

        return new Vector3(xPos, yPos, 0);
    }
}
}
