/*
 * Runs the online match screen. Start takes the scene object named "Tower", or spawns the default
 * prefab if none exists, and registers it as the player building. It links the camera, dragger,
 * zoomer and the two towers to each other, then switches the tower into play mode one frame later.
 * During the match, other scripts call the Increment methods; their counts feed the analytics
 * events and the EndGameMessage fired by EndGame. When the opponent leaves, a popup appears, and
 * three seconds later the screen either destroys the remote core (EndNow) or returns to the Build
 * scene through BackButton and LeaveGame.
 */
namespace NPlayScreen
{
	using UnityEngine;
	using System.Collections;
	using System;
	using System.Collections.Generic;
	using AgoraGames.Hydra;
	using NBlockHealth;
	using NBlockCreator;
	using NBuildingMode;
	using NCameraDragHandler;
	using NDiscreteUICameraZoomer;
	using NEventSystem;
	using NGridBlocks;
	using NGridBuilding;
	using NGridCameraDragger;
	using NNetworkAccount;
	using NNetworkMatch;
	using NOpponentBuilding;
	using PathologicalGames;
	using NSelfDestructBlock;
	using NSceneLoader;
	using NSharedVisualization;
	using NTimeline;
	using NorraRel;

	public class PlayScreen : MonoBehaviour
	{
		// Singleton
		private static PlayScreen instance;
		
		/// <summary>
		/// Stays null until Awake runs and is never reset here, so callers must not read it before
		/// this screen has awoken.
		/// </summary>
		public static PlayScreen Instance
		{
			get 
			{
				return instance;
			}
		}
		
		/// <summary>
		/// The opponent's tower. Awake publishes its GridBuilding as the enemy building, and EndNow
		/// searches it for the core, so it must be assigned before EndNow runs.
		/// </summary>
		[SerializeField]
		private GameObject remoteTower;

		/// <summary>
		/// Positioned by DelayCam and handed to the zoomer and to BuildingMode as the camera to
		/// drive.
		/// </summary>
		[SerializeField]
		private Transform playCamera;

		/// <summary>
		/// Instantiated only when Start finds no object named "Tower".
		/// </summary>
		[SerializeField]
		private GameObject defaultTowerPrefab;
		
		[SerializeField]
		private CameraDragHandler cameraDragHandler;
		
		/// <summary>
		/// The player's tower, found or spawned in Start. SwitchToPlayMode uses it without a null
		/// check, and that coroutine only starts once a tower exists.
		/// </summary>
		private GameObject tower;

		/// <summary>
		/// Per-match counters raised by the Increment methods. They start at zero, nothing here
		/// resets them, and they are read by FlurrySendTowerData and EndGame.
		/// </summary>
		private int archerShots;
		private int catapultShots;
		private int dragonsFireShots;
		private int lightningStormShots;
		private int ballistaShots;
		private int shieldsUsed;
		private int healsUsed;
		private int nullMagicsUsed;

		/// <summary>
		/// Confirmation panel opened by QuitPressed. Update reads it every frame, so it must be
		/// assigned.
		/// </summary>
		public GameObject quitScreen;

		/// <summary>
		/// When true, both leave handlers return before showing a second popup.
		/// </summary>
		private bool showingLeaveMsg = false;
		
		/// <summary>
		/// Sets the singleton and the enemy building in Awake, so they are ready before any Start
		/// method reads them.
		/// </summary>
		private void Awake()
		{
			instance = this;

			if(remoteTower)
			{
				GridBuilding.EnemyBuilding = remoteTower.GetComponent<GridBuilding>();
			}
		}

		/// <summary>
		/// Builds one analytics event that describes the building's makeup. For each block type it
		/// records the total, and when some blocks are dead it also records dead and alive counts.
		/// For example, 5 blocks of a type with 2 inactive gives Name=5, Name_Dead=2, Name_Alive=3.
		/// Dictionary.Add throws on a repeated key, so no two block type names may match each other
		/// or "Player".
		/// </summary>
		public void FlurrySendTowerData(string eventName, GridBuilding building)
		{
			int numBlockTypes = Enum.GetValues(typeof(EBlockType)).Length;


			Dictionary<string,string> articleParam = new Dictionary<string,string>();
			if (AgoraGames.Hydra.Client.Instance != null)
			{
				articleParam.Add("Player", AgoraGames.Hydra.Client.Instance.MyAccount.Identity.UserName);	
			}
			// Casts each index 0..N-1 to EBlockType, which covers every type only if the enum
			// values run contiguously from zero.
			for(int i = 0; i< numBlockTypes; ++i)
			{
				EBlockType blockType = (EBlockType)i;
				List<GridBlock> blocks = building.GetBlocksByType(blockType);
				int numDead = 0;

				foreach(GridBlock block in blocks)
				{
					// A block counts as dead if its object is inactive or if it carries a
					// Rigidbody2D.
					if(!block.gameObject.activeSelf)
					{
						numDead++;
					}
					else if(block.GetComponent<Rigidbody2D>() != null)
					{
						numDead++;
					}
				}
				
				articleParam.Add(BlockType.GetBlockTypeName(blockType), blocks.Count.ToString());
				if(numDead > 0)
				{
					articleParam.Add(BlockType.GetBlockTypeName(blockType) + "_Dead", numDead.ToString());
					articleParam.Add(BlockType.GetBlockTypeName(blockType) + "_Alive", (blocks.Count - numDead).ToString());
				}
			}
			
			// The seven shot and use counts are all added, zeros included, as soon as any one of
			// them is nonzero; otherwise none are added.
			if(archerShots > 0 || catapultShots > 0
			   || dragonsFireShots > 0 || lightningStormShots > 0 || ballistaShots > 0
			   || shieldsUsed > 0 || healsUsed > 0)
			{
				articleParam.Add("Archer_Shots_Fired", archerShots.ToString());
				articleParam.Add("Catapult_Shots_Fired", catapultShots.ToString());
				articleParam.Add("Dragon_Shots_Fired", dragonsFireShots.ToString());
				articleParam.Add("LightingStorm_Shots_Fired", lightningStormShots.ToString());
				articleParam.Add("Ballista_Shots_Fired", ballistaShots.ToString());
				articleParam.Add("Shields_Used", shieldsUsed.ToString());
				articleParam.Add("Heals_Used", healsUsed.ToString());
			}
			
			FlurryAnalytics.Instance().LogEvent(eventName, articleParam, false);			
		}

		/// <summary>
		/// Callback handed to ShowMessage so that pressing the popup's button runs no extra action.
		/// </summary>
		void NoAction()
		{
			//do nothing
		}

		/// <summary>
		/// Handles a match that has no opponent: it shows a popup, marks the opponent as gone,
		/// calls ResetPuns, and leaves after three seconds. In a non-friend match it also counts
		/// every craftable block in the player building per item and sends those counts in one bulk
		/// call. For example, three craftable blocks of one item plus one non-craftable block sends
		/// {item: 3}.
		/// </summary>
		public void EmptyMatch()
		{
			BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Empty_Error"), NoAction, null, false, false, null, -1f);
			NetworkMatch.GetNetworkMatch().OpponentLeftMatch();
			PunsNetworkManager.Instance().ResetPuns();
			
			if(NetworkMatch.GetNetworkMatch().IsFriendMatch())
			{
				Debug.Log("Friend Match Dont Add items");
			}
			else
			{
				GridBuilding playerBuilding = GridBuilding.PlayerBuilding;
				Dictionary<PlaceableItems, ItemModel> myModels = GameDataManager.Instance().placeableItemsDictionary;
				Dictionary<PlaceableItems, int> itemsToScore = new Dictionary<PlaceableItems, int>();
				foreach (KeyValuePair< int, GridBlock> pair in playerBuilding.Blocks)
				{
					GridBlock block = pair.Value;
					PlaceableItems myItem =  GameDataManager.BlockTypeToPlaceableItems(block.BlockType);//get enum from block
					// Throws KeyNotFoundException if a block's item has no entry in the placeable
					// item dictionary.
					ItemModel model = myModels[myItem];

					
					if(model.isCraftable)
					{
						if( itemsToScore.ContainsKey(myItem))
						{
							itemsToScore[myItem]++;
						}
						else
						{
							itemsToScore.Add(myItem, 1);
						}
					}
				}
				NetworkAccount.Instance.AddPlaceableItemBluk(itemsToScore, null);
			}

			// Invoke looks the method up by its string name, so renaming EndNowEmpty breaks this
			// call silently.
			Invoke ("EndNowEmpty",3.0f);

			Dictionary<string,string> articleParam = new Dictionary<string,string>();
			// The elapsed time is logged as "0" here, unlike the formatted clock used by the other
			// leave handlers.
			articleParam.Add("Time", "0");
			articleParam.Add("ConnectionStatus", "EmptyMatch");
			FlurryAnalytics.Instance().LogEvent("Opponent_Forfit_Game",articleParam, false);
		}
		
		/// <summary>
		/// Listener registered in Start for LEAVE_MATCH. It ignores events that are not remote and
		/// events that arrive during matchmaking. Otherwise it shows the popup and, three seconds
		/// later, calls EndNow.
		/// </summary>
		private void OnLeaveMatch(object sender, EventMessage message)
		{
			if(message.Remote == false)
				return;
			if(NetworkMatch.inMatchmaking == true)
			{
				return;
			}

			if(this.showingLeaveMsg) return;

			BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Left_Error"), NoAction, null, false, false, null, -1f);

			NetworkMatch.GetNetworkMatch().OpponentLeftMatch();

			//quit out, go dark
			Invoke ("EndNow",3.0f);


			// Converts the timeline clock to HH:MM:SS. For example, 3725.4 s becomes "01:02:05".
			// Milliseconds are passed in but have no slot in the format string, and Hours wraps
			// after 24.
			TimeSpan t = TimeSpan.FromSeconds( (double)Timeline.Instance.CurrentTime );
			string gameTime = string.Format("{0:D2}:{1:D2}:{2:D2}", 
			                                t.Hours, 
			                                t.Minutes, 
			                                t.Seconds, 
			                                t.Milliseconds);

			Dictionary<string,string> articleParam = new Dictionary<string,string>();
			articleParam.Add("Time", gameTime);

			// Only LAN and carrier reachability get their own labels; every other value is logged
			// as "None".
			switch(Application.internetReachability)
			{
			case NetworkReachability.ReachableViaLocalAreaNetwork:
				articleParam.Add("ConnectionStatus", "Wifi");
				break;
			case NetworkReachability.ReachableViaCarrierDataNetwork:
				articleParam.Add("ConnectionStatus", "Cell");
				break;
			default:
				articleParam.Add("ConnectionStatus", "None");
				break;
			}
			FlurryAnalytics.Instance().LogEvent("Opponent_Forfit_Game",articleParam, false);
		}
		
		/// <summary>
		/// Matches OnLeaveMatch, but it skips the remote and matchmaking checks and logs
		/// "Opponent_Dropped_Game" instead. It schedules EndNow only after logging.
		/// </summary>
		public void ShowLeaveMessage()
		{
			if(this.showingLeaveMsg) return;

			BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Left_Error"), NoAction, null, false, false, null, -1f);
			
			NetworkMatch.GetNetworkMatch().OpponentLeftMatch();

			TimeSpan t = TimeSpan.FromSeconds( (double)Timeline.Instance.CurrentTime );
			string gameTime = string.Format("{0:D2}:{1:D2}:{2:D2}", 
			                                t.Hours, 
			                                t.Minutes, 
			                                t.Seconds, 
			                                t.Milliseconds);
			
			Dictionary<string,string> articleParam = new Dictionary<string,string>();
			articleParam.Add("Time", gameTime);

			switch(Application.internetReachability)
			{
			case NetworkReachability.ReachableViaLocalAreaNetwork:
				articleParam.Add("ConnectionStatus", "Wifi");
				break;
			case NetworkReachability.ReachableViaCarrierDataNetwork:
				articleParam.Add("ConnectionStatus", "Cell");
				break;
			default:
				articleParam.Add("ConnectionStatus", "None");
				break;
			}
			FlurryAnalytics.Instance().LogEvent("Opponent_Dropped_Game",articleParam, false);

			Invoke ("EndNow",3.0f);
		}
		
		/// <summary>
		/// Scheduled by EmptyMatch; leaves the match directly instead of destroying a core.
		/// </summary>
		public void EndNowEmpty()
		{
			BackButton();
		}
		
		/// <summary>
		/// Kills the opponent's core by setting its health to zero. It fires DAMAGE_BLOCK on the
		/// tower and then the core, then DESTROY_BLOCK on the core. It plays the destroy sound
		/// unless the timeline is in the past, then hides the block and its shared visualization.
		/// Finally it fires DESTROY_BLOCK and POST_DESTROY_BLOCK on the tower and collapses the
		/// blocks that are now disconnected. The core's parent needs an EventSystem, and the core
		/// needs BlockHealth and EventSystem components.
		/// </summary>
		public void EndNow()
		{
			// GetComponentInChildren skips inactive objects, so a core that is already deactivated
			// sends control to the global CoreDestroyedMessage branch instead.
			SelfDestructBlock core = remoteTower.GetComponentInChildren<SelfDestructBlock>();
			if(core != null)
			{
				core.gameObject.GetComponent<BlockHealth>().health = 0;
				
				GameObject coreBlock = core.gameObject;
				
				BlockHealth coreBlockHealth = coreBlock.GetComponent<BlockHealth>();
				
				EventSystem towerEventSystem = coreBlock.transform.parent.gameObject.GetComponent<EventSystem>();
				EventSystem coreBlockEventSystem = coreBlock.GetComponent<EventSystem>();
				
				towerEventSystem.Fire( coreBlock, EEventType.DAMAGE_BLOCK);
				coreBlockEventSystem.Fire( coreBlock, EEventType.DAMAGE_BLOCK);
				
				if(coreBlockEventSystem)
				{				
					coreBlockEventSystem.Fire( coreBlock, EEventType.DESTROY_BLOCK);
				}
				
				if(coreBlockHealth.DestroySound != CSSoundManager.Sounds.NONE && !Timeline.Instance.InPast)
				{
					CSSoundManager.Instance.playSound(coreBlockHealth.DestroySound, 0f, true);
				}
				
				coreBlock.SetActive(false);
				
				SharedVisualization vis = coreBlock.GetComponent<SharedVisualization>();
				if(vis)
				{
					vis.Visualization.gameObject.SetActive(false);	
				}
				
				towerEventSystem.Fire( coreBlock, EEventType.DESTROY_BLOCK);
				towerEventSystem.Fire( coreBlock, EEventType.POST_DESTROY_BLOCK);
				
				remoteTower.GetComponent<GridBuilding>().ForceDestoryCollapseDisconnectedBlocks();
			}
			else
			{
				EventSystem.GlobalFire( gameObject, new CoreDestroyedMessage(true) );
			}
		}
		
		void Start()
		{
			// Registers the opponent-leave handler before anything else in Start can end the
			// match.
			EventSystem.GlobalListen(EEventType.LEAVE_MATCH, new ListenerDelegate(OnLeaveMatch));

			// Turning the account object off and back on reruns its OnDisable and OnEnable
			// handlers.
			NetworkAccount.Instance.gameObject.SetActive(false);
			NetworkAccount.Instance.gameObject.SetActive(true);
			
			Application.targetFrameRate = 60;
			Input.multiTouchEnabled = false;
			// GameObject.Find only returns active objects, so an inactive "Tower" leads to the
			// default prefab being spawned instead.
			tower = GameObject.Find("Tower");
			
			if(!tower && defaultTowerPrefab)
			{
				tower = (GameObject)Instantiate(defaultTowerPrefab);
			}
			
			if(tower)
			{
				GridBuilding.PlayerBuilding = tower.GetComponent<GridBuilding>();

				tower.transform.parent = gameObject.transform;

				//hack for problems with the shader on first play, assigns it colors first
				tower.SetActive(false);
				tower.SetActive(true);
				
				// Passing true also resets inactive children to layer 0.
				foreach(Transform t in tower.GetComponentsInChildren<Transform>(true))
				{
					t.gameObject.layer = 0;//default
				}

				// Logs the starting layout and fires the block breakdown before the archer added
				// below exists, so neither includes it.
				FlurrySendTowerData("Online_Match_Started", GridBuilding.PlayerBuilding);
				
				EventSystem.GlobalFire( gameObject, new BlockBreakdownMessage(GridBuilding.PlayerBuilding ));
	
				Invoke("DelayCam",1f);
				
				SceneLoader.Instance.AnimateOut(.0f);
				
				GridBuilding newGridBuilding = tower.GetComponent<GridBuilding>();

				//Creation System hack
				if(newGridBuilding)
				{
					// Widens the grid by two and places an archer at the old width on row 0. For
					// example, width 8 becomes 10 and the archer goes to column 8.
					newGridBuilding.Width += 2;
					BlockCreator blockCreator = newGridBuilding.GetComponent<BlockCreator>();

					if(blockCreator)
					{

						blockCreator.CreateBlock(newGridBuilding.Width - 2, 0, EBlockType.ARCHER, false);
					}
				}

				if(cameraDragHandler)
				{
					GridCameraDragger gridCameraDragger = tower.GetComponent<GridCameraDragger>();
					if(gridCameraDragger)
					{
						gridCameraDragger.CameraDrag = cameraDragHandler;
					}
				}
				
				//Discrete Ui Camera Zoomer
				if(playCamera)
				{
					DiscreteUICameraZoomer camZoomer = tower.GetComponent<DiscreteUICameraZoomer>();
					if(camZoomer)
					{
						camZoomer.TargetCamera = playCamera;
					}
				}
					
				// Points each tower's OpponentBuilding at the other tower, so each side can find
				// its target.
				if(remoteTower)
				{
					OpponentBuilding towerOpponent = tower.GetComponent<OpponentBuilding>();
					if(towerOpponent)
					{
						towerOpponent.Building = remoteTower;
					}
					OpponentBuilding playerOpponent = remoteTower.GetComponent<OpponentBuilding>();
					if(playerOpponent)
					{
						playerOpponent.Building = tower;
					}
				}
					
				// Started by its string name, so renaming SwitchToPlayMode breaks this call
				// silently.
				StartCoroutine("SwitchToPlayMode");
			}
		}
		
		/// <summary>
		/// Picks the play camera's field of view and local height from the UI camera's aspect
		/// ratio. Thresholds are tested from highest to lowest and the first match wins. For
		/// example, 16:9 (about 1.778) gives FOV 53 and y 0; 1.7005 gives FOV 52 and y -100; 3:2
		/// and anything narrower get FOV 60.
		/// </summary>
		void DelayCam()
		{
			if( UICamera.mainCamera.aspect >= 1.730f )
			{
				playCamera.localPosition = new Vector3(playCamera.localPosition.x, 0, playCamera.localPosition.z);
				playCamera.GetComponent<Camera>().fieldOfView = 53f;
			}
			else if( UICamera.mainCamera.aspect >= 1.7011f )
			{
				playCamera.localPosition = new Vector3(playCamera.localPosition.x, 0, playCamera.localPosition.z);
				playCamera.GetComponent<Camera>().fieldOfView = 54f;
			}
			else if( UICamera.mainCamera.aspect >= 1.7f ) 
			{

				playCamera.localPosition = new Vector3(playCamera.localPosition.x, -100, playCamera.localPosition.z);
				playCamera.GetComponent<Camera>().fieldOfView = 52f;

			}
			else if( UICamera.mainCamera.aspect >= 1.5f ) 
			{

				playCamera.localPosition = new Vector3(playCamera.localPosition.x, 0, playCamera.localPosition.z);
				playCamera.GetComponent<Camera>().fieldOfView = 60f;
				
			}
			else
			{
				playCamera.localPosition = new Vector3(playCamera.localPosition.x, 0, playCamera.localPosition.z);
				playCamera.GetComponent<Camera>().fieldOfView = 60f;
			}
		}
		
		/// <summary>
		/// Waits one frame after Start, then announces PLAYER_BUILDING_SET and scales the tower. If
		/// a remote tower exists, it gives BuildingMode the camera and the remote tower before
		/// calling SwitchToPlay. CameraTransform is static, so it must be set before that call.
		/// </summary>
		IEnumerator SwitchToPlayMode()
		{
			yield return null;
			
			EventSystem.GlobalFire(tower, EEventType.PLAYER_BUILDING_SET);
			
			tower.transform.localScale  = new Vector3(1.625f,1.625f,1f);//backwards from what you think
			
			if(remoteTower)
			{
				BuildingMode towerMode = tower.GetComponent<BuildingMode>();
				if(towerMode)
				{
					BuildingMode.CameraTransform = playCamera;
					towerMode.RemoteTower = remoteTower;
					towerMode.SwitchToPlay();
				}
			}
			
			// Fired last, after the tower has switched to play, so blocks that wake up see the new
			// mode.
			EventSystem.GlobalFire( this.gameObject, EEventType.WAKE_BLOCKS); //some pooled and active blocks need a wake to recognize they are play mode
			
			yield return null;
		}
		
		/// <summary>
		/// Logs the final tower data when a player building exists, then logs a won or lost event
		/// under the player's name, or "Unknown" when there is no client. It then fires an
		/// EndGameMessage that carries the timeline time, the result and the shot and use counters.
		/// </summary>
		public void EndGame(bool victory)
		{
			if(GridBuilding.PlayerBuilding)
			{
				FlurrySendTowerData("Online_Match_Ended", GridBuilding.PlayerBuilding);
			}	
			
			Dictionary<string,string> articleParam = new Dictionary<string,string>();
			if (AgoraGames.Hydra.Client.Instance != null)
			{
				articleParam.Add("Player", AgoraGames.Hydra.Client.Instance.MyAccount.Identity.UserName);	
			}
			else
			{
				articleParam.Add("Player", "Unknown");	
			}
			
			if(victory)
			{
				FlurryAnalytics.Instance().LogEvent("Online_Matches_Won", articleParam, false);				
			}
			else
			{
				FlurryAnalytics.Instance().LogEvent("Online_Matches_Lost", articleParam, false);	
			}
			
			EventSystem.GlobalFire( this.gameObject, new EndGameMessage(Timeline.Instance.CurrentTime,
			                                                    victory,
			                                                    this.archerShots,
			                                                    this.catapultShots,
			                                                    this.dragonsFireShots, this.lightningStormShots, this.ballistaShots,
			                                                    this.shieldsUsed, this.healsUsed) );
		}
		
		/// <summary>
		/// A friend match leaves at once. Otherwise it opens the confirmation panel, unless the
		/// matchmaking popup is showing, in which case it leaves directly.
		/// </summary>
		public void QuitPressed()
		{
			if(NetworkMatch.GetNetworkMatch().IsFriendMatch())
			{
				BackButton();
			}
			else
			{
				if(!NetworkMatch.GetNetworkMatch().matchMakingPopup.activeInHierarchy)
				{
					quitScreen.SetActive(true);
				}
				else
				{
					BackButton();
				}
			}
		}
		
		/// <summary>
		/// Announces LEAVE_MATCH globally and clears the custom match, the pending invite and
		/// matchmaking before the coroutine unloads the scene.
		/// </summary>
		public void BackButton()
		{
			EventSystem.GlobalFire(gameObject, EEventType.LEAVE_MATCH);
			MenuManager.otherMenuOpen = false;
			NetworkAccount.Instance.customMatch = null;
			NetworkAccount.Instance.PendingInviteMatch = null;
			NetworkMatch.GetNetworkMatch().CancelMatchMaking();
			
			StartCoroutine("LeaveGame");
		}
		
		/// <summary>
		/// Destroys the FX pool, then waits for the end of a frame before cancelling matchmaking
		/// again and once more before loading "Build".
		/// </summary>
		IEnumerator LeaveGame()
		{
			PoolManager.Pools.Destroy("FX");
			
			yield return new WaitForEndOfFrame();
			
			NetworkMatch.GetNetworkMatch().CancelMatchMaking();
			
			yield return new WaitForEndOfFrame();
			
			SceneLoader.Instance.LoadScene("Build");
		}
		
		void Update()
		{
			// On Android, Unity reports the back button as Escape. The press is ignored while the
			// quit screen is already showing.
			if(Input.GetKeyDown(KeyCode.Escape) && !quitScreen.activeInHierarchy)
			{
				QuitPressed();
			}
		}
		
		/// <summary>
		/// The Increment methods are called by other scripts, one per shot fired or ability used;
		/// each adds one to its counter with no upper bound.
		/// </summary>
		public void IncrementArcherShots()
		{
			archerShots++;	
		}
		
		public void IncrementCatapultShots()
		{
			catapultShots++;	
		}
		
		public void IncrementDragonsFireShots()
		{
			dragonsFireShots++;	
		}
		
		public void IncrementLightningStormShots()
		{
			lightningStormShots++;	
		}
		
		public void IncrementBallistaShots()
		{
			ballistaShots++;	
		}
		
		public void IncrementShieldsUsed()
		{
			shieldsUsed++;	
		}
		
		public void IncrementHealsUsed()
		{
			healsUsed++;	
		}
		
		public void IncrementNullMagicsUsed()
		{
			nullMagicsUsed++;	
		}
	}
}
