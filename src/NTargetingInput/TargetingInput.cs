/*
 * Moves a targeting marker that belongs to a block and turns its release into a fire command on
 * the battle grids. Listen ties press handling to the parent block's event system, and drag and
 * release handling to the grandparent grid's event system. A press recenters the marker. Each drag
 * moves it to the pointer and sets the shared dragging flag. A release sends a TargetFireMessage
 * for each grid under the pointer, hides the marker and raises AIMING_STOP, and the Practice
 * tutorial steps advance along this path.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using NTargetingInput;

namespace NTargetingInput {
	internal class TargetingInput : NListeningComponent.ListeningComponent {

		/// <summary>
		/// Static, so every instance shares one value; it is written by presses, drags and Update.
		/// </summary>
		public static bool dragging = false;
		private bool didDrag;

		/// <summary>
		/// Requires the object to sit at least two levels deep: the parent carries the block event
		/// system and the grandparent the grid event system, and a missing level throws before the
		/// null checks are reached.
		/// </summary>
		protected override void Listen() {
			NEventSystem.EventSystem blockPressEventSystem = this.gameObject.transform.parent.gameObject.GetComponent<NEventSystem.EventSystem>();
			if (blockPressEventSystem) {				
				blockPressEventSystem.Listen(NEventSystem.EEventType.BLOCK_PRESS, this.OnBlockPress);
			}

			NEventSystem.EventSystem gridDragHoldEventSystem = this.gameObject.transform.parent.parent.gameObject.GetComponent<NEventSystem.EventSystem>();
			if (gridDragHoldEventSystem) {				
				gridDragHoldEventSystem.Listen(NEventSystem.EEventType.GRID_DRAG, this.OnBlockDrag);
				gridDragHoldEventSystem.Listen(NEventSystem.EEventType.GRID_HOLD_DRAG, this.OnBlockDrag);
				gridDragHoldEventSystem.Listen(NEventSystem.EEventType.GRID_PRESS, this.OnBlockRelease);
			}
		}

		/// <summary>
		/// Mirrors Listen event for event with the same handlers, so each subscription made there
		/// has a matching removal.
		/// </summary>
		protected override void StopListening() {
			NEventSystem.EventSystem blockPressEventSystem = this.gameObject.transform.parent.gameObject.GetComponent<NEventSystem.EventSystem>();
			if (blockPressEventSystem) {
				blockPressEventSystem.StopListening(NEventSystem.EEventType.BLOCK_PRESS, this.OnBlockPress);
			}
			
			NEventSystem.EventSystem gridDragHoldEventSystem = this.gameObject.transform.parent.parent.gameObject.GetComponent<NEventSystem.EventSystem>();
			if (gridDragHoldEventSystem) {
				gridDragHoldEventSystem.StopListening(NEventSystem.EEventType.GRID_DRAG, this.OnBlockDrag);
				gridDragHoldEventSystem.StopListening(NEventSystem.EEventType.GRID_HOLD_DRAG, this.OnBlockDrag);
				gridDragHoldEventSystem.StopListening(NEventSystem.EEventType.GRID_PRESS, this.OnBlockRelease);	
			}
		}

		private void OnBlockPress(object sender, NEventSystem.EventMessage message) {
			NBlockCharge.BlockCharge blockCharge = this.gameObject.transform.parent.GetComponent<NBlockCharge.BlockCharge>();
			// A block still on cooldown ignores the press, leaving the marker where it is and both
			// flags untouched.
			if (blockCharge && blockCharge.Cooldown > 0) {
				return;
			}
			
			didDrag = false;
			dragging = false;
			
			CameraFollow.isVisible = false;

			NBlockInput.BlockPressMessage blockPressMessage = (NBlockInput.BlockPressMessage)message;
			this.gameObject.transform.localPosition = Vector3.zero;
		}

		private void OnBlockDrag(object sender, NEventSystem.EventMessage message) {
			Drag();
		}	

		private void OnDrag() {
			Drag();
		}

		/// <summary>
		/// While the marker is active this sets dragging every frame, so a false written by a press
		/// holds only until the next frame in that state.
		/// </summary>
		private void Update() {
			if (gameObject.activeInHierarchy) {
				dragging = true;
			}
		}

		private void Drag() {
			NSelectApplyInput.SelectApplyInput selectApplyInput = this.gameObject.transform.parent.GetComponent<NSelectApplyInput.SelectApplyInput>();
			if (selectApplyInput) {
				selectApplyInput.Deselect(false);
			}

			// Assumes the parent has a SharedVisualization with its Visualization set; Loading()
			// is only called when the block is not already loading.
			NSharedVisualization.BlockVisualization blockVisualization = this.gameObject.transform.parent.gameObject.GetComponent<NSharedVisualization.SharedVisualization>().Visualization.GetComponent<NSharedVisualization.BlockVisualization>();
			if (blockVisualization && !blockVisualization.IsLoading) {
				blockVisualization.Loading();
			}

			// Set the position to the mouse position
			this.transform.localPosition = NUtilities.Util.GetMousePositionOnTransform(this.transform.parent);
			didDrag = true;
			
			dragging = true;

			// Tutorial hand-off: in Practice, while step 4 is the last finished step, a drag
			// records step 5, closes the popup and marks tutorial 0 done.
			if (PlayerPrefs.GetInt("TutorialPlayStepDone", 0) != 1 && Application.loadedLevelName == "Practice" &&
			    PlayerPrefs.GetInt("TutorialPlayStepFinished", 0) == 4) {
				PlayerPrefs.SetInt("TutorialPlayStepFinished", 5);
				NorraRel.BBPopUpManager.Instance.HidePopup(false);
				TutorialManager.Instance.Done(0);
			}

			CameraFollow.isVisible = true;			
		}

		private void Fire(bool isLocalBuilding) {
			NSharedVisualization.BlockVisualization blockVisualization = this.gameObject.transform.parent.gameObject.GetComponent<NSharedVisualization.SharedVisualization>().Visualization.GetComponent<NSharedVisualization.BlockVisualization>();
			if (blockVisualization && !blockVisualization.IsFiring) {
				blockVisualization.Fire();
			}

			GameObject grid;
			if (isLocalBuilding) {
				grid = NGridBuilding.GridBuilding.PlayerBuilding.gameObject;
			}
			else {
				grid = NGridBuilding.GridBuilding.EnemyBuilding.gameObject;
			}

			NEventSystem.EventSystem eventSystem = this.gameObject.transform.parent.gameObject.GetComponent<NEventSystem.EventSystem>();
			if (grid) {
				Vector3 mousePositionOnGrid = NUtilities.Util.GetMousePositionOnTransform(grid.transform);
				// The bounds are symmetric around the grid's local origin, so a 400 by 300 widget
				// accepts x from -200 to 200 and y from -150 to 150.
				float halfWidth = grid.GetComponent<UIWidget>().width / 2.0f;
				float halfHeight = grid.GetComponent<UIWidget>().height / 2.0f;
				// Fire if the user is over the grid
				if (mousePositionOnGrid.x >= -halfWidth && mousePositionOnGrid.x <= halfWidth && mousePositionOnGrid.y >= -halfHeight && mousePositionOnGrid.y <= halfHeight) {
					// The message carries the current timeline time plus 0.7, the current time
					// itself, and which grid was hit.
					TargetFireMessage targetFireMessage = new TargetFireMessage(mousePositionOnGrid, NTimeline.Timeline.Instance.CurrentTime + 0.7f, NTimeline.Timeline.Instance.CurrentTime, isLocalBuilding);
		    
					if (eventSystem) {
						eventSystem.Fire(this.gameObject, targetFireMessage);
					}
				}
			}
		}

		/// <summary>
		/// Both grids are tried, so a release over either one fires. In Practice, before tutorial
		/// step 4 is finished, this returns early and the marker stays active with no AIMING_STOP.
		/// </summary>
		private void Fire() {
			if (PlayerPrefs.GetInt("TutorialPlayStepDone", 0) != 1 && Application.loadedLevelName == "Practice" &&
			    PlayerPrefs.GetInt("TutorialPlayStepFinished", 0) < 4) {
				return;
			}
			
			Fire (true);
			Fire (false);

			this.gameObject.SetActive(false);

			NEventSystem.EventSystem eventSystem = this.gameObject.transform.parent.gameObject.GetComponent<NEventSystem.EventSystem>();
			if (eventSystem) {
				eventSystem.Fire(this.gameObject.transform.parent.gameObject, NEventSystem.EEventType.AIMING_STOP);
			}
		}

		private void OnPress(bool isPressed) {
			if (!isPressed) {
				Fire();
			}
			else {
				didDrag = false;
				dragging = false;
			}
		}

		private void OnBlockRelease(object sender, NEventSystem.EventMessage message) {
			NGridInput.GridPressMessage gridPressMessage = (NGridInput.GridPressMessage)message;

			// Release events should only be handled, not press
			if (gridPressMessage.IsPressed) {
				return;	
			}

			Fire();

			// Step 5 is recorded by Drag, so in Practice a release after the tutorial drag opens
			// tutorial 33.
			if (PlayerPrefs.GetInt("TutorialPlayStepDone", 0) != 1 && Application.loadedLevelName == "Practice" &&
			    PlayerPrefs.GetInt("TutorialPlayStepFinished", 0) == 5) {
				TutorialManager.Instance.ShowTutorial(33, "game");	
			}

			CameraFollow.isVisible = false;
		}
	}
}
