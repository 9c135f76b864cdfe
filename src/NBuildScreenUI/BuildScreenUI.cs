/*
 * Acts as the build screen's UI hub, reachable through a static instance set in Start. Assigning
 * Tower hands the tower to both play buttons and the minimap, and wires every radio toggle to the
 * tower's RadioButtonHandler, block selection and drag-drop target. SetTowerHandler repeats that
 * toggle wiring for the current tower. ValidateTower checks the tower for disconnected blocks and
 * a core. It then shows the failure popup, starts the first practice battle directly, or opens the
 * play popup. The remaining methods open info popups or switch scenes.
 */
using UnityEngine;
using System.Collections.Generic;
using NRadioButtonHandler;
using NPlayButton;
using NBuildScreenUI;
using NGridBuilding;
using NBuildingMirror;
using NBlockSelection;
using NImageDragDrop;
using NGridBlocks;
using NBlockDisguise;
using NEventSystem;
using NSceneLoader;
using NNetworkAccount;
using NBuildScreen;
using NBuildingLoader;
using NUtilities;

namespace NBuildScreenUI {
	public class BuildScreenUI : MonoBehaviour {
		
		private static BuildScreenUI instance;
		public static BuildScreenUI Instance {
			get{ return instance; }
		}

		public GameObject dragObject;
		

		[SerializeField]
		private List<UIToggle> radioButtons;
		
		[SerializeField]
		private PlayButton practiceButton;
		[SerializeField]
		private PlayButton playButton;
		
		[SerializeField]
		private BuildingMirror minimap;

		[SerializeField]
		public GameObject playPopup;

		[SerializeField]
		private GameObject invalidPopupContainer;
		[SerializeField]
		private InvalidTowerPopup invalidPopup;

		public GameObject saveLoadPopup;

		[SerializeField]
		public GameObject infoPopupContainer;
		[SerializeField]
		public GameObject coreDisguisePanel;

		[SerializeField]
		private UILabel infoText;

		public GameObject noCraftedPopupContainer;

		public UILabel playerLabel;
		public UILabel playerTitleLabel;

		GameObject tower;
        public GameObject Tower {
			get{ return tower; }
			set{
				tower = value;
				if( practiceButton ) {
					practiceButton.Tower = value;
				}
				if( playButton ) {
					playButton.Tower = value;
				}
				if( minimap ) {
					// This dereferences value without a null check, so assigning null reaches here
					// only if the minimap reference is unset.
					minimap.MirroredBuilding = value.GetComponent<GridBuilding>();
				}
				RadioButtonHandler handler = tower.GetComponent<RadioButtonHandler>();
				if( handler ) {
					for( int i = 0; i < radioButtons.Count; ++i ) {
						UIToggle currentToggle = radioButtons[i];
						
						handler.AddButton( currentToggle );
						
						// The delegate calls the handler's OnValueChange by name, with its first
						// parameter bound to this toggle, so the handler knows which button
						// changed.
						EventDelegate currentRadioButtonEvent = new EventDelegate( handler, "OnValueChange" );
						currentRadioButtonEvent.parameters[0] = new EventDelegate.Parameter( currentToggle, "UIToggle" );
						
						// A null entry is still passed to AddButton above, but it gets no change
						// hook, selection or drop target.
						if( currentToggle == null ) {
							continue;
						}
						
						currentToggle.onChange.Add( currentRadioButtonEvent );
						
						BlockSelection selection = currentToggle.GetComponent<BlockSelection>();
						GridBuilding building = tower.GetComponent<GridBuilding>();
						if( building && selection ) {
							selection.Building = building;
						}
						
						ImageDragDrop imageDragDrop = currentToggle.GetComponent<ImageDragDrop>();
						
						if( imageDragDrop ) {
							imageDragDrop.DropObject = tower;
						}
					}
				}
			}
		}

		/// <summary>
		/// This runs the same toggle wiring as the Tower setter, but leaves the play buttons and
		/// minimap untouched. It does nothing when no tower is assigned.
		/// </summary>
		public void SetTowerHandler() {
			
			if( tower == null ) {
				return;
			}
			RadioButtonHandler handler = tower.GetComponent<RadioButtonHandler>();
			if( handler ) {
				for( int i = 0; i < radioButtons.Count; ++i ) {
					UIToggle currentToggle = radioButtons[i];
					
					handler.AddButton( currentToggle );
					
					EventDelegate currentRadioButtonEvent = new EventDelegate( handler, "OnValueChange" );
					currentRadioButtonEvent.parameters[0] = new EventDelegate.Parameter( currentToggle, "UIToggle" );
					
					if( currentToggle == null ) {
						continue;
					}
					
					currentToggle.onChange.Add( currentRadioButtonEvent );
					
					BlockSelection selection = currentToggle.GetComponent<BlockSelection>();
					GridBuilding building = tower.GetComponent<GridBuilding>();
					if( building && selection ) {
						selection.Building = building;
					}
					
					ImageDragDrop imageDragDrop = currentToggle.GetComponent<ImageDragDrop>();
					
					if( imageDragDrop ) {
						imageDragDrop.DropObject = tower;
					}
				}
			}
		}

        void Start() {
            instance = this;
        }

		public void ValidateTower() {
			// While the tutorial locks input for the battle tutorial, validation continues only
			// when the stored build step is exactly 17 and the craft-load step has not reached 1.
			if( TutorialManager.Instance.tutorialSoCantPressAnything && !TutorialManager.Instance.NoBattleTutorial) {
				if (PlayerPrefs.GetInt("TutorialBuildStepFinished", 0) != 17 || PlayerPrefs.GetInt("TutorialCraftLoadStepFinished", 0) >= 1) {
					return;
				}
			}
			
			// This is set before any check, so it stays set on every path after it, including the
			// early return for a missing building.
			MenuManager.otherMenuOpen = true;
			
			List<string> failures = new List<string>();

			GridBuilding building = tower.GetComponent<GridBuilding>();

			if( building == null ) {
				return; //This happens if the tower somehow gets destroyed before validate is called
			}
			
			//Check for disconnected blocks
			if( building.GetDisconnectedBlocks().Count > 0 ) {
				// Failures are collected as localized strings in check order: the
				// disconnected-block warning comes first, then the missing-core warning.
				failures.Add( LocalizationController.Instance().LocalizedString( "LOC_KEY_Warning_Base" ) );
			}
			
			//Check for a core
			if( building.GetBlocksByType( EBlockType.CORE ).Count == 0 ) {
				failures.Add( LocalizationController.Instance().LocalizedString( "LOC_KEY_Warning_Core" ) );
			}
			
			//If we have failures, show the invalid tower popup
			if( failures.Count > 0 ) {
				invalidPopupContainer.SetActive( true );
				// The popup shows as many of these messages as it has labels.
				invalidPopup.Set( failures );
			}
			else {
				
				//If we haven't finished the build tutorial yet, finish it now before going to battle
				if( PlayerPrefs.GetInt("TutorialBuildDone",0) != 1 && 
				   PlayerPrefs.GetInt("TutorialBuildStepFinished", 0) == 17 && !TutorialManager.Instance.NoBattleTutorial) {
					// This ends the build tutorial: input is unlocked, the panel and particles are
					// hidden, and the particles are moved back to the panel's origin point.
					TutorialManager.Instance.tutorialSoCantPressAnything = false;
					TutorialManager.Instance.panel.gameObject.SetActive(false);
					TutorialManager.Instance.particles.gameObject.SetActive(false);
					TutorialManager.Instance.particles.transform.position = TutorialManager.Instance.panel.GetComponent<TutorialPanel>().particleOrigin.position;
				}

				//Set the name of the tower
				playerLabel.text = NetworkAccount.Instance.Username;
				playerTitleLabel.text = PlayerPrefs.GetString("PlayerTitle", "Recruit");

				// The total block cost of the valid tower is logged as points used.
				int buildingTotal = building.GetBlocksCost();

				Dictionary<string, string> flurryParams = new Dictionary<string, string>( );
				flurryParams.Add( "Amount", buildingTotal.ToString() );
				FlurryAnalytics.Instance().LogEvent( "Points_Used", flurryParams, false );

				//For the first play test only, don't show the popup, just play the game
				if( PlayerPrefs.GetInt("TutorialPlayStepDone",0) != 1 && !TutorialManager.Instance.NoBattleTutorial) {

					//Save the tower as the first slot
					NetworkAccount.Instance.SaveTower( GridBuilding.PlayerBuilding, 0 );

					//Nullify the custom match
					NetworkAccount.Instance.customMatch = null;

					//And then start the battle directly
					if( tower ) {
						// The tower is detached first because DontDestroyOnLoad applies only to
						// root objects; this keeps the tower alive into the Practice scene.
						tower.transform.parent = null;
						DontDestroyOnLoad( tower );
					}
					
					BuildScreen.Instance.EndTime = Util.UnixTime;
					
					// The message carries the time spent building, taken as end time minus start
					// time in Unix time.
					EventSystem.GlobalFire( gameObject, new BuildEndMessage( BuildScreen.Instance.EndTime - BuildScreen.Instance.StartTime ) );

					LoadDelay();
				}
				else {

					//Show the PLAY popup
					playPopup.SetActive( true );
				}
			}
		}
		

		/// <summary>
		/// Despite its name, this loads the Practice scene immediately.
		/// </summary>
		private void LoadDelay() {
			SceneLoader.Instance.LoadScene( "Practice" );
		}

		public void InfoPopup( string info ) {
			infoText.text = info;
			infoPopupContainer.SetActive( true );
		}

		/// <summary>
		/// Before the popup is shown, the player's building is saved to slot 0 and any custom match
		/// is cleared.
		/// </summary>
		public void ShowNoCraftedPopup() {
			NetworkAccount.Instance.SaveTower( GridBuilding.PlayerBuilding, 0 );
			NetworkAccount.Instance.customMatch = null;
			noCraftedPopupContainer.SetActive( true );
		}

		public void CraftingPressed() {
			// When the craft-load tutorial step is 2, that tutorial is marked done before leaving
			// for the Crafting scene.
			if(PlayerPrefs.GetInt("TutorialCraftLoadStepFinished",0) == 2) {
				TutorialManager.Instance.Done( 0 );
			}
	
			SceneLoader.Instance.LoadScene( "Crafting" );
		}
    }
	
	
}
