namespace NProjectileShooter {
	using System;
	using NAimingAngle;// Angle
	using NAimingLaunchSpeed;// Launch Speed
	using NEventSystem;// for the initialization of the firing event.
	using NFireProjectileAction;
	using NorraRel; 
	using NGameObjectPool; // for optimization
	using NGridBlocks; // Elemental Type
	using NGridBuildingVisualization; // Visualization Effect
	using NListeningComponent;
	using NNetworkAccount;
	using NOpponentBuilding;
	using NSceneLoader;
	using NSharedVisualization; // For FirePrep function
	using NSlingshotInput;// for allowing a projectile shot to subscribe to Aiming Fire
	using NTimeline; // For timing
	using NUtilities; // Logging
	using NBlockCharge; // For the charge time.
	using NGridBuilding; // for playsceen: shot fired
	using NPlayScreen; // Shot fired (play screen)
	using UnityEngine;
	
	// An interactable that allows you to use a slingshot to fire.
	public class ProjectileShooter : ListeningComponent {
		[SerializeField]
		private GameObject projectilePrefab; //, projectilePool semms to allow one type of Prefab.
		[SerializeField]
		private GameObject trailPrefab;
		[SerializeField]
		private Vector3 acceleration;
		[SerializeField]
		private CSSoundManager.Sounds fireSound;
		[SerializeField]
		private EAoe aoe;
		[SerializeField]
		private Vector3 fireOrigin;//ProjectileDefault X,Y,0
		[SerializeField]
		private float fireClearance;
		
		private GameObjectPool projectilePool;
		
		private bool corruptDataFound = false;
		
		public Vector3 Acceleration {
			get {
				return acceleration;
			}
		}

		public EAoe Aoe {
			set {
				aoe = value;
			}
			get {
				return aoe;
			}
		}

		public Vector3 FireOrigin {
			get {
				return fireOrigin;
			}
		}

		public float FireClearance {
			get {
				return fireClearance;
			}
		}

		public GameObjectPool ProjectilePool {
			set {
				projectilePool = value;
			}
		}

		public CSSoundManager.Sounds FireSound {
			set {
				fireSound = value;
			}
		}

		private void OnGameCancelButton()
		{
			Timeline.Instance.Running = false;
			NetworkAccount.Instance.RestoreTowerCraftedItems();
			corruptDataFound = false; //reset the try again flag

			SceneLoader.Instance.LoadScene("Build");
		}

		// Fire a projectile.
		// at time
		private void Fire(float time, float prepareTime, bool isRemote, int networkOrder) {
			Util.LogDebug(ELogTag.PROJECTILE_SHOOTER, "Projectile shooter: Fire");
			
			// Tutorial gate: while the stored step is below 2, or from 3 up to 7, and the tutorial
			// is not marked done, no shot is fired at all.
			if(((PlayerPrefs.GetInt("TutorialPlayStepFinished", 0) < 2) ||
			   (PlayerPrefs.GetInt("TutorialPlayStepFinished", 0)  >= 3 &&
			    PlayerPrefs.GetInt("TutorialPlayStepFinished", 0) < 8)) &&
			   	(PlayerPrefs.GetInt("TutorialPlayStepDone", 0) != 1))

				return;

			// Get the angle.
			AimingAngle angle = this.GetComponent<AimingAngle>();
			if (!angle) {
				return;
			}

			// Get the launch speed.			
			AimingLaunchSpeed speed = this.GetComponent<AimingLaunchSpeed>();
			if (!speed) {
				return;
			}

			// Use the angle and speed to determine the initial velocity.
			Vector3 initialVelocity = Quaternion.AngleAxis(angle.Angle, Vector3.forward) * Vector3.right;
			initialVelocity *= speed.LaunchSpeed;
			
			// Get the visualization for this building.
			GridBuildingVisualization visual = this.gameObject.transform.parent.gameObject.GetComponent<GridBuildingVisualization>();
			
			// Get the opponent building that will be damaged on touch.
			GameObject opponentBuilding = this.gameObject.transform.parent.gameObject.GetComponent<OpponentBuilding>().Building;
			
			// Constructing the action is what schedules the shot; the instance is not kept here.
			new FireProjectileAction(time, initialVelocity, acceleration, this.gameObject, this.gameObject.transform.parent.gameObject, opponentBuilding, visual.DestroyEffectPrefab, fireSound, aoe, projectilePool, fireOrigin, fireClearance, isRemote, networkOrder);
			
			// Prep the visualization
			SharedVisualization visualization = this.GetComponent<SharedVisualization>();
			if (visualization) {
				BlockVisualization blockVisualization = visualization.Visualization.GetComponent<BlockVisualization>();
				if (blockVisualization) {
					blockVisualization.FirePrep(prepareTime);
				}
			}

			// Charge the power meter.
			BlockCharge blockCharge = this.GetComponent<BlockCharge>();
			// A block with zero recharge time gets no charge action; the last argument marks
			// whether this block belongs to the enemy building.
			if(blockCharge && blockCharge.RechargeTime > 0)
				new BlockChargeAction(blockCharge, prepareTime, prepareTime + blockCharge.RechargeTime,
				                      	(this.gameObject.transform.parent.gameObject.GetComponent<GridBuilding>() == GridBuilding.EnemyBuilding));

			GridBuilding current = this.gameObject.transform.parent.gameObject.GetComponent<GridBuilding>();

			// Shot counters on the play screen are only advanced for the player's own building, so
			// enemy and remote shots are not counted.
			if (current == GridBuilding.PlayerBuilding)
			{
				//KLUDGE ALERT:
				//This code handles the a shot being fired, this code doesn't call PlayScreen because PlayScreen uses a shared controller,
				//meaning you would have to track which block this building belongs to.

				GridBlock block = GetComponent<GridBlock>();

				if (block != null)
				{
					switch (block.BlockType)
					{
					case EBlockType.ARCHER:
						if (PlayScreen.Instance != null)
							PlayScreen.Instance.IncrementArcherShots();
						break;
					case EBlockType.CATAPULT:
						if (PlayScreen.Instance != null)
							PlayScreen.Instance.IncrementCatapultShots();

						if (PlayerPrefs.GetInt("TutorialPlayStepDone", 0) != 1)
						{
							// Only the catapult at local position (0, 0) in the practice scene can
							// advance the tutorial from step 2 to 3.
							if (transform.localPosition.x == 0f)
							{
								if (transform.localPosition.y == 0f)
								{
									// Step 3 is written before the popup is hidden, so the gate at
									// the top of this method blocks further shots until a later
									// step is reached.
									if (Application.loadedLevelName == "Practice")
									{
										//only handle case of first shot
										if (PlayerPrefs.GetInt("TutorialPlayStepFinished", 0) == 2)
										{
											PlayerPrefs.SetInt("TutorialPlayStepFinished", 3);
											BBPopUpManager.Instance.HidePopup(false);
											StartCoroutine(TutorialManager.Instance.DelayedDone(3.0f));
										}

									}
								}
							}
						}
						break;
					case EBlockType.DRAGONS_FIRE:
						if (PlayScreen.Instance != null)
							PlayScreen.Instance.IncrementDragonsFireShots();
						break;
					case EBlockType.LIGHTNING_STORM:
						if (PlayScreen.Instance != null)
							PlayScreen.Instance.IncrementLightningStormShots();
						break;
					case EBlockType.BALLISTA:
						if (PlayScreen.Instance != null)
							PlayScreen.Instance.IncrementBallistaShots();
						break;
					}
				}
			}
		}

		// Event handler for the Aim Fire event.
		private void OnAimFire(System.Object sender, EventMessage message) { //Raise Event-fired 
			// Get the angle.
			AimingAngle angle = this.GetComponent<AimingAngle>();
			if (!angle) {
				return;
			}
			
			// Get the launch speed.			
			AimingLaunchSpeed speed = this.GetComponent<AimingLaunchSpeed>();
			if (!speed) {
				return;
			}

			// The angle and speed components are overwritten with the message values before
			// firing, so the Fire call reads the received aim.
			AimFireMessage aimFireMessage = (AimFireMessage) message;
			angle.Angle = aimFireMessage.Angle;
			speed.LaunchSpeed = aimFireMessage.LaunchSpeed;
			Fire (aimFireMessage.Time, aimFireMessage.PrepareTime, aimFireMessage.Remote, aimFireMessage.NetworkOrder);
		}

		public void LocalFireMessage(float angle, float power)
		{
			AimingLaunchSpeed speed = this.gameObject.GetComponent<AimingLaunchSpeed>();
			if (!speed) {
				return;
			}
			
			// Get the angle.
			AimingAngle lAngle = this.gameObject.GetComponent<AimingAngle>();
			if (!lAngle) {
				return;
			}

			EventSystem eventSystem = this.gameObject.GetComponent<EventSystem>();

			// The shot is timed 0.7 seconds ahead of the current timeline time, which becomes the
			// preparation time.
			AimFireMessage aimFireMessage = new AimFireMessage(angle, power, 
			                                                   Timeline.Instance.CurrentTime + 0.7f, 
			                                                   Timeline.Instance.CurrentTime);

			// Without an event system nothing is fired, but the aim components are still updated
			// below.
			if (eventSystem) {
				eventSystem.Fire (this.gameObject, aimFireMessage);
				eventSystem.Fire(this.gameObject, EEventType.AIMING_STOP);
			}

			// Update the aiming angle and launch speed
			lAngle.Angle = angle;
			speed.LaunchSpeed = power;
		}
		
		// Initialization
		protected override void Start() {
			base.Start();
			
			// The pool is created in Start, after base.Start, and holds 20 instances of the single
			// projectile prefab.
			projectilePool = new GameObjectPool(20, projectilePrefab, this.gameObject);
		}
		
		// Begin listening.
		protected override void Listen() {
			EventSystem eventSystem = this.GetComponent<EventSystem>();
			if (eventSystem) {
				eventSystem.Listen(EEventType.AIM_FIRE,OnAimFire,false);
			}
		}
		
		// Stop listening.
		protected override void StopListening() {
			EventSystem eventSystem = this.GetComponent<EventSystem>();
			if (eventSystem) {
				eventSystem.StopListening(EEventType.AIM_FIRE, new ListenerDelegate(OnAimFire));
			}
		}
	}
}
