/*
 * Switches a tower object among edit, practice and play modes. It does this by enabling or
 * disabling sibling components and by placing the tower, the camera and an opposing tower. Every
 * public switch first runs the exit step for the stored mode, then stores the new mode, then runs
 * its enter step. The camera transform is static and shared by all instances; it must be set
 * through CameraTransform before practice or play is entered. Practice mode finishes setting up
 * its opposing tower half a second later through Invoke.
 */
using UnityEngine;
using NUtilities; 
using NBlockCreator;
using NRadioButtonHandler;
using NBuildingEditorInputHandler;
using NBuildingLoader;
using NGridBuilding;
using NNetworkAccount;
using NGridBuildingVisualization;
using NPinchInput;
using NTimeline;
using NBlockInput;
using NGridBlocks;
using NEventSystem;
using NOpponentBuilding;

namespace NBuildingMode
{
	public class BuildingMode : MonoBehaviour
	{
		#region static fields
		/// <summary>
		/// This is shared by every BuildingMode instance and is used without a null check by
		/// EnterPlayPractice.
		/// </summary>
		private static Transform cameraTransform = null;
		
		/// <summary>
		/// Both tower heights are equal, so the aspect-ratio check only changes the camera's Z.
		/// </summary>
		private static float widePlayTowerY = 206;
		private static float narrowPlayTowerY = 206;
		
		private static float wideCameraZ = -2900;
		private static float narrowCameraZ = -3300;
		private static float playCameraX = -245.0f;
		#endregion
		
		#region private fields
		[SerializeField]
		private GameObject remoteTower = null;
		[SerializeField]
		private GameObject practiceTower = null;
		/// <summary>
		/// Until the first switch, this holds the enum's default value, and that value is the one
		/// ExitMode dispatches on.
		/// </summary>
		private EBuildingMode buildingMode;
		#endregion
		
		#region static properties
		/// <summary>
		/// An aspect ratio of 1.45 or more selects -2900, and anything lower selects -3300. For
		/// example, 16:9 (about 1.78) gives -2900 and 4:3 (about 1.33) gives -3300.
		/// </summary>
		public static float PlayCameraZ
		{
			get
			{
				return Util.AspectRatio >= 1.45f ? wideCameraZ : narrowCameraZ;
			}
		}
		
		public static float PlayTowerY
		{
			get
			{
				return Util.AspectRatio >= 1.45f ? widePlayTowerY : narrowPlayTowerY;
			}
		}
		#endregion
		
		#region properties
		public static Transform CameraTransform
		{
			set
			{
				cameraTransform = value;
			}
		}
		
		public GameObject PracticeTower
		{
			get
			{
				return practiceTower;
			}
			set
			{
				practiceTower = value;
			}
		}
		
		public GameObject RemoteTower
		{
			get
			{
				return remoteTower;
			}
			set
			{
				remoteTower = value;
			}
		}
		
		public EBuildingMode Mode
		{
			get
			{
				return buildingMode;
			}
		}
		#endregion
		
		#region private methods
		/// <summary>
		/// This must run before buildingMode is overwritten, because it dispatches on the mode
		/// being left. A value outside the three cases reaches the assertion.
		/// </summary>
		private void ExitMode()
		{
			switch(buildingMode)
			{
			case EBuildingMode.EDIT:
				ExitEditMode();
				break;
				
			case EBuildingMode.PRACTICE:
				ExitPracticeMode();
				break;
				
			case EBuildingMode.PLAY:
				ExitPlayMode();
				break;
				
			default:
				Util.Assert(false, "Unsupported building mode");
				break;
			}
		}
		
		/// <summary>
		/// Each component is looked up on this object and skipped if absent. The pinch window set
		/// here is not restored by ExitEditMode.
		/// </summary>
		private void EnterEditMode()
		{
			Util.LogDebug(ELogTag.BUILDING_MODE, "Enter Edit Mode");
			BlockCreator blockCreator = GetComponent<BlockCreator>();
			if(blockCreator)
			{
				blockCreator.enabled = true;
			}
			
			RadioButtonHandler radioHandler = GetComponent<RadioButtonHandler>();
			if(radioHandler)
			{
				radioHandler.enabled = true;
			}
			
			BuildingEditorInputHandler buildingEditorInput = GetComponent<BuildingEditorInputHandler>();
			if(buildingEditorInput)
			{
				buildingEditorInput.enabled = true;
			}
			
			GridBuildingVisualization visualization = GetComponent<GridBuildingVisualization>();
			if(visualization)
			{
				visualization.ShowingGridLines = true;
			}
			
			PinchInput pinch = gameObject.GetComponent<PinchInput>();
			if(pinch)
			{
				pinch.PinchWindow = 0;
			}
		}
		
		/// <summary>
		/// Runs through Invoke by its method name, half a second after EnterPracticeMode, so
		/// renaming it breaks that call. It records TutorialBuildDone in PlayerPrefs and saves. The
		/// copy event is then sent with the practice building's own object as sender while the play
		/// tutorial step is unfinished or debug mode is on; otherwise this tower's object is the
		/// sender.
		/// </summary>
		private void SetupPracticeTower()
		{
			GridBuilding practiceBuilding = practiceTower.GetComponent<GridBuilding>();
			
			PlayerPrefs.SetInt("TutorialBuildDone", 1);
			PlayerPrefs.Save();
			if(PlayerPrefs.GetInt ("TutorialPlayStepDone") != 1 || TutorialManager.Instance.playDebugMode)
			{
				practiceBuilding.OnCopyBuilding(practiceBuilding.gameObject, new EventMessage((int)EEventType.COPY_BUILDING, false));
			}
			else if(practiceBuilding)
			{		
				practiceBuilding.OnCopyBuilding(base.gameObject, new EventMessage((int)EEventType.COPY_BUILDING, false));
			}
			
			// This puts the practice tower at x 1500, opposite this tower at x -1500, at the same
			// height.
			Vector3 position = practiceTower.transform.localPosition;
			position.x = 1500;
			position.y = PlayTowerY;
			position.z = 0;
			practiceTower.transform.localPosition = position;
			
			Quaternion rotation = practiceTower.transform.localRotation;
			rotation.y = -180;
			practiceTower.transform.localRotation = rotation;
			
			// Block input for practice mode is enabled here after the delay, not when the mode is
			// entered.
			BlockInput blockInput = GetComponent<BlockInput>();
			if(blockInput)
			{
				blockInput.enabled = true;
			}
		
			OpponentBuilding opponentBuilding = GetComponent<OpponentBuilding>();
			if(opponentBuilding != null)
			{
				opponentBuilding.Building = practiceTower;
			}
		}
		
		/// <summary>
		/// Camera placement shared by practice and play; it also disables BuildingLoader while
		/// either mode is active.
		/// </summary>
		private void EnterPlayPractice()
		{
			Vector3 position = cameraTransform.localPosition;
			position.x = playCameraX;
			position.y = 0;
			position.z = PlayCameraZ;
			cameraTransform.localPosition = position;
			
			BuildingLoader buildingLoader = GetComponent<BuildingLoader>();
			if(buildingLoader)
			{
				buildingLoader.enabled = false;
			}
		}
		
		private void EnterPracticeMode()
		{
            Debug.Log ("Enter Practice Mode");
            Util.LogDebug(ELogTag.BUILDING_MODE, "Enter Practice Mode");
			EnterPlayPractice();
			
			// This tower moves to the left slot at x -1500; the practice tower takes x 1500 once
			// SetupPracticeTower runs.
			Vector3 position = gameObject.transform.localPosition;
			position.x = -1500;
			position.y = PlayTowerY;
			position.z = 0;			
			gameObject.transform.localPosition = position;

			// The tower is activated before the delayed setup so that setup can reach its
			// components.
			practiceTower.SetActive(true);

			Invoke("SetupPracticeTower", 0.5f);	
			
			NGridCameraDragger.GridCameraDragger dragger = gameObject.GetComponent<NGridCameraDragger.GridCameraDragger>();
			if(dragger)
			{
				dragger.enabled = true;
			}

			PinchInput pinch = gameObject.GetComponent<PinchInput>();
			if(pinch)
			{
				pinch.PinchWindow = 0;
			}
		}
		
		/// <summary>
		/// Like practice mode, except the opponent is the remote tower, which is moved only if
		/// assigned. Block input is enabled at once.
		/// </summary>
		private void EnterPlayMode()
		{
			Util.LogDebug(ELogTag.BUILDING_MODE, "Enter Play Mode");
			EnterPlayPractice();
			
			Vector3 position = gameObject.transform.localPosition;
			position.x = -1500;
			position.y = PlayTowerY;
			position.z = 0;
			gameObject.transform.localPosition = position;
			
			if(remoteTower)
			{
				position = remoteTower.transform.localPosition;
				position.x = 1500;
				position.y = PlayTowerY;
				position.z = 0;
				remoteTower.transform.localPosition = position;
			}
			
			BlockInput blockInput = GetComponent<BlockInput>();
			if(blockInput)
			{
				blockInput.enabled = true;
			}
			
			NGridCameraDragger.GridCameraDragger dragger = gameObject.GetComponent<NGridCameraDragger.GridCameraDragger>();
			if(dragger)
			{
				dragger.enabled = true;
			}
			
			PinchInput pinch = gameObject.GetComponent<PinchInput>();
			if(pinch)
			{
				pinch.PinchWindow = 0;
			}
		}
		
		/// <summary>
		/// Reverses the component toggles and grid lines of EnterEditMode.
		/// </summary>
		private void ExitEditMode()
		{
			Util.LogDebug(ELogTag.BUILDING_MODE, "Exit Edit Mode");
			BlockCreator blockCreator = GetComponent<BlockCreator>();
			if(blockCreator)
			{
				blockCreator.enabled = false;
			}
			
			RadioButtonHandler radioHandler = GetComponent<RadioButtonHandler>();
			if(radioHandler)
			{
				radioHandler.enabled = false;
			}
			
			BuildingEditorInputHandler buildingEditorInput = GetComponent<BuildingEditorInputHandler>();
			if(buildingEditorInput)
			{
				buildingEditorInput.enabled = false;
			}
			
			GridBuildingVisualization visualization = GetComponent<GridBuildingVisualization>();
			if(visualization)
			{
				visualization.ShowingGridLines = false;
			}
		}
		
		/// <summary>
		/// Disables block input and fires a block press carrying null on this object's EventSystem.
		/// The practice tower is neither moved nor deactivated.
		/// </summary>
		private void ExitPracticeMode()
		{
			Util.LogDebug(ELogTag.BUILDING_MODE, "Exit Practice Mode");
			BlockInput blockInput = GetComponent<BlockInput>();
			if(blockInput)
			{
				blockInput.enabled = false;
			}
			
			EventSystem eventSystem = GetComponent<EventSystem>();
			if(eventSystem)
			{
				eventSystem.Fire(gameObject, new BlockPressMessage(null));
			}
		}
		
		/// <summary>
		/// The same steps as ExitPracticeMode.
		/// </summary>
		private void ExitPlayMode()
		{
			Util.LogDebug(ELogTag.BUILDING_MODE, "Exit Play Mode");
			BlockInput blockInput = GetComponent<BlockInput>();
			if(blockInput)
			{
				blockInput.enabled = false;
			}
			
			EventSystem eventSystem = GetComponent<EventSystem>();
			if(eventSystem)
			{
				eventSystem.Fire(gameObject, new BlockPressMessage(null));
			}
		}
		#endregion
		
		#region public methods
		/// <summary>
		/// The order matters: exit on the old mode, store the new one, then enter.
		/// </summary>
		public void SwitchToEdit()
		{
			ExitMode();
						
			buildingMode = EBuildingMode.EDIT;
			EnterEditMode();
		}
		
		public void SwitchToPractice()
		{
			ExitMode();
						
			buildingMode = EBuildingMode.PRACTICE;
			EnterPracticeMode();
		}
		
		public void SwitchToPlay()
		{	
			ExitMode();
						
			buildingMode = EBuildingMode.PLAY;
			EnterPlayMode();
		}
		
		/// <summary>
		/// The parameter shadows the field. The switch reads the requested mode, and each SwitchTo
		/// call updates the field.
		/// </summary>
		public void SwitchMode(EBuildingMode buildingMode)
		{
			switch(buildingMode)
			{
			case EBuildingMode.EDIT:
				SwitchToEdit();
				break;
				
			case EBuildingMode.PRACTICE:
				SwitchToPractice();
				break;
				
			case EBuildingMode.PLAY:
				SwitchToPlay();
				break;
				
			default:
				Util.Assert(false, "Unsupported building mode");
				break;
			}
		}
		#endregion
	}
}
