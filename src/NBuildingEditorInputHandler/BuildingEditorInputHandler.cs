using UnityEngine;
using System.Collections.Generic;
using NBlockCreator;
using NBuildScreenUI;
using NCameraDragHandler;
using NEventSystem;
using NGridBlocks;
using NGridBuilding;
using NGridBuildingVisualization;
using NGridInput;
using NListeningComponent;
using NRadioButtonHandler;
using NUtilities;
using NNotificationText;
using NDiscreteUICameraZoomer;

/// <summary>
/// Bridging class to handle the input from the user and call other components
/// and classes to handle the input's respective actions.  
/// </summary>
namespace NBuildingEditorInputHandler
{
	/// <summary>
	/// Translates grid gestures into editor actions: a tap paints the radio-button selection, hold
	/// then drag paints or erases, a plain drag moves the camera, and a pinch zooms.
	/// </summary>
	class BuildingEditorInputHandler : ListeningComponent
	{
		/// Used to generate the intent for different types of blocks.
		[SerializeField]
		private BlockCreator blockCreator;

		/// For all radio buttons, there are id assignments to "blocks".  This table
		/// converts the radio button id to a block type. 
		[SerializeField]
		private List<EBuildingEditorSelections> blockTypeLookup;

		[SerializeField]
		private UISprite cameraDragScreen;

		/// <summary>
		/// Indexed by block type id. A hold on a block whose type is outside this list, or marked
		/// false, switches to free move instead of paint.
		/// </summary>
		[SerializeField]
		private List<bool> paintableBlockTypes;
		[SerializeField]
		private CorePopup corePopup;

		[SerializeField]
		private PaintIndicator paintIndicator;

		/// The current selection based on the radio buttons.
		private EBuildingEditorSelections selection = EBuildingEditorSelections.WOOD;

		/// The last selection that was held.
		private EBuildingEditorSelections holdSelection;

		public UISprite CameraDragScreen { set { cameraDragScreen = value; } }

		/// <summary>
		/// Given the EBuildingEditorSelections, get the block type for the selection
		/// according to the game's rules, which don't specify a EBuildingEditorSelections
		/// value for empty space.
		/// </summary>
		/// <param name="editSelection">Id of the EBuildingEditorSelections we want the
		/// block type of.</param>
		/// <returns>Block type id of the specified EBuildingEditorSelections</returns>
		private int GetBlockTypeFromEditSelection(EBuildingEditorSelections editSelection)
		{
			// The selection enum is offset by one from block type ids, because the enum reserves a
			// value before the first block. OnGridHold adds the 1 back.
			return (int) editSelection - 1;
		}

		/// <summary>
		/// Given the current selection of the EBuildingEditorSelections, get the
		/// block type id.  This shows the block type that will be drawn.
		/// </summary>
		/// <returns>The block type id associated with the current EBuildingEditorSelections id.</returns>
		private int GetSelectedBlockTypeId()
		{
			return GetBlockTypeFromEditSelection(selection);
		}

		/// <summary>
		/// Given the saved selection of the EBuildingEditorSelections, get the
		/// block type id.  This shows the block type that will be drawn.
		/// </summary>
		/// <returns>The block type id associated with the saved EBuildingEditorSelections id.</returns>
		private int GetHoldSelectedBlockTypeId()
		{
			return GetBlockTypeFromEditSelection(holdSelection);
		}

		/// <summary>
		/// Update the saved selection of the EBuildingEditorSelections.
		/// </summary>
		/// <param name="editSelection">The editor selection of the saved block</param>
		private void HoldSelect(EBuildingEditorSelections editSelection)
		{
			holdSelection = editSelection;
		}

		private void GridScroll(int x, int y)
		{
			// If moving the camera and the camera drag is defined, start the drag.
			if (cameraDragScreen)
			{
				cameraDragScreen.GetComponent<CameraDragHandler>().DragCamera();
			}
		}

		private void OnGridPress(object sender, EventMessage message)
		{
			// Any press hides the paint cursor; a later hold turns it on again.
			paintIndicator.TurnOff();
			GridPressMessage gridPressMessage = (GridPressMessage) message;
			if (gridPressMessage.IsPressed && cameraDragScreen)
			{
				cameraDragScreen.GetComponent<CameraDragHandler>().DragCameraStart();
			}
		}

		/// <summary>
		/// On a draw event (stretch left click), set the blocks in contact with the stretch
		/// line to be the current selection.  The current selection for the block is determined
		/// by the user through radio buttons.
		/// </summary>
		/// <param name="x">The grid x location where the stretch line was active.</param>
		/// <param name="y">The grid y location where the stretch line was active.</param>
		private void GridDraw(int x, int y, EBuildingEditorSelections editSelection)
		{
			// The script that will create the block.
			BlockCreator blockCreator = GetComponent<BlockCreator>();
			if (blockCreator)
			{
				// Place the block based on the current selection.
				switch (editSelection)
				{
					// Any selection other than ERASE is treated as a block type. FREE_MOVE
					// reaching here would therefore create a block of its offset type.
					default:
						GridBlock block = blockCreator.CreateBlock(x, y, GetBlockTypeFromEditSelection(editSelection), true);
						OnBlockCreated(block);
						break;
					case EBuildingEditorSelections.ERASE:
						blockCreator.DestroyBlock(x, y);
						break;
				}
			}
		}

		/// <summary>
		/// When there is a drag, we want to drag the camera, not the blocks.
		/// </summary>
		/// <param name="sender">Reference to the object from the message was fired.</param>
		/// <param name="message">Uses GridDragMessage to gather information about the drag
		/// event like which blocks are being dragged over.</param>
		private void OnGridDrag(object sender, EventMessage message)
		{
			GridDragMessage gridDragMessage = (GridDragMessage) message;
			GridScroll(gridDragMessage.Selection.Start.X, gridDragMessage.Selection.Start.Y);
		}

		/// <summary>
		/// On a hold (stretch + hold left click), save the EBuildingEditor selection.
		/// </summary>
		/// <param name="sender">Reference to the object from the message was fired.</param>
		/// <param name="message">Uses GridDragMessage to gather information about the hold event.</param>
		private void OnGridHold(object sender, EventMessage message)
		{
			GridHoldMessage gridHoldMessage = (GridHoldMessage) message;
			GridBuilding gridBuilding = GetComponent<GridBuilding>();
			if (gridBuilding)
			{
				GridBlock block = gridBuilding.GetBlock(gridHoldMessage.Selection.Start.X, gridHoldMessage.Selection.Start.Y);
				if (block)
				{
					// A hold on a paintable block picks up that block's type as the paint colour
					// for the next hold drag.
					if (paintableBlockTypes != null && (int) block.BlockType < paintableBlockTypes.Count && paintableBlockTypes[(int) block.BlockType])
					{
						HoldSelect((EBuildingEditorSelections) (block.BlockType + 1));
						paintIndicator.PaintMode();
					}
					else
					{
						HoldSelect(EBuildingEditorSelections.FREE_MOVE);
						paintIndicator.TurnOff();
					}
				}
				else
				{
					// During the tutorial, a hold on empty space does not enter erase mode.
					if (TutorialManager.Instance.tutorialSoCantPressAnything) {
						return;
					}
					paintIndicator.EraseMode();
					HoldSelect(EBuildingEditorSelections.ERASE);
					EventSystem.GlobalEventSystem.Fire(gameObject, new NotificationMessage(string.Format("Erasing")));
				}
			}
		}
		
		/// <summary>
		/// On a hold drag (stetch + hold + drag), draw the current EBuildingEditorSelections
		/// selection.
		/// </summary>
		/// <param name="sender">Reference to the object from the message was fired.</param>
		/// <param name="message">Uses GridDragMessage to gather information about the hold
		/// drag event (such as which blocks were draw on).</param>
		private void OnGridHoldDrag(object sender, EventMessage message)
		{
			GridHoldDragMessage gridHoldDragMessage = (GridHoldDragMessage) message;
			// Hold drags paint with the held selection, not the radio-button selection.
			GridDraw(gridHoldDragMessage.Selection.Start.X, gridHoldDragMessage.Selection.Start.Y, holdSelection);
		}
		
		/// <summary>
		/// On a click (left click), draw the current EBuildingEditorSelections selection.
		/// </summary>
		/// <param name="sender">Reference to the object from the message was fired.</param>
		/// <param name="message">Uses GridClickMessage to gather information about the
		/// toggle state of the radio buttons that contains the block selection.</param>
		private void OnGridClick(object sender, EventMessage message)
		{
			GridClickMessage gridClickMessage = (GridClickMessage) message;
			GridDraw(gridClickMessage.Selection.Start.X, gridClickMessage.Selection.Start.Y, selection);
		}

		/// <summary>
		/// Turns off the grid lines.
		/// </summary>
		private void TurnOffGridLines() {
			GridBuildingVisualization gridVisuals = GetComponent<GridBuildingVisualization>();
			if (gridVisuals) {
				gridVisuals.ShowingGridLines = false;
			}
		}

		/// <summary>
		/// Turn on the grid lines.
		/// </summary>
		private void TurnOnGridLines() {
			GridBuildingVisualization gridVisuals = GetComponent<GridBuildingVisualization>();
			if (gridVisuals) {
				gridVisuals.ShowingGridLines = true;
			}
		}
		
		/// <summary>
		/// On a pinch change set the child to the current one selected.  Parent nodes go off screen.
		/// Sets the clamps in the camera drag handler to keep the camera on the tower.
		/// </summary>
		private void OnGridPinch(object sender, EventMessage message)
		{
			GridPinchMessage gridPinchMessage = (GridPinchMessage) message;
			DiscreteUICameraZoomer zoomer = GetComponent<DiscreteUICameraZoomer>();
			
			if (zoomer == null) return;
			// A positive delta zooms in and shrinks the drag screen; anything else, zero included,
			// zooms out.
			if (gridPinchMessage.Delta > 0) {
				if (cameraDragScreen) {
					NUtilities.WidgetResizer resizer = cameraDragScreen.GetComponent<WidgetResizer>();
					if (resizer) {
						resizer.SizeDown();
					}
				}
				zoomer.ZoomIn();
			}
			else {
				if (cameraDragScreen) {
					NUtilities.WidgetResizer resizer = cameraDragScreen.GetComponent<WidgetResizer>();
					if (resizer) {
						resizer.SizeUp();
					}
				}
				zoomer.ZoomOut();
			}

			// cameraDragScreen may be unassigned, as above.
			CameraDragHandler dragHandler = cameraDragScreen ? cameraDragScreen.GetComponent<CameraDragHandler>() : null;
			if (dragHandler) {
				dragHandler.ClampCamera();
				// Zoom level 0 scrolls both ways. Level 2 locks both axes. Other levels scroll
				// only vertically.
				if (zoomer.ZoomLevel > 0) {
					dragHandler.ScrollHorizontally = false;
					if (zoomer.ZoomLevel == 2) {
						dragHandler.ScrollVertically = false;
					} else {
						dragHandler.ScrollVertically = true;
						TurnOnGridLines();
					}
				}
				else {
					dragHandler.ScrollHorizontally = true;
					dragHandler.ScrollVertically = true;
					TurnOnGridLines();
				}
			}
		}

		/// <summary>
		/// On toggle, set the selection based off the radio button that is selected.
		/// </summary>
		private void SetCameraDrag()
		{
			if (!cameraDragScreen) return;
			if (selection == EBuildingEditorSelections.FREE_MOVE)
			{
				cameraDragScreen.gameObject.SetActive(true);
			}
			else 
			{
				cameraDragScreen.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Sets the width and height that is being selected.
		/// </summary>
		private void SetGridInputSelectionDimensions()
		{
			GridInput gridInput = GetComponent<GridInput>();
			if (!gridInput) return;
			BlockCreator blockCreator = GetComponent<BlockCreator>();
			if (blockCreator)
			{
				switch (selection) 
				{
					case EBuildingEditorSelections.FREE_MOVE :
					case EBuildingEditorSelections.ERASE :
						gridInput.SelectionWidth = 1;
						gridInput.SelectionHeight = 1;
						break;
					default:
						IntVector2 dimensions = blockCreator.GetDimensions(GetSelectedBlockTypeId());
						gridInput.SelectionWidth = dimensions.X;
						gridInput.SelectionHeight = dimensions.Y;
						break;
				}
			}
		}

		/// <summary>
		/// If a toggle was turned on, given the id of the toggled radio button, set the selection
		/// to the right type of block.
		/// </summary>
		/// <param name="sender">Reference to the object from the message was fired.</param>
		/// <param name="message">Uses ButtonToggleMessage to gather information about the
		/// toggle state of the radio buttons that contains the block selection.</param>
		private void OnButtonToggle(object sender, EventMessage message)
		{
			ButtonToggleMessage buttonToggleMessage = (ButtonToggleMessage) message;
			if (buttonToggleMessage.ButtonValue)
			{
				// The button id indexes blockTypeLookup directly, so the list must cover every
				// radio button id.
				selection = blockTypeLookup[buttonToggleMessage.ButtonId];
				SetGridInputSelectionDimensions();
			}
		}

		private void OnBlockCreated(GridBlock block) {
			if (block != null && block.BlockType == EBlockType.CORE) {
				Util.Log("core placed");
				EventSystem.GlobalFire(block.gameObject, EEventType.CORE_PLACED);
			}
		}
		
		/// <summary>
		/// On drag drop, create the block at the location where it was dropped.
		/// Places each block one by one.
		/// </summary>
		/// <param name="sender">Reference to the object from the message was fired.</param>
		/// <param name="message">Uses GridDropMessage to gather information about the
		/// gameobject dragged and dropped on the block.</param>
		private void OnDragDrop(object sender, EventMessage message) 		{
			GridDropMessage gridDropMessage = (GridDropMessage) message;
			Transform dragObject = gridDropMessage.DroppedObject;
			NGridBlocks.BlockType buildingBlock = dragObject.gameObject.GetComponent<NGridBlocks.BlockType>();
			if (buildingBlock)
			{
				BlockCreator blockCreator = GetComponent<BlockCreator>();
				if (blockCreator)
				{
					GridBlock block = blockCreator.CreateBlock(gridDropMessage.Selection.Start.X, gridDropMessage.Selection.Start.Y, (int)buildingBlock.TypeBlock, true);
					OnBlockCreated(block);
				}
			}
		}

		protected override void Start() {
			base.Start();
		}
		protected override void OnDisable()
		{
			base.OnDisable();
			// Resets to WOOD, so re-enabling the editor starts from the default selection.
			selection = EBuildingEditorSelections.WOOD;
		}

		/// <summary>
		/// Start listening for actions that will call corresponding functions.
		/// </summary>
		protected override void Listen()
		{
			EventSystem eventSystem = GetComponent<EventSystem>();
			if (eventSystem)
			{
				eventSystem.Listen((int)EEventType.GRID_PRESS, OnGridPress);
				eventSystem.Listen((int)EEventType.GRID_DRAG, OnGridDrag);
				eventSystem.Listen((int)EEventType.GRID_HOLD, OnGridHold);
				eventSystem.Listen((int)EEventType.GRID_HOLD_DRAG, OnGridHoldDrag);
				eventSystem.Listen((int)EEventType.GRID_CLICK, OnGridClick);
				eventSystem.Listen((int)EEventType.GRID_PINCH, OnGridPinch);
				eventSystem.Listen((int)EEventType.BUTTON_TOGGLE, OnButtonToggle);
				eventSystem.Listen((int)EEventType.GRID_DROP, OnDragDrop);
			}
		}

		/// <summary>
		/// Stop listening for actions that will call corresponding functions.
		/// </summary>
		protected override void StopListening()
		{
			EventSystem eventSystem = GetComponent<EventSystem>();
			if (eventSystem)
			{
				eventSystem.StopListening((int)EEventType.GRID_PRESS, OnGridPress);
				eventSystem.StopListening((int)EEventType.GRID_DRAG, OnGridDrag);
				eventSystem.StopListening((int)EEventType.GRID_HOLD, OnGridHold);
				eventSystem.StopListening((int)EEventType.GRID_HOLD_DRAG, OnGridHoldDrag);
				eventSystem.StopListening((int)EEventType.GRID_CLICK, OnGridClick);
				eventSystem.StopListening((int)EEventType.GRID_PINCH, OnGridPinch);
				eventSystem.StopListening((int)EEventType.BUTTON_TOGGLE, OnButtonToggle);
				eventSystem.StopListening((int)EEventType.GRID_DROP, OnDragDrop);
			}
		}
	}
}
