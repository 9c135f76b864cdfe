namespace NSelectApplyInput {
	using System;
	using System.Collections;
	using NBlockCharge;// For the block charge interactions.
	using NBlockInput;// Block press messages.
	using NGridBlocks;// Block selection.
	using NEventSystem;// Block selection event listening.
	using NGridBuilding;// To determine which building is being targeted.
	using NGridInput;
	using NListeningComponent;
	using NSelectedBlock;// For the block selecting singleton.
	using NSharedVisualization;// For firing the blocks.
	using NTargetingInput;
	using NTimeline;
	using NUtilities;// Asserts.
	using UnityEngine;
	
	// Allows you to select and fire blocks.
	public class SelectApplyInput : ListeningComponent {
		// Visual that is active when this block is selected.
		[SerializeField]
		private GameObject selectedIconPrefab;
		
		/// <summary>
		/// Child created from the prefab in Start; Select and Deselect only toggle it, so both need
		/// Start to have run first.
		/// </summary>
		private GameObject selectedIcon;
		
		// Is this block selected?
		private bool isSelected = false;
		
		private bool holding;
		private bool fromBar;
		/// <summary>
		/// Set while a quick-button deselect is pending; cleared by DelayedDeselect 0.2 seconds
		/// later so the same press cannot deselect twice.
		/// </summary>
		private bool deselecting;

		// Fire this block if it can be fired.
		private void Fire(bool isLocalBuilding) {

			// Get the building to query from.
			GameObject building;
			if (isLocalBuilding) {
				building = GridBuilding.PlayerBuilding.gameObject;
			}
			else {
				building = GridBuilding.EnemyBuilding.gameObject;
			}
			
			// Triggers the firing animation on every call, including calls where the touch later
			// falls outside the building.
			BlockVisualization visualization = this.GetComponent<SharedVisualization>().Visualization.GetComponent<BlockVisualization>();
			if (visualization)	{
				if (!visualization.IsFiring)
					visualization.Fire();
			}

			
			// If valid...
			if (building) {
				// Get the current mouse position.
				Vector3 mousePosition = Util.GetMousePositionOnTransform(building.transform);
				// Compute the local building width and height.
				float width = building.GetComponent<UIWidget>().width / 2f;
				float height = building.GetComponent<UIWidget>().height / 2f;
				// The touch must be inside the building widget, whose origin is taken as its
				// centre; for a 200 by 100 widget x must lie in -100..100 and y in -50..50.
				if ((mousePosition.x >= -width) && (mousePosition.x <= width) && (mousePosition.y >= -height) && (mousePosition.y <= height)) {
					// Establish the projectile fire message.
					TargetFireMessage fireMessage = new TargetFireMessage(mousePosition, Timeline.Instance.CurrentTime + 0.7f, Timeline.Instance.CurrentTime, isLocalBuilding);
					
					// Fire the message on the grid building.
					EventSystem eventSystem = this.GetComponent<EventSystem>();
					if (eventSystem) {
						eventSystem.Fire(this.gameObject, fireMessage);
					}
				}
			}
		}
		
		private void Fire() {
			BlockCharge charge = this.GetComponent<BlockCharge>();
			// A block still on cooldown is deselected without firing.
			if (charge && charge.Cooldown > 0)
			{
				Deselect(true);
				return;
			}
			
			if (TargetingInput.dragging)
				return;

			// Tries both buildings; only the one whose bounds contain the touch gets a fire
			// message.
			Fire(true);
			Fire(false);
			Deselect(true);
		}
		
		// Select this block.
		private void Select(bool forceSelect = false) {
			SelectedBlock selectedBlock = this.gameObject.transform.parent.gameObject.GetComponent<SelectedBlock>();
			if (selectedBlock) {
				// Without forceSelect, an existing selection on this building blocks the new one.
				if (selectedBlock.Block) {
					if (forceSelect)
						selectedBlock.Block.GetComponent<SelectApplyInput>().Deselect(false);
					else
						return;
				}
				selectedBlock.Block = this.GetComponent<GridBlock>();
			}
			isSelected = true;
			selectedIcon.SetActive(true);
			// The camera is shown only if the touch is still held 0.2 seconds later and the
			// selection did not come from the bar.
			Invoke("ShowCamera", 0.2f);
		}
		
		private void Update()
		{
			// Recorded every frame so ShowCamera can check the hold state after its delay.
			if (Input.touchCount > 0 || Input.GetMouseButton(0))
				holding = true;
			else
				holding = false;
		}
		
		private void ShowCamera()
		{
			if (holding && !fromBar)
				CameraFollow.isVisible = true;
		}
		
		private IEnumerator WaitDeselect()
		{
			// Waits one frame before clearing the shared selection, so other handlers for the same
			// press still see this block.
			yield return null;

			SelectedBlock selectedBlock = this.gameObject.transform.parent.gameObject.GetComponent<SelectedBlock>();
			if (selectedBlock) {
				selectedBlock.Block = null;
			}
			
			Invoke("DelayedDeselect", 0.2f);
		}
		
		// Handle a block select event.
		private void OnBlockPress(System.Object sender, EventMessage message) {
			if (Application.loadedLevelName.Contains("Build"))
				return;
			
			BlockPressMessage blockPress = (BlockPressMessage) message;
			// A second press on an already-selected block fires after 0.5 seconds instead of
			// reselecting.
			if (isSelected && !blockPress.SelectOnly)	{
				//added delay to sync fire button with slingshot
				Invoke("Fire", 0.5f);
			}
			else
			{
				//If we're trying to select the block but it's on cooldown, lock it out.
				BlockCharge charge = this.GetComponent<BlockCharge>();
				if (charge && charge.Cooldown > 0)
					return;

				Select(blockPress.SelectOnly);
				// Allow fire from bar
				if (sender.ToString().Contains("Button"))
					fromBar = true;
				else
					fromBar = false;
			}
		}
		
		// Handle a select on any block.
		private void OnAnyBlockPress(System.Object sender, EventMessage message) {
			GridPressMessage gridMessage = (GridPressMessage) message;
			
			if (gridMessage.IsPressed == false)
				return;
			
			GridBuilding building = this.gameObject.transform.parent.gameObject.GetComponent<GridBuilding>();
			// Looks up the pressed cell in this block's own building; an empty cell deselects this
			// block.
			GridBlock block = building.GetBlock(gridMessage.Selection.Start.X, gridMessage.Selection.Start.Y);
			if (block == null) {
				Deselect(true);
			}
			if (isSelected && block.gameObject != this.gameObject) {
				Fire();
			}
		}

		private void OnEnemyBlockPress (System.Object sender, EventMessage message) {
			GridPressMessage gridMessage = (GridPressMessage) message;
			
			// Get the enemy building.
			GridBuilding enemyBuilding = GridBuilding.EnemyBuilding;
			
			if (enemyBuilding != null) {
				GridBlock enemyBlock = enemyBuilding.GetBlock(gridMessage.Selection.Start.X, gridMessage.Selection.Start.Y);
				if (enemyBlock == null) {
					Deselect(true);
				}
				// Any press on the enemy building fires a selected block, whether or not a block
				// is in that cell.
				if (isSelected) {
					Fire();
				}
			}
			else {
				Deselect(true);
			}
		}
		
		// Start this instance.
		protected override void Start() {
			base.Start();
			
			// Assert expectations.
			Util.Assert(selectedIconPrefab != null);
			
			// Initialize the selected icon.
			selectedIcon = NGUITools.AddChild(this.gameObject, selectedIconPrefab);
		}
		
		// Listen for events.
		protected override void Listen() {
			EventSystem eventSystem = this.GetComponent<EventSystem>();
			if (eventSystem) {
				eventSystem.Listen(EEventType.BLOCK_PRESS, OnBlockPress);
			}
			
			// We must trigger a deselect when any block is touched.
			EventSystem buildingEventSystem = this.gameObject.transform.parent.gameObject.GetComponent<EventSystem>();
			if (buildingEventSystem) {
				buildingEventSystem.Listen(EEventType.GRID_PRESS, OnAnyBlockPress);
			}
			
			// We must trigger a deselect when any enemy block is touched (to fire).
			GridBuilding enemyBuilding = GridBuilding.EnemyBuilding;
			if (enemyBuilding) {
				EventSystem enemyBuildingEventSystem = enemyBuilding.GetComponent<EventSystem>();
				if (enemyBuildingEventSystem) {
					enemyBuildingEventSystem.Listen(EEventType.GRID_PRESS, OnEnemyBlockPress);
				}
			}
			
			// Global listener, so StopListening must remove it as well or stale blocks keep
			// reacting.
			EventSystem.GlobalListen(EEventType.QUICKBUTTON_PRESSED, DeselectNow);
		}
		
		// Stop listening.
		protected override void StopListening() {
			EventSystem eventSystem = this.GetComponent<EventSystem>();
			if (eventSystem) {
				eventSystem.StopListening (EEventType.BLOCK_PRESS, new ListenerDelegate(OnBlockPress));
			}
			
			EventSystem buildingEventSystem = this.gameObject.transform.parent.gameObject.GetComponent<EventSystem>();
			if (buildingEventSystem) {
				buildingEventSystem.StopListening(EEventType.GRID_PRESS, new ListenerDelegate(OnAnyBlockPress));
			}
			
			GridBuilding enemyBuilding = GridBuilding.EnemyBuilding;
			if (enemyBuilding) {
				EventSystem enemyBuildingEventSystem = enemyBuilding.GetComponent<EventSystem>();
				if (enemyBuildingEventSystem) {
					enemyBuildingEventSystem.StopListening(EEventType.GRID_PRESS, new ListenerDelegate(OnEnemyBlockPress));
				}
			}
			
			EventSystem.GlobalStopListening(EEventType.QUICKBUTTON_PRESSED, DeselectNow);
		}

		public void DeselectNow(System.Object sender, EventMessage message)
		{
			if (!deselecting)
			{
				deselecting = true;
				// Sender names containing a weapon type deselect at once; any other sender only
				// schedules clearing of the pending flag.
				if (sender.ToString().Contains("Ballista") ||
				    		sender.ToString().Contains("Archer") ||
				    		sender.ToString().Contains("Dragon") ||
				    		sender.ToString().Contains("Lightning")||
				    		sender.ToString().Contains("Catapult"))
				{
					Deselect(true);
				}
				else
				{
					Invoke("DelayedDeselect", 0.2f);
				}
			}
		}

		private void DelayedDeselect()
		{
			//prevents an immediate deselect due to quick button selecting the block
			deselecting = false;
		}
		
		// Deselect this block.
		public void Deselect(bool delayedDeselect = true) {
			isSelected = false;
			selectedIcon.SetActive(false);
			
			// The delayed path clears the shared selection a frame later; the immediate path
			// clears it now. Both reset the pending flag after 0.2 seconds.
			if (delayedDeselect)
			{
				StartCoroutine(WaitDeselect());
			}
			else
			{
				SelectedBlock selectedBlock = this.gameObject.transform.parent.gameObject.GetComponent<SelectedBlock>();

				if (selectedBlock) {
					selectedBlock.Block = null;
				}

				Invoke("DelayedDeselect", 0.2f);
			}
		}
	}
}
