using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using NAimingAngle;
using NAimingLaunchSpeed;
using NBlockConnection;
using NBlockDamage;
using NBlockDisguise;
using NBlockHealth;
using NBuildingMode;
using NEventSystem;
using NGridBlocks;
using NGridBuilding;
using NGridBuildingVisualization;
using NOpponentBuilding;
using NProjectile;
using NProjectileShooter;
using NSelfDestructBlock;
using NSharedVisualization;
using NTimeline;
using NUtilities;
using PathologicalGames;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>The battle scenes' objects as their prefabs hold them: towers of 4 by 4 cells of 64
	/// units under a root scaled as NGUI's UI Root (one unit a pixel), block prefabs handed to each
	/// tower's BlockCreator, the FX pool, the sound manager.</summary>
	public static class Battle
	{
		public const int Columns = 4, Rows = 4, Cell = 64;
		public static readonly Assembly Game = typeof(GridBuilding).Assembly;
		public static GameObject Root, Camera;

		public static Component Add(GameObject go, string type) { return go.AddComponent(Game.GetType(type)); }

		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		static ParticleSystem Effect(string name) { return EngineHost.NewPrefab(name).AddComponent<ParticleSystem>(); }

		/// <summary>A block prefab: the block, its event system, health, support, a collider of its
		/// size; what each type adds.</summary>
		public static GameObject BlockPrefab(EBlockType type, EBlockCategory category, float health)
		{
			GameObject block = EngineHost.NewPrefab(type.ToString());
			GridBlock gridBlock = block.AddComponent<GridBlock>();
			EngineHost.Set(gridBlock, "dimensions", new IntVector2(1, 1));
			EngineHost.Set(gridBlock, "blockType", type);
			EngineHost.Set(gridBlock, "blockCategory", category);
			EngineHost.Set(gridBlock, "cost", 1);
			block.AddComponent<EventSystem>();
			block.AddComponent<SharedVisualization>();
			UIWidget widget = block.AddComponent<UIWidget>();
			widget.width = Cell;
			widget.height = Cell;
			BlockHealth blockHealth = block.AddComponent<BlockHealth>();
			blockHealth.health = health;
			EngineHost.Set(blockHealth, "damageStates", new GameObject[0]);
			block.AddComponent<BlockConnection>();
			block.AddComponent<BoxCollider2D>().size = new Vector2(Cell, Cell);
			return block;
		}

		public static GameObject Weapon(EBlockType type)
		{
			GameObject block = BlockPrefab(type, EBlockCategory.WEAPON, 40);
			GameObject projectile = EngineHost.NewPrefab("Projectile");
			EngineHost.Set(projectile.AddComponent<Projectile>(), "hitEffect", new List<ParticleSystem>());
			ProjectileShooter shooter = block.AddComponent<ProjectileShooter>();
			EngineHost.Set(shooter, "projectilePrefab", projectile);
			EngineHost.Set(shooter, "acceleration", new Vector3(0, -Gravity, 0));
			EngineHost.Set(shooter, "aoe", EAoe.ONE_BY_ONE);
			EngineHost.Set(shooter, "fireClearance", 40f);
			AimingAngle angle = block.AddComponent<AimingAngle>();
			EngineHost.Set(angle, "minAngle", -45f);
			EngineHost.Set(angle, "maxAngle", 90f);
			AimingLaunchSpeed speed = block.AddComponent<AimingLaunchSpeed>();
			EngineHost.Set(speed, "minLaunchSpeed", 500f);
			EngineHost.Set(speed, "maxLaunchSpeed", MaxSpeed);
			BlockDamage damage = block.AddComponent<BlockDamage>();
			damage.PhysicalDamage = 60;
			EngineHost.Set(damage, "damageSpread", new float[0]);

			GameObject sling = EngineHost.NewPrefab("Slingshot");
			sling.SetActive(false);
			sling.AddComponent<UISprite>();
			GameObject line = new GameObject("Line");
			line.transform.SetParent(sling.transform, false);
			GameObject speedLine = new GameObject("SpeedLine");
			speedLine.transform.SetParent(line.transform, false);
			Component input = Add(sling, "NSlingshotInput.SlingshotInput");
			EngineHost.Set(input, "launchSpeedLine", speedLine.AddComponent<UISprite>());
			EngineHost.Set(input, "maxSlingshotExtension", 200f);
			EngineHost.Set(Add(block, "NSlingshotVisualization.SlingshotVisualization"), "slingshotPrefab", sling);
			return block;
		}

		public const float Gravity = 300, MaxSpeed = 3000;

		public static GameObject Core()
		{
			GameObject block = BlockPrefab(EBlockType.CORE, EBlockCategory.SPECIAL, 100);
			block.AddComponent<SelfDestructBlock>();
			EngineHost.Set(block.AddComponent<BlockDisguise>(), "disguises", new List<string> { "Core", "Wood" });
			return block;
		}

		/// <summary>A support block: selected and applied by SelectApplyInput, its effect lasting 5 s.</summary>
		public static GameObject Support(EBlockType type, string component)
		{
			GameObject block = BlockPrefab(type, EBlockCategory.SUPPORT, 50);
			GameObject icon = EngineHost.NewPrefab("SelectedIcon");
			EngineHost.Set(block.AddComponent<NSelectApplyInput.SelectApplyInput>(), "selectedIconPrefab", icon);
			Component effect = Add(block, component);
			EngineHost.Set(effect, "duration", 5f);
			return block;
		}

		/// <summary>Prefabs by block type id, as BlockCreator's list holds them.</summary>
		static IList BlockPrefabs(Func<EBlockType, GameObject> extra)
		{
			Type entryType = Game.GetType("NBlockCreator.BlockCreationPrefabs");
			IList prefabs = (IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(entryType));
			GameObject vis = EngineHost.NewPrefab("BlockVisualization");
			vis.AddComponent<UISprite>();
			List<UISprite> states = new List<UISprite>();
			foreach (string state in new[] { "Broken", "Damaged", "Pristine" })
				states.Add(Child(vis, state).AddComponent<UISprite>());
			EngineHost.Set(vis.AddComponent<NDamageState.DamageState>(), "damageStates", states);
			foreach (EBlockType type in Enum.GetValues(typeof(EBlockType)))
			{
				GameObject block = extra != null ? extra(type) : null;
				if (block == null)
				{
					switch (type)
					{
						case EBlockType.CATAPULT: block = Weapon(type); break;
						case EBlockType.ARCHER: block = Weapon(type); break;
						case EBlockType.CORE: block = Core(); break;
						case EBlockType.MYSTIC_SHIELD: block = Support(type, "NBlockShield.BlockShield"); break;
						case EBlockType.NULL_MAGIC: block = Support(type, "NBlockNullMagic.BlockNullMagic"); break;
						case EBlockType.SLOW_TIME: block = Support(type, "NBlockSlowTime.BlockSlowTime"); break;
						default: block = BlockPrefab(type, EBlockCategory.BUILDING, 50); break;
					}
				}
				object entry = System.Activator.CreateInstance(entryType, true);
				EngineHost.Set(entry, "blockPrefab", block);
				EngineHost.Set(entry, "blockVisualizationPrefab", vis);
				prefabs.Add(entry);
			}
			return prefabs;
		}

		/// <summary>A tower as the tower prefab holds it.</summary>
		public static GameObject Tower(string name, GameObject parent, IList prefabs)
		{
			GameObject tower = parent != null ? Child(parent, name) : new GameObject(name);
			tower.AddComponent<EventSystem>();
			GridBuilding building = tower.AddComponent<GridBuilding>();
			EngineHost.Set(building, "width", Columns);
			EngineHost.Set(building, "height", Rows);
			tower.AddComponent<BoxCollider>();
			UIWidget widget = tower.AddComponent<UIWidget>();
			widget.width = Columns * Cell;
			widget.height = Rows * Cell;
			GridBuildingVisualization vis = tower.AddComponent<GridBuildingVisualization>();
			EngineHost.Set(vis, "width", (float)(Columns * Cell));
			EngineHost.Set(vis, "height", (float)(Rows * Cell));
			EngineHost.Set(vis, "blockWidth", (float)Cell);
			EngineHost.Set(vis, "blockHeight", (float)Cell);
			EngineHost.Set(vis, "blockDestroyEffectPrefab", Effect("BlockDestroyed"));
			EngineHost.Set(Add(tower, "NBlockCreator.BlockCreator"), "prefabs", prefabs);
			EngineHost.Set(Add(tower, "NGridInput.GridInput"), "holdTime", 0.5f);
			Add(tower, "NBlockInput.BlockInput");
			tower.AddComponent<OpponentBuilding>();
			tower.AddComponent<BuildingMode>();
			tower.AddComponent<NBuildingReplicator.BuildingReplicator>();
			return tower;
		}

		/// <summary>What the start and build scenes leave for the battle: the scene loader, game data,
		/// tutorial, sound, the FX pool, the popups; the player's tower with its blocks.</summary>
		public static GameObject KeptObjects(string layout, string oppTower = null, Func<EBlockType, GameObject> extra = null)
		{
			GameObject tower = null;
			RegisterPopUpRoot();
			EngineHost.Build(() =>
			{
				Kept("SceneLoader").AddComponent(Game.GetType("NSceneLoader.SceneLoader"));
				Kept("GameDataManager").AddComponent<GameDataManager>();
				EngineHost.Set(Kept("TutorialManager").AddComponent<TutorialManager>(), "oppTower", oppTower);
				GameObject sound = Kept("CSSoundManager");
				sound.AddComponent<AudioSource>();
				sound.AddComponent<CSSoundManager>();
				SpawnPool pool = Kept("FXPool").AddComponent<SpawnPool>();
				foreach (string name in new[] { "CatapultHitNew", "Dudesflying", "BrickBlockBreak", "WoodBlockBreak", "CoreDestruction", "FireHit" })
					pool.prefabs.Add(Effect(name).transform);
				DudeFlyingScript dudes = pool.prefabs[1].gameObject.AddComponent<DudeFlyingScript>();
				dudes.thisPart = dudes.GetComponent<ParticleSystem>();
				Prefabs = BlockPrefabs(extra);
				tower = Tower("Tower", null, Prefabs);
				tower.transform.localScale = Vector3.one * (2f / UnityEngine.Screen.height);
				UnityEngine.Object.DontDestroyOnLoad(tower);
			});
			EngineHost.RegisterScene("BuildLoader", () => new GameObject("BuildLoader").AddComponent<BuildLoader>());
			EngineHost.RunFrames(1);
			tower.GetComponent<GridBuilding>().FromString(layout, false);
			return tower;
		}

		public static IList Prefabs;

		static GameObject Kept(string name)
		{
			GameObject go = new GameObject(name);
			UnityEngine.Object.DontDestroyOnLoad(go);
			return go;
		}

		static void RegisterPopUpRoot()
		{
			GameObject root = EngineHost.NewPrefab("PersistentRoot");
			GameObject popups = Child(root, "PopUps");
			NorraRel.BBPopUpUIController controller = popups.AddComponent<NorraRel.BBPopUpUIController>();
			foreach (string window in new[] { "acceptBtn", "declineBtn", "acceptSingleBtn", "quickMessageWindow", "loadingWindow", "loadingWindow2", "tutorialBacker", "trophyWindow" })
				EngineHost.Set(controller, window, Child(popups, window));
			foreach (string label in new[] { "messageText", "loadingLabel", "trophyLabel", "trophyTitle" })
				EngineHost.Set(controller, label, Child(popups, label).AddComponent<UILabel>());
			EngineHost.Set(controller, "trophySprite", Child(popups, "trophySprite").AddComponent<UISprite>());
			EngineHost.Set(controller, "loadingBlocks", new[] { Child(popups, "block").AddComponent<UISprite>() });
			EngineHost.RegisterPrefab("Prefabs/UI/PersistentRoot", root);
		}

		/// <summary>The Practice scene: under the UI root the screen with its camera, the tutorial
		/// tower (the practice opponent) and its stand-in archer, the back button.</summary>
		public static void RegisterPractice()
		{
			EngineHost.RegisterScene("Practice", () =>
			{
				Root = new GameObject("UI Root");
				Root.transform.localScale = Vector3.one * (2f / UnityEngine.Screen.height);
				GameObject screen = Child(Root, "PracticeScreen");
				NPracticeScreen.PracticeScreen practice = screen.AddComponent<NPracticeScreen.PracticeScreen>();
				GameObject opponent = Tower("PracticeTower", screen, Prefabs);
				TutorialAITower ai = opponent.AddComponent<TutorialAITower>();
				ai.fakeArcher = Child(opponent, "FakeArcher");
				EngineHost.Set(practice, "practiceTower", opponent);
				EngineHost.Set(practice, "targetCamera", AddCamera(screen).transform);
				practice.backButton = Child(screen, "BackButton");
				GameObject button = Child(screen, "CatapultButton");
				Component quick = Add(button, "NQuickBar.QuickBarButton");
				EngineHost.Set(quick, "blockType", EBlockType.CATAPULT);
				foreach (string icon in new[] { "activeIcon", "deactiveIcon", "destroyedIcon" })
					EngineHost.Set(quick, icon, Child(button, icon));
			});
		}

		/// <summary>The Play scene: under the UI root the play screen with its camera, the opponent's
		/// tower, the completion popup and the match (idle: the matchmaking has left its match).</summary>
		public static void RegisterPlay(AgoraGames.Hydra.Models.Match match)
		{
			EngineHost.RegisterScene("Play", () =>
			{
				Root = new GameObject("UI Root");
				Root.transform.localScale = Vector3.one * (2f / UnityEngine.Screen.height);
				GameObject screen = Child(Root, "PlayScreen");
				NPlayScreen.PlayScreen play = screen.AddComponent<NPlayScreen.PlayScreen>();
				GameObject remote = Tower("RemoteTower", screen, Prefabs);
				EngineHost.Set(play, "remoteTower", remote);
				EngineHost.Set(play, "playCamera", AddCamera(screen).transform);
				play.quitScreen = Child(screen, "QuitScreen");
				play.quitScreen.SetActive(false);

				GameObject popup = Child(Root, "CompletionPopup");
				NCompletionPopup.CompletionPopup completion = popup.AddComponent<NCompletionPopup.CompletionPopup>();
				foreach (string field in new[] { "completionBackground", "completionScreen", "victoryBanner", "defeatBanner", "victoryPopup", "defeatPopup" })
				{
					GameObject part = Child(popup, field);
					part.SetActive(false);
					EngineHost.Set(completion, field, part);
				}
				foreach (string field in new[] { "opponentNameLabel", "ratingPointLabel", "ratingPointValue" })
					EngineHost.Set(completion, field, Child(popup, field).AddComponent<UILabel>());
				UILabel[] resources = new UILabel[Enum.GetValues(typeof(CraftingResources)).Length - 1];
				for (int i = 0; i < resources.Length; i++)
					resources[i] = Child(popup, "Resource" + i).AddComponent<UILabel>();
				EngineHost.Set(completion, "resourcesCollected", resources);
				EngineHost.Set(completion, "opponentTower", remote);
				EngineHost.Set(completion, "startDelay", 1f);
				completion.evButton = Child(popup, "EveryplayButton");

				NNetworkMatch.NetworkMatch network = new GameObject("NetworkMatch").AddComponent<NNetworkMatch.NetworkMatch>();
				network.enabled = false;
				EngineHost.Set(network, "match", match);
			});
		}

		public static GameObject AddCamera(GameObject parent)
		{
			Camera = Child(parent, "Camera");
			Camera.AddComponent<Camera>().orthographicSize = Screen.height / 2f;
			Camera.AddComponent<UICamera>();
			return Camera;
		}

		/// <summary>Where the camera shows a point of an object, in screen pixels.</summary>
		public static Vector2 OnScreen(Transform space, Vector3 local)
		{
			Vector3 p = Camera.GetComponent<Camera>().WorldToScreenPoint(space.TransformPoint(local));
			return new Vector2(p.x, p.y);
		}

		public static Vector2 CellOnScreen(GameObject tower, int x, int y)
		{
			GridBuilding building = tower.GetComponent<GridBuilding>();
			return OnScreen(tower.transform, new Vector3((x + 0.5f - building.Width / 2f) * Cell, (y + 0.5f - building.Height / 2f) * Cell, 0));
		}

		/// <summary>The player's pull on a weapon: press on it, drag back against the direction of a
		/// full-speed shot that lands on the target block, let go.</summary>
		public static void PullAndRelease(GameObject tower, GridBlock weapon, GridBlock target, GameObject grab = null)
		{
			float theta = AngleTo(tower, weapon, target) * Mathf.Deg2Rad;
			Vector3 back = new Vector3(-Mathf.Cos(theta), -Mathf.Sin(theta), 0) * 400;
			grab = grab ?? tower;
			UICamera.Press(grab, true, CellOnScreen(tower, Pos(tower, weapon).X, Pos(tower, weapon).Y));
			EngineHost.RunFrames(1);
			UICamera.Drag(OnScreen(weapon.transform, back * 0.5f));
			UICamera.Drag(OnScreen(weapon.transform, back));
			UICamera.Press(grab, false, OnScreen(weapon.transform, back));
		}

		/// <summary>The lower angle, in degrees, of a full-speed shot from the weapon onto the target.</summary>
		public static float AngleTo(GameObject tower, GridBlock weapon, GridBlock target)
		{
			Vector3 to = tower.transform.InverseTransformPoint(target.transform.position) - weapon.transform.localPosition;
			float v = MaxSpeed, g = Gravity, dx = to.x, dy = to.y;
			return Mathf.Atan((v * v - Mathf.Sqrt(v * v * v * v - g * (g * dx * dx + 2 * dy * v * v))) / (g * dx)) * Mathf.Rad2Deg;
		}

		/// <summary>A tap on a cell of a tower.</summary>
		public static void Tap(GameObject tower, int x, int y)
		{
			UICamera.Click(tower, CellOnScreen(tower, x, y));
			EngineHost.RunFrames(1);
		}

		public static IntVector2 Pos(GameObject tower, GridBlock block) { return tower.GetComponent<GridBuilding>().GetBlockPosition(block.BlockId); }

		public static GridBlock Block(GameObject tower, int x, int y) { return tower.GetComponent<GridBuilding>().GetBlock(x, y); }

		/// <summary>The player's catapult (3,0) under wood (3,1); wood (0,0) under wood (0,1); the core (1,0).</summary>
		public const string Layout = "0,0,-1,-1, 2,-1,-1,-1, -1,-1,-1,-1, 1,0,-1,-1, 0";
	}
}
