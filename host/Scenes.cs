// The scenes of the start path as the engine would load them: the objects whose scripts each
// scene runs, with the references those scripts read. The tests build their objects through the
// same registrations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NAimingAngle;
using NAimingInput;
using NAimingLaunchSpeed;
using NBlockCharge;
using NBlockDamage;
using NBlockHeal;
using NBlockHealth;
using NBlockInput;
using NBlockLeveling;
using NBlockNullMagic;
using NBlockProximityChargeBoost;
using NBlockShield;
using NBlockSlowTime;
using NBuildingReplicator;
using NCompletionPopup;
using NDamageState;
using NGridCameraDragger;
using NInGameDebugSettings;
using NMergeableBlock;
using NNetworkMatch;
using NNetworkStatusUpdater;
using NOpponentBuilding;
using NPlayScreen;
using NPracticeScreen;
using NProjectile;
using NProjectileShooter;
using NQuickBar;
using NRemoteBuilding;
using NSelectApplyInput;
using NSelfDestructBlock;
using NSlingshotInput;
using NSlingshotVisualization;
using NTimeline;
using PathologicalGames;
using NBlockCreator;
using NBuildingEditorInputHandler;
using NBuildingLoader;
using NBuildingMode;
using NBuildingSaver;
using NBuildScreen;
using NBuildScreenUI;
using NBuildVersion;
using NBlockSelection;
using NBlocksPlacedTextUpdater;
using NBuildingMirror;
using NCameraDragHandler;
using NDisguiseButton;
using NImageDragDrop;
using NPinchInput;
using NPinchInputZMover;
using NPlayButton;
using NTabbedRegion;
using NTabButtons;
using NTabLabel;
using NGridBlocks;
using NGridBuilding;
using NGridBuildingVisualization;
using NGridInput;
using NRadioButtonHandler;
using NSharedVisualization;
using NCodexScreen;
using NCreateUserInputHandler;
using NEventSystem;
using NFlurry;
using NLoginInputHandler;
using NLoginScreen;
using NNetworkAccount;
using NorraRel;
using NSceneLoader;
using NUtilities;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Builds each scene of the start path out of plain GameObjects, wiring scripts as a scene file
	/// would: public fields are assigned directly and other fields are set by name through
	/// EngineHost.Set. A string field name here has to follow any rename in the script it names.
	/// Scene methods are handed to EngineHost and run only when their scene loads. Prefab methods
	/// are called at once, and their objects are stored under a resource path.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// The scene delegates registered here do not run yet. The prefab builders (BlockList,
		/// SaveSlotPrefab, PersistentRoot, FriendEntryPrefab and the crafting prefabs) do build
		/// their objects during this call. So RegisterAll has to come before the first LoadScene,
		/// as it does in Program.Main.
		/// </summary>
		public static void RegisterAll()
		{
			// StartUp is the scene Program loads first. The name string is the key that
			// EngineHost.LoadScene looks up.
			EngineHost.RegisterScene("StartUp", StartUp);
			EngineHost.RegisterScene("Login", Login);
			// The BuildLoader scene holds a single object carrying a BuildLoader script, built
			// inline rather than by a method of its own.
			EngineHost.RegisterScene("BuildLoader", () => new GameObject("BuildLoader").AddComponent<BuildLoader>());
			EngineHost.RegisterScene("Build", Build);
			// Makes one prefab per tab, with its path built from ListNames. Tab 0, for example,
			// gives "Prefabs/UI/BuildScreen/WeaponSelectionList". BlockLists and ListNames are
			// indexed together, so they need the same length and tab order.
			for (int tab = 0; tab < BlockLists.Length; tab++)
				EngineHost.RegisterPrefab("Prefabs/UI/BuildScreen/" + ListNames[tab] + "SelectionList", BlockList(tab));
			// The two save-slot prefabs differ only in the locked flag: the unlocked one gets a
			// tower preview and usability parts, and the locked one does not.
			EngineHost.RegisterPrefab("Prefabs/Tower/UnlockedSaveSlots", SaveSlotPrefab(false));
			EngineHost.RegisterPrefab("Prefabs/Tower/LockedSaveSlots", SaveSlotPrefab(true));
			EngineHost.RegisterPrefab("Prefabs/UI/PersistentRoot", PersistentRoot());
			EngineHost.RegisterScene("Crafting", Crafting);
			EngineHost.RegisterScene("Codex", Codex);
			// The friend row prefab, registered under the path by which the friends list creates
			// its rows.
			EngineHost.RegisterPrefab("Prefabs/UI/FriendEntry", FriendEntryPrefab());
			// Registers the item, resource and slot prefabs that the crafting screen loads, before
			// the Crafting scene itself is registered.
			RegisterCraftingPrefabs();
			EngineHost.RegisterScene("Practice", Practice);
			EngineHost.RegisterScene("Play", Play);
		}

		/// <summary>A child object with a component, under a parent.</summary>
		public static T Add<T>(Transform parent, string name) where T : Component
		{
			// The new object starts at the scene root and is then parented. SetParent with
			// worldPositionStays false keeps its local position, rotation and scale as they are,
			// relative to the parent. A null parent leaves it at the root.
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			return go.AddComponent<T>();
		}

		/// <summary>
		/// Like Add but with no component. The active flag lets callers create objects hidden, for
		/// the scripts that show them later.
		/// </summary>
		public static GameObject Child(Transform parent, string name, bool active = true)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			// Deactivating at creation means the object's own scripts do not get Awake or Start
			// until something activates it.
			go.SetActive(active);
			return go;
		}

		/// <summary>A button that runs a method of a script when clicked.</summary>
		public static GameObject Button(Transform parent, string name, MonoBehaviour target, string method)
		{
			// NGUI's EventDelegate stores the target and the method name as a string, so the
			// method is looked up on the target by name. A renamed method breaks only at click
			// time. Button adds no collider; callers that need one add a BoxCollider themselves.
			UIButton button = Add<UIButton>(parent, name);
			button.onClick.Add(new EventDelegate(target, method));
			return button.gameObject;
		}

		/// <summary>The first scene: the managers that live through every scene, and the loader.</summary>
		public static void StartUp()
		{
			// GlobalData, GameManagers, User, SoundManager and Store each get a Persistent
			// component. TutorialManager, TrophyManager, LevelManager, GoogleAnalytics and
			// StartUpLoader do not.
			var global = new GameObject("GlobalData");
			global.AddComponent<Persistent>();
			BuildVersion version = global.AddComponent<BuildVersion>();
			// The version fields are set by name on BuildVersion, as its inspector values would
			// be.
			EngineHost.Set(version, "majorVersion", 1);
			EngineHost.Set(version, "buildDate", "2026-12-14");

			var managers = new GameObject("GameManagers");
			managers.AddComponent<Persistent>();
			managers.AddComponent<SceneLoader>();
			managers.AddComponent<GameDataManager>();
			managers.AddComponent<PunsNetworkManager>();
			managers.AddComponent<PhotonView>();
			managers.AddComponent<AudioSource>();
			MusicManager music = managers.AddComponent<MusicManager>();
			// mxList gets one clip per MusicManager.Themes value, each 60 s long. Each clip is
			// named by calling MusicManager's own private musicToFileName through reflection, so
			// the names come from the script rather than from a copy here.
			music.mxList = new List<AudioClip>();
			// GetMethod returns null if musicToFileName is renamed or is no longer a non-public
			// instance method. The Invoke in the loop below would then throw a
			// NullReferenceException on the first theme.
			MethodInfo fileName = typeof(MusicManager).GetMethod("musicToFileName", BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (MusicManager.Themes theme in Enum.GetValues(typeof(MusicManager.Themes)))
				music.mxList.Add(new AudioClip { name = (string)fileName.Invoke(music, new object[] { theme }), length = 60 });

			// The tutorial manager's panel starts hidden. Its TutorialPanel uses the panel's own
			// transform as particleOrigin, and its Ok button calls the manager's Done.
			TutorialManager tutorial = new GameObject("TutorialManager").AddComponent<TutorialManager>();
			tutorial.panel = Child(tutorial.transform, "Panel", false);
			EngineHost.Set(tutorial.panel.AddComponent<TutorialPanel>(), "particleOrigin", tutorial.panel.transform);
			Add<UILabel>(tutorial.panel.transform, "Text");
			Button(tutorial.panel.transform, "Ok", tutorial, "Done");
			// The particles and all four brick highlights and the core highlight start inactive.
			tutorial.particles = Child(tutorial.transform, "Particles", false);
			tutorial.brickHighlight = Child(tutorial.transform, "BrickHighlight", false);
			tutorial.brickHighlight2 = Child(tutorial.transform, "BrickHighlight2", false);
			tutorial.brickHighlight3 = Child(tutorial.transform, "BrickHighlight3", false);
			tutorial.brickHighlight4 = Child(tutorial.transform, "BrickHighlight4", false);
			tutorial.coreGameHighlight = Child(tutorial.transform, "CoreHighlight", false);
			// oppTower takes the layout string that Layout builds for TutorialTower. That static
			// field is initialised before StartUp can run, because a static method call on the
			// class triggers the static initialisers first.
			EngineHost.Set(tutorial, "oppTower", TutorialTower);

			var user = new GameObject("User");
			user.AddComponent<Persistent>();
			// NetworkAccount sits on its own persistent User object, not on GameManagers.
			user.AddComponent<NetworkAccount>();
			// Managers adds more scripts to this same GameManagers object and creates the other
			// managers as new root objects. All of them exist before StartUpLoader below.
			Managers(managers);

			// The loader is created last, so every manager and the tutorial object built above
			// already exist when it starts.
			new GameObject("StartUpLoader").AddComponent<StartUpLoader>();
		}

		/// <summary>The login screen: the saved login or a new guest account, then the server data.</summary>
		public static void Login()
		{
			// One EventSystem on the screen object is shared by both handlers, which get it
			// through their eventSystem fields.
			var screen = new GameObject("LoginScreen");
			EventSystem events = screen.AddComponent<EventSystem>();
			screen.AddComponent<LoginScreen>();
			LoginInputHandler login = screen.AddComponent<LoginInputHandler>();
			CreateUserInputHandler create = screen.AddComponent<CreateUserInputHandler>();
			Transform t = screen.transform;

			// A single pair of inputs serves both the login handler and the create handler, so
			// what is typed for one is what the other reads.
			UIInput username = Add<UIInput>(t, "Username"), password = Add<UIInput>(t, "Password");
			// Each handler gets the same three fields, set by name because they are not public.
			foreach (MonoBehaviour handler in new MonoBehaviour[] { login, create })
			{
				EngineHost.Set(handler, "usernameInput", username);
				EngineHost.Set(handler, "passwordInput", password);
				EngineHost.Set(handler, "eventSystem", events);
			}
			// The save-login toggle, email input and recovery-code input belong to the login
			// handler only.
			EngineHost.Set(login, "saveLoginInput", Add<UIToggle>(t, "SaveLogin"));
			EngineHost.Set(login, "emailInput", Add<UIInput>(t, "Email"));
			EngineHost.Set(login, "recoveryCodeInput", Add<UIInput>(t, "RecoveryCode"));
			// Button returns the GameObject, so the labels below are added as children of the
			// login and transfer-code buttons.
			login.loginBtn = Button(t, "LoginButton", login, "LoginButtonHandler");
			login.recoveryLoginBtn = Button(t, "RecoveryLoginButton", login, "LoginRecovery");
			login.codeBtn = Button(t, "TransferCodeButton", login, "ToggleTransferCodeWindow");
			login.TransferCodeLabel = Add<UILabel>(login.codeBtn.transform, "Label");
			login.LoginLabel = Add<UILabel>(login.loginBtn.transform, "Label");
			// The login handler holds the create handler, and both sit on the same screen object.
			login.createHandler = create;
			// The status label's LocalizedLabel gets its key by name: LOC_KEY_Connecting.
			EngineHost.Set(Add<UILabel>(t, "Status").gameObject.AddComponent<LocalizedLabel>(), "StringKey", "LOC_KEY_Connecting");
			// The store notice window starts inactive. Program.Main looks up
			// "LoginScreen/StoreNoticeWindow/OkButton", a path built from these three object
			// names, and GameObject.Find only returns active objects. So the button is found only
			// once something activates this window, and renaming any of the three objects breaks
			// that click.
			login.droidIAPWindow = Child(t, "StoreNoticeWindow", false);
			// The OkButton runs the login handler's IAPok. Its UIButtonActivate targets the window
			// with state false, so the same click also deactivates the window.
			UIButtonActivate ok = Button(login.droidIAPWindow.transform, "OkButton", login, "IAPok").AddComponent<UIButtonActivate>();
			ok.target = login.droidIAPWindow;
			ok.state = false;
		}

		/// <summary>
		/// A tower is 12 columns by 18 rows, and Cell is the size of one block in visualization
		/// units. The grid therefore measures 12 × 64 = 768 by 18 × 64 = 1152.
		/// </summary>
		public const int TowerWidth = 12, TowerHeight = 18, Cell = 64;
		/// <summary>A new player's tower: a core guarded by wood, with a catapult on top.</summary>
		public const string StarterTower = "-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,"
			+ "-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,"
			+ "-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,"
			+ "-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,"
			+ "0,0,0,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,"
			+ "0,2,0,1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,"
			+ "0,0,0,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,"
			+ "-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,"
			+ "-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,"
			+ "-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,"
			+ "-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,"
			+ "-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,0";

		/// <summary>The block types of the build screen's four lists, in tab order: weapons, support,
		/// special, building.</summary>
		public static readonly EBlockType[][] BlockLists =
		{
			new[] { EBlockType.CATAPULT, EBlockType.ARCHER, EBlockType.BALLISTA, EBlockType.LIGHTNING_STORM, EBlockType.DRAGONS_FIRE },
			new[] { EBlockType.MYSTIC_SHIELD, EBlockType.NULL_MAGIC, EBlockType.SLOW_TIME },
			new[] { EBlockType.CORE },
			new[] { EBlockType.WOOD, EBlockType.BRICK, EBlockType.STONE, EBlockType.COPPER, EBlockType.LEAD, EBlockType.BRASS, EBlockType.BRONZE, EBlockType.IRON, EBlockType.SILVER, EBlockType.GOLD },
		};
		/// <summary>
		/// Parallel to BlockLists: the list at index i belongs to ListCategories[i].
		/// </summary>
		static readonly EBlockCategory[] ListCategories = { EBlockCategory.WEAPON, EBlockCategory.SUPPORT, EBlockCategory.SPECIAL, EBlockCategory.BUILDING };
		/// <summary>
		/// Parallel to BlockLists as well. These names form both the prefab paths and the prefab
		/// object names of the block lists.
		/// </summary>
		static readonly string[] ListNames = { "Weapon", "Support", "Special", "Building" };

		/// <summary>
		/// Scans the four lists in tab order and returns the category of the first list holding the
		/// type. CORE is found in list 2 and gives SPECIAL; WOOD is found in list 3 and gives
		/// BUILDING. A type found in no list also falls back to BUILDING.
		/// </summary>
		public static EBlockCategory CategoryOf(EBlockType type)
		{
			for (int i = 0; i < BlockLists.Length; i++)
				if (Array.IndexOf(BlockLists[i], type) >= 0) return ListCategories[i];
			return EBlockCategory.BUILDING;
		}

		/// <summary>A block of one type, as the block prefabs hold it.</summary>
		public static GameObject BlockPrefab(EBlockType type)
		{
			// The prefab object is named after the enum value, for example "CATAPULT".
			GameObject block = EngineHost.NewPrefab(type.ToString());
			GridBlock gridBlock = block.AddComponent<GridBlock>();
			// Every block is 1 by 1 cell, whatever its type.
			EngineHost.Set(gridBlock, "dimensions", new IntVector2(1, 1));
			EngineHost.Set(gridBlock, "blockType", type);
			EngineHost.Set(gridBlock, "blockCategory", CategoryOf(type));
			// The cost grows with the enum's numeric value: a type whose value is 0 costs 1, and a
			// value of 5 costs 6.
			EngineHost.Set(gridBlock, "cost", 1 + (int)type);
			block.AddComponent<EventSystem>();
			block.AddComponent<SharedVisualization>();
			block.AddComponent<UIWidget>();
			block.AddComponent<NBlockConnection.BlockConnection>();
			// Only the core gets a BlockDisguise. Its four sprite names match, in the same order,
			// the picker buttons that Build creates, whose disguiseIndex is the position in this
			// list.
			if (type == EBlockType.CORE)
				EngineHost.Set(block.AddComponent<NBlockDisguise.BlockDisguise>(), "disguises", new List<string> { "Block_Core", "Block_Wood_CoreCover", "block_iron_P", "block_brass_P" });
			// BattleParts reads the UIWidget added above through GetComponent, so it has to run
			// after that AddComponent.
			BattleParts(block, type);
			return block;
		}

		/// <summary>A tower's grid, its look and its block creator with a prefab for each block type
		/// (in EBlockType order): what the player's tower, its save-slot previews and the minimap share.</summary>
		static GameObject Tower(string name, Transform parent = null)
		{
			// With a parent the tower is a child object (the minimap's mirror); without one it
			// becomes a prefab of its own.
			GameObject tower = parent != null ? Child(parent, name) : EngineHost.NewPrefab(name);
			tower.AddComponent<EventSystem>();
			GridBuilding building = tower.AddComponent<GridBuilding>();
			EngineHost.Set(building, "width", TowerWidth);
			EngineHost.Set(building, "height", TowerHeight);
			// Builds one limit per EBlockType value, in enum order: 1 for CORE, 100 for a BUILDING
			// type and 3 for every other type. CORE is tested first; its category is SPECIAL, so
			// it would otherwise get 3.
			var limits = new List<int>();
			foreach (EBlockType type in Enum.GetValues(typeof(EBlockType)))
				limits.Add(type == EBlockType.CORE ? 1 : CategoryOf(type) == EBlockCategory.BUILDING ? 100 : 3);
			EngineHost.Set(building, "blockLimits", limits);
			GridBuildingVisualization vis = tower.AddComponent<GridBuildingVisualization>();
			// The visualization's size is the grid in units: 768 by 1152 for 12 by 18 cells of 64.
			EngineHost.Set(vis, "width", (float)(TowerWidth * Cell));
			EngineHost.Set(vis, "height", (float)(TowerHeight * Cell));
			EngineHost.Set(vis, "blockWidth", (float)Cell);
			EngineHost.Set(vis, "blockHeight", (float)Cell);
			EngineHost.Set(vis, "gridLinePrefab", EngineHost.NewPrefab("GridLine").AddComponent<LineRenderer>());

			var prefabs = new List<BlockCreationPrefabs>();
			// A single visualization prefab is shared by every block entry of this tower. Its
			// three child sprites go to DamageState in the order Broken, Damaged, Pristine.
			GameObject visualization = EngineHost.NewPrefab("BlockVisualization");
			visualization.AddComponent<UISprite>();
			var states = new List<UISprite>();
			foreach (string state in new[] { "Broken", "Damaged", "Pristine" })
				states.Add(Add<UISprite>(visualization.transform, state));
			EngineHost.Set(visualization.AddComponent<DamageState>(), "damageStates", states);
			// One entry per EBlockType value in enum order, so the k-th entry holds the prefab for
			// the k-th enum value. BlockPrefab runs again on each call, so every tower built here
			// gets its own fresh set of block prefabs.
			foreach (EBlockType type in Enum.GetValues(typeof(EBlockType)))
			{
				var entry = new BlockCreationPrefabs();
				EngineHost.Set(entry, "blockPrefab", BlockPrefab(type));
				EngineHost.Set(entry, "blockVisualizationPrefab", visualization);
				prefabs.Add(entry);
			}
			EngineHost.Set(tower.AddComponent<BlockCreator>(), "prefabs", prefabs);
			return tower;
		}

		/// <summary>The player's tower: a tower with the editor's input and pinch, the loader and the saver.</summary>
		public static GameObject TowerPrefab()
		{
			// The player's tower is a prefab: it is built with no parent, and Build hands it to
			// BuildScreen as towerPrefab.
			GameObject tower = Tower("Tower");
			tower.AddComponent<BoxCollider>();
			tower.AddComponent<PinchInput>();
			GridInput input = tower.AddComponent<GridInput>();
			// A press on the grid counts as a hold after 0.5 s. GridInput gets the PinchInput
			// added just above.
			EngineHost.Set(input, "holdTime", 0.5f);
			EngineHost.Set(input, "pinchInput", tower.GetComponent<PinchInput>());
			// The paint indicator starts hidden and carries the sprite names for painting and
			// erasing.
			PaintIndicator paint = Add<PaintIndicator>(tower.transform, "PaintIndicator");
			paint.gameObject.AddComponent<UISprite>();
			EngineHost.Set(paint, "paintImage", "UI_build_paint");
			EngineHost.Set(paint, "eraseImage", "UI_build_erase");
			paint.gameObject.SetActive(false);
			BuildingEditorInputHandler editor = tower.AddComponent<BuildingEditorInputHandler>();
			EngineHost.Set(editor, "blockCreator", tower.GetComponent<BlockCreator>());
			EngineHost.Set(editor, "paintIndicator", paint);
			var lookup = new List<EBuildingEditorSelections>();
			// Adds every integer value from FREE_MOVE through ERASE inclusive, in ascending order.
			for (var e = EBuildingEditorSelections.FREE_MOVE; e <= EBuildingEditorSelections.ERASE; e++) lookup.Add(e);
			EngineHost.Set(editor, "blockTypeLookup", lookup);
			var paintable = new List<bool>();
			// Parallel to the enum: true where the type's category is BUILDING, false for weapons,
			// support blocks and the core.
			foreach (EBlockType type in Enum.GetValues(typeof(EBlockType)))
				paintable.Add(CategoryOf(type) == EBlockCategory.BUILDING);
			EngineHost.Set(editor, "paintableBlockTypes", paintable);
			// The radio handler starts with an empty button list.
			tower.AddComponent<RadioButtonHandler>().buttons = new List<UIToggle>();
			tower.AddComponent<BuildingMode>();
			tower.AddComponent<BuildingSaver>();
			// StarterTower follows Layout's format: 12 groups of 18 entries, one group per column,
			// then a trailing "0". That makes 217 entries, the size of Layout's array.
			EngineHost.Set(tower.AddComponent<BuildingLoader>(), "starterTower", StarterTower);
			// The battle: block taps and the camera's drag on the grid wait, switched off, for
			// BuildingMode; the layout goes to the opponent when the match starts.
			BattleTower(tower);
			// This has to follow BattleTower, which is what adds BlockInput. Called earlier,
			// GetComponent would return null and the assignment would throw.
			tower.GetComponent<BlockInput>().enabled = false;
			tower.AddComponent<GridCameraDragger>().enabled = false;
			// The replicator sits on the same object as the grid it sends.
			tower.AddComponent<BuildingReplicator>();
			return tower;
		}

		/// <summary>A toggle of a block list: it selects its block type, shows the type's counts and
		/// stats, and drags its icon onto the tower.</summary>
		static void BlockToggle(Transform list, EBlockType type)
		{
			// The toggle object is named after the block type. Group 1 puts the toggles of all
			// four lists into one NGUI radio group, so choosing a block in any list clears the
			// toggle chosen in the others.
			UIToggle toggle = Add<UIToggle>(list, type.ToString());
			toggle.group = 1;
			toggle.gameObject.AddComponent<UISprite>().spriteName = type.ToString();
			toggle.gameObject.AddComponent<BoxCollider>();
			OnButtonRadioHandler radio = toggle.gameObject.AddComponent<OnButtonRadioHandler>();
			// The value ID is the enum's numeric value plus one, so the type with value 0 gets 1.
			radio.valueID = (int)type + 1;
			EventDelegate onChange = new EventDelegate(radio, "OnValueChange");
			// Binding the toggle as the delegate's first argument means OnValueChange receives the
			// toggle whose state changed.
			onChange.parameters[0].obj = toggle;
			toggle.onChange.Add(onChange);
			BlockSelection selection = toggle.gameObject.AddComponent<BlockSelection>();
			EngineHost.Set(selection, "blockType", type);
			// Each label is a child named exactly as the BlockSelection field it fills.
			foreach (string label in new[] { "blockNameLabel", "blockCanPlaceLabel", "blockCraftedLabel", "healthLabel", "damageLabel", "coolDownLabel", "buildCostLabel" })
				EngineHost.Set(selection, label, Add<UILabel>(toggle.transform, label));
			EngineHost.Set(selection, "grayedOut", Child(toggle.transform, "GrayedOut", false));
			EngineHost.Set(selection, "background", Child(toggle.transform, "Background"));
			// The dragged icon is a prefab named from the enum value plus "Icon", such as
			// "WOODIcon". It carries a BlockType script holding the same type.
			GameObject icon = EngineHost.NewPrefab(type + "Icon");
			icon.AddComponent<UISprite>().spriteName = type.ToString();
			EngineHost.Set(icon.AddComponent<BlockType>(), "blockType", type);
			ImageDragDrop drag = toggle.gameObject.AddComponent<ImageDragDrop>();
			EngineHost.Set(drag, "dragObjectPrefab", icon.transform);
			// A drag starts only after the pointer moves 10 units, so a short tap still selects
			// the toggle.
			EngineHost.Set(drag, "dragThreshold", 10f);
		}

		/// <summary>The block list of a tab, loaded by the tabbed region.</summary>
		static GameObject BlockList(int tab)
		{
			// The list is a scroll panel with one toggle per block type of the tab, in BlockLists
			// order.
			GameObject list = EngineHost.NewPrefab(ListNames[tab] + "SelectionList");
			list.AddComponent<UIPanel>();
			list.AddComponent<UIScrollView>();
			foreach (EBlockType type in BlockLists[tab]) BlockToggle(list.transform, type);
			return list;
		}

		/// <summary>A slot of the save and load carousel: unlocked it previews its tower and loads it.</summary>
		static GameObject SaveSlotPrefab(bool locked)
		{
			// The prefab name differs between locked and unlocked slots, and it is the last part
			// of the path RegisterAll stores it under.
			GameObject slot = EngineHost.NewPrefab(locked ? "LockedSaveSlots" : "UnlockedSaveSlots");
			SaveSlot saveSlot = slot.AddComponent<SaveSlot>();
			Add<UILabel>(slot.transform, "Name");
			slot.AddComponent<BoxCollider>();
			// The one click handler is UnlockPopup on a locked slot and LoadPopup on an unlocked
			// one.
			slot.AddComponent<UIButton>().onClick.Add(new EventDelegate(saveSlot, locked ? "UnlockPopup" : "LoadPopup"));
			if (!locked)
			{
				// The rest applies to unlocked slots only: the usability sprite with its two
				// sprite names, and the two overlays, both hidden, for missing blocks that can or
				// cannot be crafted.
				EngineHost.Set(saveSlot, "usibilitySymbol", Add<UISprite>(slot.transform, "Usable"));
				EngineHost.Set(saveSlot, "usableSprite", "UI_save_ok");
				EngineHost.Set(saveSlot, "unusableSprite", "UI_save_missing");
				EngineHost.Set(saveSlot, "missingBlocksCannotCraftOverlay", Child(slot.transform, "CannotCraft", false));
				EngineHost.Set(saveSlot, "missingBlocksCanCraftOverlay", Child(slot.transform, "CanCraft", false));
				// The preview is built as a tower prefab of its own (no parent) and then moved
				// under the slot. Its BuildingLoader gets no starterTower, unlike the player's
				// tower.
				GameObject preview = Tower("Preview");
				preview.AddComponent<BuildingLoader>();
				preview.transform.SetParent(slot.transform, false);
			}
			return slot;
		}

		/// <summary>A popup under the root, hidden, with a button that closes it.</summary>
		static GameObject Popup(Transform root, string name)
		{
			// The popup starts hidden. Its Close child is a UIButtonActivate with state false
			// aimed at the popup, and it gets no UIButton or collider here.
			GameObject popup = Child(root, name, false);
			UIButtonActivate close = Add<UIButtonActivate>(popup.transform, "Close");
			close.target = popup;
			close.state = false;
			return popup;
		}

		/// <summary>A button that shows a hidden object.</summary>
		static GameObject Opens(Transform parent, string name, GameObject target)
		{
			// Unlike Popup's close button, this one leaves state at its default and only sets the
			// target.
			UIButtonActivate button = Add<UIButtonActivate>(parent, name);
			button.target = target;
			return button.gameObject;
		}

		/// <summary>The build screen: the camera, the tower made from its prefab, the block bar, the
		/// counters, the popups, the save slots, the camera's drag, pinch and minimap, the news and the
		/// daily spin, the menu.</summary>
		public static void Build()
		{
			// The build screen's root. The tower itself is not placed here; BuildScreen receives
			// the prefab from TowerPrefab.
			var root = new GameObject("BuildScreenUIRoot");
			Transform r = root.transform;
			Camera camera = Add<Camera>(r, "Camera");
			// An orthographic size of half the screen height makes one world unit match one screen
			// pixel vertically.
			camera.orthographicSize = Screen.height / 2f;
			camera.gameObject.AddComponent<UICamera>();

			BuildScreenUI ui = Add<BuildScreenUI>(r, "BuildScreenUI");
			EngineHost.Set(ui, "radioButtons", new List<UIToggle>());
			ui.playerLabel = Add<UILabel>(ui.transform, "PlayerName");
			ui.playerTitleLabel = Add<UILabel>(ui.transform, "PlayerTitle");
			Add<UILabel>(r, "BlocksPlaced").gameObject.AddComponent<BlocksPlacedTextUpdater>();

			// The block bar: four tabs, the label of the chosen one, and the lists they show.
			UIWidget bar = Add<UIWidget>(r, "BlockBar");
			// The block bar is 700 units wide; ResolutionController receives it below as rtAnchor.
			bar.width = 700;
			EventSystem barEvents = bar.gameObject.AddComponent<EventSystem>();
			TabButtons tabs = bar.gameObject.AddComponent<TabButtons>();
			var tabButtons = new List<UIButton>();
			// The tab order matches BlockLists, ListNames and the four TabLabel keys below. Each
			// tab's ButtonPress delegate is bound to that tab's own UIButton, so TabButtons can
			// tell which was pressed.
			foreach (string name in new[] { "WeaponsTab", "SupportTab", "SpecialTab", "BuildingTab" })
			{
				UIButton tab = Add<UIButton>(bar.transform, name);
				tab.gameObject.AddComponent<BoxCollider>();
				EventDelegate press = new EventDelegate(tabs, "ButtonPress");
				press.parameters[0].obj = tab;
				tab.onClick.Add(press);
				tabButtons.Add(tab);
			}
			EngineHost.Set(tabs, "buttons", tabButtons);
			EngineHost.Set(tabs, "selectedButtonArt", Child(bar.transform, "SelectedTab"));
			EngineHost.Set(tabs, "eventSystem", barEvents);
			// Index 3 is the fourth tab, BuildingTab, so the building blocks are the list shown
			// first.
			EngineHost.Set(tabs, "selectedButtonIndex", 3);
			tabs.tabGraphic = Add<UISprite>(bar.transform, "TabGraphic");
			TabLabel tabLabel = Add<UILabel>(bar.transform, "TabLabel").gameObject.AddComponent<TabLabel>();
			EngineHost.Set(tabLabel, "labels", new List<string> { "LOC_KEY_Tab_Weapons", "LOC_KEY_Tab_Support", "LOC_KEY_Tab_Special", "LOC_KEY_Tab_Building" });
			EngineHost.Set(tabLabel, "eventSystem", barEvents);
			TabbedRegion regions = Add<TabbedRegion>(bar.transform, "Regions");
			// Four empty slots, one per tab, in tab order.
			regions.regions = new List<UIPanel> { null, null, null, null };
			EngineHost.Set(regions, "eventSystem", barEvents);

			// Play: the check, the invalid tower popup, and the play popup's practice, match and friend buttons.
			GameObject play = Button(r, "Play", ui, "ValidateTower");
			GameObject invalidContainer = Popup(r, "InvalidTower");
			InvalidTowerPopup invalid = Add<InvalidTowerPopup>(invalidContainer.transform, "Popup");
			EngineHost.Set(invalid, "failureLabels", new List<UILabel> { Add<UILabel>(invalid.transform, "Failure0"), Add<UILabel>(invalid.transform, "Failure1") });
			EngineHost.Set(ui, "invalidPopupContainer", invalidContainer);
			EngineHost.Set(ui, "invalidPopup", invalid);
			ui.playPopup = Popup(r, "PlayPopup");
			// Practice takes the tower to the Practice scene and Battle takes it to Play. Both
			// buttons run their script's Play method.
			PlayButton practice = PlayButton(ui.playPopup.transform, "Practice", "Practice", "Play");
			EngineHost.Set(ui, "practiceButton", practice);
			PlayButton battle = PlayButton(ui.playPopup.transform, "Battle", "Play", "Play");
			EngineHost.Set(ui, "playButton", battle);
			// The friend button runs the match button's PlayFriend, so the tower goes with a friend's
			// match too; a friend's invite leaves only the friend button, whose label names the friend.
			GameObject friend = Add<UISprite>(ui.playPopup.transform, "PlayFriend").gameObject;
			friend.AddComponent<BoxCollider>();
			// The friend button is a sprite with a collider whose click goes to the battle
			// button's PlayFriend, not to a script of its own.
			Clicks(friend, battle, "PlayFriend");
			EngineHost.Set(battle, "playFriendsLabel", Add<UILabel>(friend.transform, "Label"));
			EngineHost.Set(battle, "praticeButton", practice.gameObject);
			// FriendsPrefab builds a new prefab on this call, separate from the one the menu gets,
			// and it is instantiated under the root. Marked as the invite panel and deactivated,
			// it waits for PlayButton to show it.
			battle.friendPanel = UnityEngine.Object.Instantiate(FriendsPrefab(), r);
			battle.friendPanel.name = "InviteFriends";
			battle.friendPanel.GetComponent<FriendsListController>().invitePanel = true;
			battle.friendPanel.SetActive(false);
			ui.infoPopupContainer = Popup(r, "Info");
			EngineHost.Set(ui, "infoText", Add<UILabel>(ui.infoPopupContainer.transform, "Text"));
			ui.noCraftedPopupContainer = Popup(r, "NoCrafted");
			// The no-crafted popup's only button sends the player to crafting through the UI's
			// CraftingPressed.
			Button(ui.noCraftedPopupContainer.transform, "Crafting", ui, "CraftingPressed");

			// The core's disguise picker, opened when a core is placed.
			CorePopup core = Add<CorePopup>(r, "CoreDisguise");
			// The picker starts hidden under the CorePopup.
			ui.coreDisguisePanel = Child(core.transform, "Picker", false);
			string[] disguises = { "Block_Core", "Block_Wood_CoreCover", "block_iron_P", "block_brass_P" };
			// The loop index is the disguiseIndex, so button i stands for entry i of the core's
			// disguise list in BlockPrefab. The two arrays must keep the same order.
			for (int i = 0; i < disguises.Length; i++)
			{
				UISprite sprite = Add<UISprite>(ui.coreDisguisePanel.transform, disguises[i]);
				sprite.spriteName = disguises[i];
				DisguiseButton disguise = sprite.gameObject.AddComponent<DisguiseButton>();
				EngineHost.Set(disguise, "disguiseIndex", i);
				EngineHost.Set(disguise, "corePopup", core);
				sprite.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(disguise, "Press"));
			}

			// The analytics of the screen's events, listening before the screen starts.
			Flurry flurry = Add<Flurry>(r, "Analytics");
			// Only BUILD_START and BUILD_END are logged; both timed-event lists are empty.
			EngineHost.Set(flurry, "loggedEvents", new List<EEventType> { EEventType.BUILD_START, EEventType.BUILD_END });
			EngineHost.Set(flurry, "timedEventsBegin", new List<EEventType>());
			EngineHost.Set(flurry, "timedEventsEnd", new List<EEventType>());

			// Erasing the whole tower: a hold on the eraser asks, yes erases.
			BuildScreen screen = Add<BuildScreen>(r, "BuildScreen");
			EraserHold eraser = Add<EraserHold>(r, "Eraser");
			eraser.erasePanel = Popup(r, "ErasePanel");
			// A UIEventTrigger reports press and release separately, which lets the eraser time
			// how long it is held.
			UIEventTrigger hold = eraser.gameObject.AddComponent<UIEventTrigger>();
			hold.onPress.Add(new EventDelegate(eraser, "Pressed"));
			hold.onRelease.Add(new EventDelegate(eraser, "Released"));
			// Yes erases the tower through BuildScreen and hides the erase panel on the same
			// click.
			UIButtonActivate yes = Button(eraser.erasePanel.transform, "Yes", screen, "EraseTower").AddComponent<UIButtonActivate>();
			yes.target = eraser.erasePanel;
			yes.state = false;

			// The save and load popup: the carousel of slots, save, quick build, unlock and the load confirmation.
			ui.saveLoadPopup = Popup(r, "SaveLoadPopup");
			// The SaveLoad button only activates the popup; the popup's own Close hides it.
			Opens(r, "SaveLoad", ui.saveLoadPopup);
			Transform saveLoad = ui.saveLoadPopup.transform;
			UIScrollView slots = Add<UIScrollView>(saveLoad, "Slots");
			slots.gameObject.AddComponent<UIPanel>();
			// The slots scroll sideways, and UICenterOnChild on the list snaps a slot to the
			// centre.
			slots.movement = UIScrollView.Movement.Horizontal;
			SaveSlotList list = Add<SaveSlotList>(slots.transform, "List");
			list.gameObject.AddComponent<UICenterOnChild>();
			// Button returns a GameObject, while the list's saveButton field takes the UIButton on
			// it.
			EngineHost.Set(list, "saveButton", Button(saveLoad, "Save", list, "Save").GetComponent<UIButton>());
			Button(saveLoad, "QuickBuild", list, "QuickBuild");
			GameObject unlock = Popup(saveLoad, "UnlockPopup");
			EngineHost.Set(list, "unlockPopup", unlock);
			EngineHost.Set(list, "purchaseSlotText", Add<UILabel>(unlock.transform, "Text"));
			Button(unlock.transform, "Unlock", list, "Unlock");
			// The load confirmation starts hidden; the list holds it to show when a slot's load is
			// chosen.
			LoadConfirmation confirm = Add<LoadConfirmation>(saveLoad, "LoadConfirmation");
			confirm.gameObject.SetActive(false);
			Button(confirm.transform, "Yes", confirm, "Yes");
			Button(confirm.transform, "No", confirm, "No");
			EngineHost.Set(list, "loadConfirmation", confirm);

			// The camera: its drag screen (a plane that rides with it) and bounds, its zoom by the
			// tower's pinch, and the minimaps that mirror the tower and frame the camera.
			UISprite dragScreen = Add<UISprite>(camera.transform, "CameraDragScreen");
			UIWidget bounds = Add<UIWidget>(r, "CameraBounds");
			// The 400 by 600 bounds have the tower's 2:3 shape: 12 by 18 cells.
			bounds.width = 400;
			bounds.height = 600;
			CameraDragHandler drag = dragScreen.gameObject.AddComponent<CameraDragHandler>();
			EngineHost.Set(drag, "cameraBounds", bounds);
			PinchInputZMover zoom = camera.gameObject.AddComponent<PinchInputZMover>();
			// The camera's z stays between -1000 and -200. The zoom shares the drag handler's
			// bounds and reads the drag handler itself.
			EngineHost.Set(zoom, "minCameraZ", -1000f);
			EngineHost.Set(zoom, "maxCameraZ", -200f);
			EngineHost.Set(zoom, "zoomRate", 1f);
			EngineHost.Set(zoom, "cameraBounds", bounds);
			EngineHost.Set(zoom, "cameraDragHandler", drag);

			GameObject frame = Child(r, "Minimap");
			// The minimap's tower is a full Tower, made as a child of the frame rather than as a
			// prefab, and BuildingMirror copies the player's tower into it.
			GameObject mirror = Tower("MinimapTower", frame.transform);
			BuildingMirror minimap = mirror.AddComponent<BuildingMirror>();
			var locator = new LineRenderer[4];
			// Four line renderers frame the camera's view on the minimap.
			for (int i = 0; i < 4; i++) locator[i] = Add<LineRenderer>(frame.transform, "Locator" + i);
			EngineHost.Set(minimap, "locator", locator);
			EngineHost.Set(minimap, "locatorTransform", camera.transform);
			EngineHost.Set(minimap, "locatorBaseWidth", 0.1f);
			EngineHost.Set(minimap, "locatorBaseHeight", 0.2f);
			UIWidget map = Add<UIWidget>(frame.transform, "MapBounds");
			// The map's 120 by 180 is also 2:3, the same shape as the camera bounds and the tower.
			map.width = 120;
			map.height = 180;
			EngineHost.Set(minimap, "minimapBounds", map);
			EngineHost.Set(minimap, "cameraHandler", drag);
			EngineHost.Set(ui, "minimap", minimap);
			// The brush minimap starts hidden. The brush camera follows the build camera and has
			// the brush minimap as its target.
			GameObject brush = Child(r, "BrushMinimap", false);
			brush.AddComponent<MiniMapScaler>();
			CameraFollow follow = Add<CameraFollow>(r, "BrushCamera");
			follow.gameObject.AddComponent<Camera>();
			follow.minimap = brush;
			follow.cam = camera;

			// ResolutionController gets the block bar, the tab regions, the Play button and a new
			// top panel to lay out.
			ResolutionController resolution = Add<ResolutionController>(r, "Resolution");
			resolution.rtAnchor = bar;
			resolution.tabRegions = regions;
			resolution.playButton = play;
			resolution.topPanel = Add<UIWidget>(r, "TopPanel");

			// TowerPrefab builds the player's tower prefab, with its own set of block prefabs,
			// during this call.
			EngineHost.Set(screen, "towerPrefab", TowerPrefab());
			EngineHost.Set(screen, "buildScreenUI", ui);
			EngineHost.Set(screen, "buildCamera", camera.transform);
			EngineHost.Set(screen, "cameraDragScreen", dragScreen);
			// Menu also calls BuildScreenObjects, which adds the Back, store and background
			// objects to this same root.
			screen.mManager = Menu(r);

			// The news page (its own page, then on to the daily spin) and the daily spin's prefab.
			screen.newsWindow = Child(r, "News", false);
			BBWebViewController web = screen.newsWindow.AddComponent<BBWebViewController>();
			web.newsHolder = Child(screen.newsWindow.transform, "NewsHolder", false);
			Button(screen.newsWindow.transform, "Page", web, "LoadWebView");
			Button(screen.newsWindow.transform, "Close", web, "CloseButton");
			// The daily spin is a prefab that BuildScreen keeps as dailyPrefab. Its spin, win,
			// lose and big-win screens start hidden, and its Ok runs OkayButton.
			DailyRewardController daily = EngineHost.NewPrefab("DailyReward").AddComponent<DailyRewardController>();
			daily.spinScreen = Child(daily.transform, "Spin", false);
			daily.winScreen = Child(daily.transform, "Win", false);
			daily.loseScreen = Child(daily.transform, "Lose", false);
			daily.bigWin = Child(daily.transform, "BigWin", false);
			daily.winLabel = Add<UILabel>(daily.transform, "WinLabel");
			daily.winSprite = Add<UISprite>(daily.transform, "WinSprite");
			Button(daily.transform, "Ok", daily, "OkayButton");
			screen.dailyPrefab = daily.gameObject;
		}

		/// <summary>A button of the play popup that takes the tower to a scene.</summary>
		static PlayButton PlayButton(Transform popup, string name, string scene, string method)
		{
			// nextScene is the scene name the button's method goes to, such as "Practice" or
			// "Play". The UIButton is added to the PlayButton's own object.
			PlayButton button = Add<PlayButton>(popup, name);
			EngineHost.Set(button, "nextScene", scene);
			button.gameObject.AddComponent<UISprite>();
			button.gameObject.AddComponent<BoxCollider>();
			button.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(button, method));
			return button;
		}

		/// <summary>The build screen's side menu, hidden until the back button shows it, with the
		/// windows its buttons open; and the screen's other objects that lead off the build jobs.</summary>
		public static MenuManager Menu(Transform root)
		{
			// The side menu, its shade and the online player count live under one Menu object.
			MenuManager menu = Add<MenuManager>(root, "Menu");
			menu.mainPanel = Child(menu.transform, "MainPanel");
			// The main panel sits 400 units left of the menu's origin.
			menu.mainPanel.transform.localPosition = new Vector3(-400f, 0f, 0f);
			menu.shade = Add<UISprite>(menu.transform, "Shade");
			menu.playerCount = Add<UILabel>(menu.transform, "PlayersOnline");
			Transform panel = menu.mainPanel.transform;
			// Each button calls the method formed from its name plus "Pressed": "Crafting" runs
			// CraftingPressed and "HelpShift" runs HelpShiftPressed.
			foreach (string button in new[] { "Crafting", "Friends", "Leaderboard", "Store", "Codex", "Trophy", "Settings", "HelpShift" })
				Button(panel, button, menu, button + "Pressed");
			Button(panel, "Close", menu, "Hide");
			TitleSelect(panel);
			// The settings, friends and trophy windows are prefabs held by the menu, each built
			// fresh here.
			menu.settingsPrefab = SettingsPrefab();
			menu.friendsPrefab = FriendsPrefab();
			menu.trophyPrefab = TrophyPrefab();
			// The menu is deactivated only after all its children exist, so its scripts start only
			// when it is shown.
			menu.gameObject.SetActive(false);
			// Called with the screen's root, not the menu, so these objects stay visible while the
			// menu is hidden.
			BuildScreenObjects(root);
			return menu;
		}

		/// <summary>The popups and the loading cover that BBPopUpManager loads.</summary>
		public static GameObject PersistentRoot()
		{
			// The popup controller sits under the root, but its loading windows are direct
			// children of the root, not of the popup.
			GameObject root = EngineHost.NewPrefab("PersistentRoot");
			BBPopUpUIController popup = Add<BBPopUpUIController>(root.transform, "PopUp");
			Transform t = popup.transform;
			popup.quickMessageWindow = Child(t, "QuickMessage", false);
			popup.messageText = Add<UILabel>(popup.quickMessageWindow.transform, "Message");
			popup.acceptBtn = Button(popup.quickMessageWindow.transform, "Accept", popup, "AcceptPressed");
			popup.declineBtn = Button(popup.quickMessageWindow.transform, "Decline", popup, "DeclinePressed");
			// The single Ok button runs the same AcceptPressed as Accept; only the buttons shown
			// differ.
			popup.acceptSingleBtn = Button(popup.quickMessageWindow.transform, "Ok", popup, "AcceptPressed");
			popup.loadingWindow = Child(root.transform, "LoadingLeft", false);
			popup.loadingWindow2 = Child(root.transform, "LoadingRight", false);
			popup.loadingLabel = Add<UILabel>(popup.loadingWindow.transform, "LoadingText");
			var blocks = new List<UISprite>();
			// Four sprite blocks are made under the left loading window and handed over as an
			// array.
			for (int i = 0; i < 4; i++) blocks.Add(Add<UISprite>(popup.loadingWindow.transform, "Block" + i));
			popup.loadingBlocks = blocks.ToArray();
			popup.tutorialBacker = Child(t, "TutorialBacker", false);
			popup.trophyWindow = Child(t, "Trophy", false);
			popup.trophyLabel = Add<UILabel>(popup.trophyWindow.transform, "Text");
			popup.trophyTitle = Add<UILabel>(popup.trophyWindow.transform, "Title");
			popup.trophySprite = Add<UISprite>(popup.trophyWindow.transform, "Icon");
			return root;
		}

		// ---- the managers of StartUp, the build screen's menu and windows, Crafting and Codex ----

		/// <summary>Labels for a script's fields, each on a child named as its field.</summary>
		static void Labels(Component target, params string[] fields)
		{
			// Each field name doubles as the child's name, so the object tree shows which field a
			// label fills.
			foreach (string field in fields)
				EngineHost.Set(target, field, Add<UILabel>(target.transform, field));
		}

		static void Sprites(Component target, params string[] fields)
		{
			foreach (string field in fields)
				EngineHost.Set(target, field, Add<UISprite>(target.transform, field));
		}

		static void Objects(Component target, params string[] fields)
		{
			foreach (string field in fields)
				EngineHost.Set(target, field, Child(target.transform, field));
		}

		/// <summary>Makes an object a button that runs a method of a script when clicked.</summary>
		static GameObject Clicks(GameObject go, MonoBehaviour target, string method)
		{
			// Unlike Button, this adds the UIButton to an object that already exists, such as a
			// sprite with its own look.
			go.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
			return go;
		}

		/// <summary>A scroll view with a grid in it.</summary>
		static UIGrid Grid(Transform parent, string name)
		{
			// Used where the caller needs only the grid; the scroll view is still created and then
			// ignored.
			UIScrollView scroll;
			return Grid(parent, name, out scroll);
		}

		static UIGrid Grid(Transform parent, string name, out UIScrollView scroll)
		{
			// The grid is a child named "Grid" under the scroll view, which gets the given name.
			scroll = Add<UIScrollView>(parent, name);
			return Add<UIGrid>(scroll.transform, "Grid");
		}

		/// <summary>The managers that the scripts reach by a static instance in every scene: beside
		/// the game managers, the trophies, levels, sound effects, Google Analytics and the store.
		/// (Flurry listens on the global event system of its own scene, which a scene load replaces:
		/// it sits in the scenes whose events it logs.)</summary>
		static void Managers(GameObject managers)
		{
			// These scripts go onto the GameManagers object built in StartUp; TrophyManager,
			// LevelManager, the sound manager, analytics and the store become root objects of
			// their own.
			managers.AddComponent<BBLocalNotification>();
			LeaderboardManager boards = managers.AddComponent<LeaderboardManager>();
			// The leaderboard manager holds both the window prefab and the entry prefab, each
			// built here.
			boards.LeaderboardWindowPrefab = LeaderboardWindowPrefab();
			boards.LeaderboardEntryPrefab = LeaderboardEntryPrefab();

			new GameObject("TrophyManager").AddComponent<TrophyManager>();
			new GameObject("LevelManager").AddComponent<LevelManager>();

			// The sound effects: Sound Manager Pro's manager with a blank clip for each effect's name.
			var sound = new GameObject("SoundManager");
			sound.AddComponent<Persistent>();
			sound.AddComponent<AudioSource>();
			CSSoundManager effects = sound.AddComponent<CSSoundManager>();
			SoundManager clips = sound.AddComponent<SoundManager>();
			MethodInfo effectName = typeof(CSSoundManager).GetMethod("soundToFileName", BindingFlags.NonPublic | BindingFlags.Instance);
			// Every CSSoundManager.Sounds value except NONE gets a clip lasting 1 s, named by
			// CSSoundManager's private soundToFileName through reflection. If that method is
			// renamed, GetMethod returns null and the loop throws on the first effect.
			foreach (CSSoundManager.Sounds effect in Enum.GetValues(typeof(CSSoundManager.Sounds)))
				if (effect != CSSoundManager.Sounds.NONE)
					clips.storedSFXs.Add(new AudioClip { name = (string)effectName.Invoke(effects, new object[] { effect }), length = 1 });

			GoogleAnalytics google = new GameObject("GoogleAnalytics").AddComponent<GoogleAnalytics>();
			google.propertyID = "UA-1-1";
			google.appName = "Tower Game";
			google.appVersion = "1.0";

			// The store is persistent. Its click catcher and window start hidden, and so do the
			// window's grid and working panel.
			FFIAPManager store = new GameObject("Store").AddComponent<FFIAPManager>();
			store.gameObject.AddComponent<Persistent>();
			store.clickCatcher = Child(store.transform, "ClickCatcher", false);
			store.storeWindow = Child(store.transform, "StoreWindow", false);
			Transform w = store.storeWindow.transform;
			store.grid = Child(w, "Grid", false);
			store.currencyBalanceLabel = Add<UILabel>(w, "Crystals");
			store.workingPanel = Child(w, "Working", false);
			store.workingLabel = Add<UILabel>(store.workingPanel.transform, "Label");
			Button(w, "Close", store, "CloseStore");
			// The store cell prefab holds three labels named after their fields, an icon and a Buy
			// button wired to the cell's BuyButtonPressed.
			GameObject cell = EngineHost.NewPrefab("StoreCell");
			cell.AddComponent<UISprite>();
			StoreCellController c = cell.AddComponent<StoreCellController>();
			Labels(c, "itemTitleLabel", "itemMarketingLabel", "priceLabel");
			c.itemSprite = Add<UISprite>(cell.transform, "Icon");
			Button(cell.transform, "Buy", c, "BuyButtonPressed");
			store.storeItemPrefab = cell;
		}

		/// <summary>The leaderboard window that LeaderboardManager opens under the build screen.</summary>
		static GameObject LeaderboardWindowPrefab()
		{
			GameObject window = EngineHost.NewPrefab("LeaderboardWindow");
			LeaderboardUIController ui = window.AddComponent<LeaderboardUIController>();
			Labels(ui, "noRankLabel", "playerNameLabel", "playerTitleLabel", "playerRankLabel", "playerValueLabel", "tabLabel");
			Sprites(ui, "playerAvatar", "topBarSprite");
			ui.tabObject = Child(window.transform, "Tab");
			// Each pair is a field name and a method: the sprite is created, made clickable for
			// the method, and set into the field of that name.
			string[][] buttons = {
				new[] { "globalButton", "OverallPressed" }, new[] { "youButton", "YouPressed" }, new[] { "friendsButton", "FriendsPressed" },
				new[] { "allTimeButton", "AllTimePressed" }, new[] { "thisWeekButton", "WeeklyPressed" }, new[] { "thisMonthButton", "MonthlyPressed" } };
			foreach (string[] b in buttons)
			{
				UISprite sprite = Add<UISprite>(window.transform, b[0]);
				Clicks(sprite.gameObject, ui, b[1]);
				EngineHost.Set(ui, b[0], sprite);
			}
			// Each board button calls "Show" plus its name plus "Leaderboard", so Elo runs
			// ShowEloLeaderboard.
			foreach (string board in new[] { "Wins", "Elo", "Rank", "AP" })
				Button(window.transform, board, ui, "Show" + board + "Leaderboard");
			Button(window.transform, "Close", ui, "CloseButton");
			Grid(window.transform, "Scroll");
			return window;
		}

		static GameObject LeaderboardEntryPrefab()
		{
			GameObject row = EngineHost.NewPrefab("LeaderboardEntry");
			// A leaderboard row holds three labels named after their fields and a background
			// sprite.
			LeaderboardEntryController entry = row.AddComponent<LeaderboardEntryController>();
			Labels(entry, "rankLabel", "nameLabel", "scoreLabel");
			entry.bg = Add<UISprite>(row.transform, "bg");
			return row;
		}

		/// <summary>The objects of the build screen that lead off the build jobs: the back button
		/// that opens the menu, the store button, the background behind the screen and the
		/// background shop with the button that opens it.</summary>
		static void BuildScreenObjects(Transform root)
		{
			// GetComponentInChildren finds the BuildScreen that Build added under this root before
			// calling Menu. If there were none, the delegate's target would be null.
			Button(root, "Back", root.GetComponentInChildren<BuildScreen>(), "BackButton");
			StoreButton store = Add<StoreButton>(root, "StoreButton");
			store.currenceyLabel = Add<UILabel>(store.transform, "Crystals");
			Clicks(store.gameObject, store, "OpenStore");

			UITexture background = Add<UITexture>(root, "Background");
			// ChangeBackground is handed the texture on its own object to replace.
			background.gameObject.AddComponent<ChangeBackground>().thisTexture = background;

			GameObject cell = EngineHost.NewPrefab("BackgroundCell");
			BackgroundCellObject c = cell.AddComponent<BackgroundCellObject>();
			Labels(c, "costLabel", "titleLabel");
			c.bgPreview = Add<UISprite>(cell.transform, "Preview");
			Clicks(c.bgPreview.gameObject, c, "PreviewPressed");
			c.costSprite = Child(cell.transform, "CostIcon");
			c.equipped = Child(cell.transform, "Equipped", false);
			// Only Buy starts active. Each button's field is its lower-cased name plus "Button":
			// "Buy" fills buyButton, and "Unequip" fills unequipButton.
			foreach (string button in new[] { "Buy", "Equip", "Unequip" })
			{
				GameObject b = Button(cell.transform, button, c, button + "Pressed");
				b.SetActive(button == "Buy");
				EngineHost.Set(c, button.ToLower() + "Button", b);
			}
			// The background shop starts hidden. Its grid and scroll view come from Grid, and the
			// button made by Opens at the end shows it.
			BackgroundSelector shop = Child(root, "Backgrounds", false).AddComponent<BackgroundSelector>();
			shop.currencyLabel = Add<UILabel>(shop.transform, "Crystals");
			// Grid's out parameter writes the scroll view straight into the shop's field.
			shop.grid = Grid(shop.transform, "Scroll", out shop.scrollView);
			shop.bgPreviewPrefab = cell;
			shop.previewPanel = Child(shop.transform, "PreviewPanel", false);
			shop.previewTexture = Add<UITexture>(shop.previewPanel.transform, "Texture");
			Button(shop.previewPanel.transform, "Close", shop, "ClosePreview");
			Button(shop.transform, "Close", shop, "CloseButton");
			Opens(root, "BackgroundsButton", shop.gameObject);
		}

		/// <summary>The player's title and avatar in the menu, with the list of won titles.</summary>
		static void TitleSelect(Transform panel)
		{
			// A title row prefab: its whole object is clickable and runs the row's Pressed.
			GameObject row = EngineHost.NewPrefab("TitleRow");
			TitleObject title = row.AddComponent<TitleObject>();
			title.label = Add<UILabel>(row.transform, "Label");
			title.bg = Child(row.transform, "Background");
			Clicks(row, title, "Pressed");
			TitleSelectController select = Add<TitleSelectController>(panel, "Titles");
			select.titleObjectPrefab = row;
			// The dropdown holds the scroll grid that title rows go into; the arrow sprite runs
			// ArrowButtonPressed.
			select.panelShow = Child(select.transform, "Dropdown");
			select.grid = Grid(select.panelShow.transform, "Scroll", out select.scrollView);
			select.arrowButton = Add<UISprite>(select.transform, "Arrow");
			Clicks(select.arrowButton.gameObject, select, "ArrowButtonPressed");
			select.titleLabel = Add<UILabel>(select.transform, "Title");
			select.avatar = Add<UISprite>(select.transform, "Avatar");
		}

		/// <summary>The settings window: its tabs (settings, credits, terms, privacy, account) with
		/// their windows; the account tab holds the account settings and the Facebook link.</summary>
		static GameObject SettingsPrefab()
		{
			GameObject prefab = EngineHost.NewPrefab("Settings");
			Transform t = prefab.transform;
			SettingsManager tabs = prefab.AddComponent<SettingsManager>();
			tabs.titleLabel = Add<UILabel>(t, "Title");
			// Each tab calls its name plus "Pressed" and fills the field named by lower-casing the
			// first letter and adding "Button": "Eula" runs EulaPressed and fills eulaButton.
			foreach (string tab in new[] { "Settings", "Credits", "Eula", "Privacy", "Account" })
			{
				UISprite button = Add<UISprite>(t, tab + "Button");
				Clicks(button.gameObject, tabs, tab + "Pressed");
				EngineHost.Set(tabs, char.ToLower(tab[0]) + tab.Substring(1) + "Button", button);
			}
			Button(t, "Restore", tabs, "RestorePressed");
			Button(t, "Close", tabs, "SettingsClosed");
			// The debug button starts hidden.
			tabs.debugButton = Child(t, "Debug", false);

			tabs.settingsWindow = Add<SettingsWindow>(t, "SettingsWindow");
			Transform w = tabs.settingsWindow.transform;
			tabs.settingsWindow.supportLabel = Add<UILabel>(w, "Support");
			// Each short name fills three fields: "ar" fills arSprite, arOnLabel and arOffLabel,
			// on child objects named "ar", "arOn" and "arOff".
			foreach (string toggle in new[] { "music", "sound", "build", "game", "ar", "evp" })
			{
				EngineHost.Set(tabs.settingsWindow, toggle + "Sprite", Add<UISprite>(w, toggle));
				EngineHost.Set(tabs.settingsWindow, toggle + "OnLabel", Add<UILabel>(w, toggle + "On"));
				EngineHost.Set(tabs.settingsWindow, toggle + "OffLabel", Add<UILabel>(w, toggle + "Off"));
			}
			// Six buttons, each calling the settings window method of the same name.
			foreach (string press in new[] { "MusicPressed", "SoundPressed", "BuildMinimapPressed", "GameMinimapPressed", "ArFriendPressed", "EverplayPressed" })
				Button(w, press, tabs.settingsWindow, press);

			tabs.creditsWindow = Add<CreditsWindow>(t, "Credits");
			tabs.creditsWindow.label = Add<UILabel>(tabs.creditsWindow.transform, "Text");
			// Each text window gets a TextAsset built from a fixed string, and its own child label
			// to show it.
			tabs.creditsWindow.text = new TextAsset("Design, code and art");
			tabs.creditsWindow.yResetCord = 1000;
			tabs.eulaWindow = Add<EulaWindow>(t, "Eula");
			tabs.eulaWindow.label = Add<UILabel>(tabs.eulaWindow.transform, "Text");
			tabs.eulaWindow.text = new TextAsset("Terms of use");
			tabs.privacyWindow = Add<PrivacyWindow>(t, "Privacy");
			tabs.privacyWindow.label = Add<UILabel>(tabs.privacyWindow.transform, "Text");
			tabs.privacyWindow.text = new TextAsset("Privacy policy");

			// The account tab is a plain child whose SettingsController gets three fields and six
			// buttons, each running the method it is named after.
			tabs.accountWindow = Child(t, "Account");
			Transform a = tabs.accountWindow.transform;
			SettingsController account = tabs.accountWindow.AddComponent<SettingsController>();
			account.userNameLabel = Add<UILabel>(a, "Username");
			account.passwordLabel = Add<UIInput>(a, "Password");
			account.emailLabel = Add<UILabel>(a, "Email");
			foreach (string method in new[] { "SetPassword", "UpdateUsername", "SetRecoveryEmail", "RecoverAccount", "LoadLoginHandler", "GenerateCode" })
				Button(a, method, account, method);
			// The social login section sits inside the account window, with a picture, two labels
			// and a login button that has a label under it.
			BBFacebookLogin fb = Add<BBFacebookLogin>(a, "Facebook");
			fb.playerImage = Add<UITexture>(fb.transform, "Picture");
			fb.connectedLabel = Add<UILabel>(fb.transform, "Connected");
			fb.fbWarningLabel = Add<UILabel>(fb.transform, "Warning");
			fb.loginBtn = Button(fb.transform, "Login", fb, "BtnLogin");
			fb.loginBtnLabel = Add<UILabel>(fb.loginBtn.transform, "Label");
			return prefab;
		}

		/// <summary>The friends window: the list four levels above its rows, as FriendController
		/// reaches it.</summary>
		public static GameObject FriendsPrefab()
		{
			// A row sits four levels below the controller: row → Grid → Scroll → Panel → Friends.
			// FriendController climbs that far to reach the list, so adding or removing a level
			// here breaks it.
			GameObject screen = EngineHost.NewPrefab("Friends");
			FriendsListController list = screen.AddComponent<FriendsListController>();
			Transform panel = Child(screen.transform, "Panel").transform;
			list.grid = Grid(panel, "Scroll", out list.scrollView);
			list.usernameField = Add<UILabel>(panel, "Username");
			list.empty = Child(panel, "Empty", false);
			// AddFriend, Refresh and Close each run the matching name plus "Pressed" on the list.
			foreach (string button in new[] { "AddFriend", "Refresh", "Close" })
				Button(panel, button, list, button + "Pressed");
			return screen;
		}

		/// <summary>A row of the friends list: a request with yes and no, or a friend with its status.</summary>
		static GameObject FriendEntryPrefab()
		{
			// The whole entry is clickable and runs InvitePressed. Its yes, no and remove buttons
			// have their own handlers.
			GameObject entry = EngineHost.NewPrefab("FriendEntry");
			FriendController f = entry.AddComponent<FriendController>();
			Clicks(entry, f, "InvitePressed");
			f.nameLabel = Add<UILabel>(entry.transform, "Name");
			f.statusLabel = Add<UISprite>(entry.transform, "Status");
			f.bg = Child(entry.transform, "Background");
			f.yesButton = Button(entry.transform, "Yes", f, "YesPressed");
			f.noButton = Button(entry.transform, "No", f, "NoPressed");
			f.removeButton = Button(entry.transform, "Remove", f, "RemovePressed");
			// The selected marker starts hidden.
			f.selectedSprite = Child(entry.transform, "Selected", false);
			return entry;
		}

		/// <summary>The trophy window: a row a trophy (name, description, progress, icon) and the points.</summary>
		static GameObject TrophyPrefab()
		{
			// The trophy row is a bare prefab of three labels and an icon, with no script. The
			// panel keeps it as trophyObjectPrefab.
			GameObject row = EngineHost.NewPrefab("TrophyRow");
			foreach (string label in new[] { "Name", "Description", "Progress" })
				Add<UILabel>(row.transform, label);
			Add<UISprite>(row.transform, "Icon");
			GameObject prefab = EngineHost.NewPrefab("Trophies");
			AchievementPanel panel = prefab.AddComponent<AchievementPanel>();
			panel.grid = Grid(prefab.transform, "Scroll", out panel.scrollView);
			panel.pointsLabel = Add<UILabel>(prefab.transform, "Points");
			panel.trophyObjectPrefab = row;
			return prefab;
		}

		/// <summary>The prefabs that CraftingManager loads by path: an item, a resource, a slot.</summary>
		static void RegisterCraftingPrefabs()
		{
			// The item prefab carries a TutorialPointObject besides its controller, along with
			// nine labels and eight child objects named after their fields.
			PlaceableItemController item = EngineHost.NewPrefab("PlaceableItemPrefab").AddComponent<PlaceableItemController>();
			item.gameObject.AddComponent<TutorialPointObject>();
			Labels(item, "nameLabel", "craftYeildAmountLabel", "canBePlacedLabel", "userInventoryAmountLabel", "healthLabel", "cooldownLabel", "damageLabel", "healLabel", "defenceLabel");
			Objects(item, "backgroundA", "backgroundB", "health", "cooldown", "damage", "heal", "defence", "highlight");
			item.itemSprite = Add<UISprite>(item.transform, "itemSprite");
			EngineHost.RegisterPrefab("Prefabs/Crafting/PlaceableItemPrefab", item.gameObject);

			// The resource prefab has two labels named after their fields and an icon sprite.
			CraftingResourceController resource = EngineHost.NewPrefab("CraftingResourceItemPrefab").AddComponent<CraftingResourceController>();
			Labels(resource, "debegResourceNameLabel", "userInventoryAmountLabel");
			resource.iconSprite = Add<UISprite>(resource.transform, "iconSprite");
			EngineHost.RegisterPrefab("Prefabs/Crafting/CraftingResourceItemPrefab", resource.gameObject);

			// The slot prefab has a collider, three labels, three child objects, a quick-complete
			// button and an icon.
			CraftingSlotController slot = EngineHost.NewPrefab("CraftingSlotPrefab").AddComponent<CraftingSlotController>();
			slot.gameObject.AddComponent<BoxCollider>();
			Labels(slot, "debugLabel", "timeRemainingLabel", "quickCompLabel");
			Objects(slot, "normalSprite", "lockSprite", "glowSprite");
			slot.quickCompleteButton = Button(slot.transform, "quickCompleteButton", slot, "QuickCompleteButton");
			slot.iconSprite = Add<UISprite>(slot.transform, "iconSprite");
			EngineHost.RegisterPrefab("Prefabs/Crafting/CraftingSlotPrefab", slot.gameObject);
			// The low-memory path is registered with the very same slot object, so both paths
			// yield one prefab.
			EngineHost.RegisterPrefab("Prefabs/Crafting/CraftingSlotPrefabLowMem", slot.gameObject);
		}

		/// <summary>The crafting screen: the item, resource and slot lists, the chosen item with
		/// its recipe and craft button, the hurry and unlock confirmation and the stats window.</summary>
		public static void Crafting()
		{
			// Every crafting part hangs off the CraftingManager's object. Its three lists are
			// scroll grids named Items, Resources and Slots.
			CraftingManager manager = new GameObject("Crafting").AddComponent<CraftingManager>();
			Transform t = manager.transform;
			manager.placeableItemGrid = Grid(t, "Items");
			manager.craftingResourceGrid = Grid(t, "Resources");
			manager.craftingSlotGrid = Grid(t, "Slots");
			manager.mainItemView = Child(t, "MainItem");
			manager.mainItemInvQty = Add<UILabel>(t, "InventoryCount");
			manager.mainItemName = Add<UILabel>(t, "Name");
			manager.mainItemBuildTime = Add<UILabel>(t, "BuildTime");
			manager.mainItemCraftingBtnLabel = Add<UILabel>(t, "CraftLabel");
			manager.currenceyLabel = Add<UILabel>(t, "Crystals");
			manager.recipeMakesLabel = Add<UILabel>(t, "Makes");
			manager.mainItemSprite = Add<UISprite>(t, "Sprite");
			// The craft button gets a collider and a sprite after Button creates it, and a label
			// as its child.
			manager.mainItemCraftButton = Button(t, "CraftButton", manager, "CraftCurrentItem");
			manager.mainItemCraftButton.AddComponent<BoxCollider>();
			manager.mainItemCraftButton.AddComponent<UISprite>();
			Add<UILabel>(manager.mainItemCraftButton.transform, "Label");
			manager.mainItemResourcesReq = new List<GameObject>();
			// Exactly three recipe-ingredient rows, each a ResourceClick with a sprite and a
			// label.
			for (int i = 0; i < 3; i++)
			{
				ResourceClick need = Add<ResourceClick>(t, "Need" + i);
				need.gameObject.AddComponent<UISprite>();
				need.label = Add<UILabel>(need.transform, "Label");
				manager.mainItemResourcesReq.Add(need.gameObject);
			}
			// Only the main item view is hidden while the stats window shows.
			manager.hideDuringStats = new List<GameObject> { manager.mainItemView };
			Button(t, "Back", manager, "BackToMenu");
			Button(t, "Stats", manager, "StatsButtonPressed");
			Button(t, "Store", manager, "OpenIAPStore");

			manager.confirmController = Add<ConfirmationController>(t, "Confirm");
			Labels(manager.confirmController, "costLabel", "purchaseLabel");
			Button(manager.confirmController.transform, "Ok", manager.confirmController, "ConfirmButtonPressed");
			Button(manager.confirmController.transform, "Cancel", manager.confirmController, "PurchaseCancelPressed");
			// The confirmation and the stats window both start hidden once their labels and
			// buttons exist.
			manager.confirmController.gameObject.SetActive(false);
			manager.statsController = Add<StatsManager>(t, "Stats");
			Labels(manager.statsController, "titleLabel", "hitPointsLabel", "costLabel", "sizeLabel", "physicalDamageLabel", "magicDamageLabel", "durationLabel", "towerLimitLabel", "chargeTimeLabel", "rechargeTimeLabel");
			Button(manager.statsController.transform, "Close", manager.statsController, "ClosePressed");
			manager.statsController.gameObject.SetActive(false);
		}

		/// <summary>The codex: a category button a server category, and the sections they scroll to.</summary>
		public static void Codex()
		{
			// The codex's body is a panel holding a section prefab: a label 100 units tall.
			var root = new GameObject("CodexRoot");
			CodexBody body = Add<CodexBody>(root.transform, "Body");
			body.gameObject.AddComponent<UIPanel>();
			GameObject section = EngineHost.NewPrefab("CodexSection");
			section.AddComponent<UILabel>().height = 100;
			EngineHost.Set(body, "codexSectionPrefab", section);
			GameObject category = EngineHost.NewPrefab("CodexCategory");
			category.AddComponent<UILabel>();
			// The category prefab is a label with a background sprite. Clicking anywhere on it
			// runs Select.
			CodexCategoryButton button = category.AddComponent<CodexCategoryButton>();
			button.bg = Add<UISprite>(category.transform, "Background").gameObject;
			Clicks(category, button, "Select");
			CodexScreen screen = Add<CodexScreen>(root.transform, "CodexScreen");
			EngineHost.Set(screen, "categoryPrefab", category.transform);
			// Category buttons are parented under a plain widget named Categories.
			EngineHost.Set(screen, "categoryParent", Add<UIWidget>(root.transform, "Categories").gameObject);
			EngineHost.Set(screen, "body", body);
			Button(root.transform, "Back", screen, "BackButton");
		}

		// ---- the battle: the blocks' and towers' battle parts, the Practice and Play scenes ----

		/// <summary>A tower string of the cells given (x, y, block type id) and disguise 0, in
		/// GridBuilding.ToString's order (column by column).</summary>
		public static string Layout(params int[] cells)
		{
			// The array holds one entry per cell plus a final disguise entry: 12 × 18 + 1 = 217.
			// Every cell starts as "-1" and the last entry as "0".
			string[] grid = new string[TowerWidth * TowerHeight + 1];
			for (int i = 0; i < grid.Length; i++) grid[i] = i == grid.Length - 1 ? "0" : "-1";
			// Reads the arguments three at a time, and cell (x, y) lands at index x × 18 + y,
			// column by column. For TutorialTower, (8,0) → 144, (10,0) → 180, (11,0) → 198 and
			// (11,1) → 199. The argument count must be a multiple of three, with x from 0 to 11
			// and y from 0 to 17.
			for (int i = 0; i < cells.Length; i += 3) grid[cells[i] * TowerHeight + cells[i + 1]] = cells[i + 2].ToString();
			return string.Join(",", grid);
		}

		/// <summary>The practice opponent of the play tutorial: its core (8,0) at the back, wood (10,0)
		/// and (11,0), a catapult (11,1) in front.</summary>
		public static readonly string TutorialTower = Layout(8, 0, 2, 10, 0, 0, 11, 0, 0, 11, 1, 1);

		/// <summary>
		/// Projectiles fall at 300 units per second squared, as the weapons' downward acceleration.
		/// </summary>
		public const float Gravity = 300;

		/// <summary>
		/// Each effect is a new prefab carrying only a ParticleSystem.
		/// </summary>
		static ParticleSystem Effect(string name) { return EngineHost.NewPrefab(name).AddComponent<ParticleSystem>(); }

		/// <summary>A block's battle parts: its health, its collider, and what its type adds. The
		/// server's stats (health, damage, charge, aim) replace these values as BlockCreator makes
		/// the block.</summary>
		static void BattleParts(GameObject block, EBlockType type)
		{
			// The widget, set to one cell by one cell, is the UIWidget that BlockPrefab added
			// before calling here.
			EBlockCategory category = CategoryOf(type);
			UIWidget widget = block.GetComponent<UIWidget>();
			widget.width = Cell;
			widget.height = Cell;
			BlockHealth health = block.AddComponent<BlockHealth>();
			// The core starts at 100, a weapon at 40 and every other block at 50.
			health.health = type == EBlockType.CORE ? 100 : category == EBlockCategory.WEAPON ? 40 : 50;
			EngineHost.Set(health, "damageStates", new GameObject[0]);
			// The 2D collider covers the full 64 by 64 cell.
			block.AddComponent<BoxCollider2D>().size = new Vector2(Cell, Cell);
			// Weapons and support blocks get their own parts, the core gets self-destruct and
			// charge parts, and wood merges. The other building types get only the health and
			// collider above.
			if (category == EBlockCategory.WEAPON)
				Weapon(block, type);
			else if (category == EBlockCategory.SUPPORT)
				Support(block, type);
			else if (type == EBlockType.CORE)
			{
				block.AddComponent<SelfDestructBlock>();
				block.AddComponent<BlockCharge>();
				// The core's charge boost is set to 1.
				EngineHost.Set(block.AddComponent<BlockProximityChargeBoost>(), "chargeBoost", 1f);
			}
			else if (type == EBlockType.WOOD)
			{
				MergeableBlock merge = block.AddComponent<MergeableBlock>();
				// Wood's six sprite names cover its merged and paired looks, with "Wood" as the
				// look when unmerged.
				EngineHost.Set(merge, "spriteNames", new[] { "Merged0", "Merged1", "Merged2", "Merged3", "Pair0", "Pair1" });
				EngineHost.Set(merge, "defaultImage", "Wood");
			}
		}

		/// <summary>A weapon: its shooter and projectile, its aim, damage and charge, the slingshot
		/// that a press on it shows; the catapult also levels up on the clock and has an aiming handle.</summary>
		static void Weapon(GameObject block, EBlockType type)
		{
			// Each weapon gets its own projectile prefab, named from its type, such as
			// "ARCHERProjectile", with an empty hit-effect list.
			GameObject projectile = EngineHost.NewPrefab(type + "Projectile");
			EngineHost.Set(projectile.AddComponent<Projectile>(), "hitEffect", new List<ParticleSystem>());
			ProjectileShooter shooter = block.AddComponent<ProjectileShooter>();
			EngineHost.Set(shooter, "projectilePrefab", projectile);
			// The projectile's acceleration points down along y by Gravity. The fire clearance is
			// 40.
			EngineHost.Set(shooter, "acceleration", new Vector3(0, -Gravity, 0));
			EngineHost.Set(shooter, "aoe", EAoe.ONE_BY_ONE);
			EngineHost.Set(shooter, "fireClearance", 40f);
			AimingAngle angle = block.AddComponent<AimingAngle>();
			// Aim ranges from -45 to 90 degrees and launch speed from 500 to 3000.
			EngineHost.Set(angle, "minAngle", -45f);
			EngineHost.Set(angle, "maxAngle", 90f);
			AimingLaunchSpeed speed = block.AddComponent<AimingLaunchSpeed>();
			EngineHost.Set(speed, "minLaunchSpeed", 500f);
			EngineHost.Set(speed, "maxLaunchSpeed", 3000f);
			BlockDamage damage = block.AddComponent<BlockDamage>();
			// Every weapon starts at 60 physical damage, the first entry of the catapult's
			// leveling list below.
			damage.PhysicalDamage = 60;
			EngineHost.Set(damage, "damageSpread", new float[0]);
			block.AddComponent<BlockCharge>();

			// Each weapon prefab gets its own hidden slingshot prefab; the slingshot's speed line
			// can stretch up to 200.
			GameObject sling = EngineHost.NewPrefab("Slingshot");
			sling.SetActive(false);
			sling.AddComponent<UISprite>();
			GameObject line = Child(sling.transform, "Line");
			SlingshotInput input = sling.AddComponent<SlingshotInput>();
			EngineHost.Set(input, "launchSpeedLine", Add<UISprite>(line.transform, "SpeedLine"));
			EngineHost.Set(input, "maxSlingshotExtension", 200f);
			EngineHost.Set(block.AddComponent<SlingshotVisualization>(), "slingshotPrefab", sling);
			// Every weapon but the catapult stops here, without leveling or an aiming handle.
			if (type != EBlockType.CATAPULT)
				return;
			BlockLeveling leveling = block.AddComponent<BlockLeveling>();
			// One leveling time of 10 s and one recharge time of 4 s, with physical damages of 60
			// and 100.
			EngineHost.Set(leveling, "levelingTimes", new List<float> { 10 });
			EngineHost.Set(leveling, "rechargeTimes", new List<float> { 4 });
			EngineHost.Set(leveling, "aoeSizes", new List<EAoe> { EAoe.ONE_BY_ONE });
			EngineHost.Set(leveling, "physicalDamages", new List<int> { 60, 100 });
			UISprite handle = Add<UISprite>(block.transform, "AimHandle");
			// The aiming handle's AimingInput uses the handle's own sprite as its launchSpeedLine.
			EngineHost.Set(handle.gameObject.AddComponent<AimingInput>(), "launchSpeedLine", handle);
		}

		/// <summary>A support block: selected, then applied to a block of either tower, its effect
		/// lasting 5 s; it recharges. The mystic shield shields and, where the server says so, heals.</summary>
		static void Support(GameObject block, EBlockType type)
		{
			// Each support block gets its own selected-icon prefab, plus a charge.
			EngineHost.Set(block.AddComponent<SelectApplyInput>(), "selectedIconPrefab", EngineHost.NewPrefab("SelectedIcon"));
			block.AddComponent<BlockCharge>();
			if (type == EBlockType.MYSTIC_SHIELD)
			{
				// The shield block gets both a shield and a heal, each lasting 5. Null magic sets
				// its duration by name as 5f; slow time, the remaining support type, sets its
				// duration directly.
				block.AddComponent<BlockShield>().duration = 5;
				block.AddComponent<BlockHeal>().duration = 5;
			}
			else if (type == EBlockType.NULL_MAGIC)
				EngineHost.Set(block.AddComponent<BlockNullMagic>(), "duration", 5f);
			else
				block.AddComponent<BlockSlowTime>().duration = 5;
		}

		/// <summary>What every tower of a battle has: its size as a widget (the sprite that the
		/// visualization sizes), the effect of a destroyed block, block taps, its opponent.</summary>
		static void BattleTower(GameObject tower)
		{
			// The UISprite is the tower's size widget that the visualization sizes. The destroy
			// effect is put on the GridBuildingVisualization that Tower added, so this must run on
			// a tower built by Tower.
			tower.AddComponent<UISprite>();
			EngineHost.Set(tower.GetComponent<GridBuildingVisualization>(), "blockDestroyEffectPrefab", Effect("BlockDestroyed"));
			tower.AddComponent<BlockInput>();
			// Both the player's tower and an opponent's tower get BlockInput and OpponentBuilding.
			tower.AddComponent<OpponentBuilding>();
		}

		/// <summary>The opponent's tower in a battle scene, tapped as the player's is.</summary>
		static GameObject OpponentTower(string name, Transform parent)
		{
			// Built as a child of the screen, not as a prefab, so it is in the scene from the
			// start.
			GameObject tower = Tower(name, parent);
			// Facing the player's tower, at its scale.
			tower.transform.localRotation = Quaternion.Euler(0, 180, 0);
			tower.transform.localScale = new Vector3(1.625f, 1.625f, 1);
			tower.AddComponent<BoxCollider>();
			// The opponent's GridInput gets only holdTime; unlike the player's tower, it has no
			// pinch input.
			EngineHost.Set(tower.AddComponent<GridInput>(), "holdTime", 0.5f);
			BattleTower(tower);
			return tower;
		}

		/// <summary>What both battle scenes hold under their root: the camera with its drag screen and
		/// bounds, the effects pool, the clock, the quick bar with a button for each weapon and
		/// support block.</summary>
		static Transform BattleRoot(string name, out Camera camera, out CameraDragHandler drag)
		{
			// Scaled as NGUI's UI Root, a screen's height two units: what the projectiles' collider
			// probes measure in.
			Transform r = new GameObject(name).transform;
			// With a screen height of 1000, the scale is 2 / 1000 = 0.002, so the screen's height
			// spans two units.
			r.localScale = Vector3.one * (2f / Screen.height);
			camera = Add<Camera>(r, "Camera");
			camera.orthographicSize = Screen.height / 2f;
			camera.gameObject.AddComponent<UICamera>();
			UIWidget bounds = Add<UIWidget>(r, "CameraBounds");
			// The battle camera's drag bounds are 3000 wide and 1000 tall, much wider than the
			// build screen's.
			bounds.width = 3000;
			bounds.height = 1000;
			drag = Add<UISprite>(camera.transform, "CameraDragScreen").gameObject.AddComponent<CameraDragHandler>();
			EngineHost.Set(drag, "cameraBounds", bounds);

			SpawnPool pool = Add<SpawnPool>(r, "FXPool");
			// Seven effect prefabs are pooled in this order. The index read below relies on
			// Dudesflying staying second.
			foreach (string effect in new[] { "CatapultHitNew", "Dudesflying", "BrickBlockBreak", "WoodBlockBreak", "CoreDestruction", "FireHit", "Disentegrate" })
				pool.prefabs.Add(Effect(effect).transform);
			// prefabs[1] is Dudesflying. Its script is given the ParticleSystem on its own object.
			DudeFlyingScript dudes = pool.prefabs[1].gameObject.AddComponent<DudeFlyingScript>();
			dudes.thisPart = dudes.GetComponent<ParticleSystem>();
			Add<UILabel>(r, "Time").gameObject.AddComponent<TimeLabel>();

			QuickBar bar = Add<UIWidget>(r, "QuickBar").gameObject.AddComponent<QuickBar>();
			EngineHost.Set(bar, "transitionTime", 0.3f);
			GameObject open = Add<UIWidget>(r, "QuickBarOpen").gameObject;
			Clicks(open, bar, "Toggle");
			EngineHost.Set(bar, "openButton", open);
			Button(bar.transform, "Close", bar, "Toggle");
			// Weapons then support blocks: 5 + 3 = 8 quick bar buttons, each named after its type.
			foreach (EBlockType type in BlockLists[0].Concat(BlockLists[1]))
			{
				QuickBarButton button = Add<QuickBarButton>(bar.transform, type.ToString());
				EngineHost.Set(button, "blockType", type);
				// Each button's five parts and its count label are children named after their
				// fields.
				Objects(button, "selection", "activeIcon", "deactiveIcon", "destroyedIcon", "countBackground");
				Labels(button, "countLabel");
			}
			return r;
		}

		/// <summary>Practice: the player's tower (carried from Build) against the practice tower,
		/// which copies it or, in the play tutorial, is the tutorial's tower that the AI fires; the
		/// back button; the debug panel that tunes both towers.</summary>
		public static void Practice()
		{
			Camera camera;
			CameraDragHandler drag;
			// Both battle scenes share the same root layout and get the camera and drag handler
			// back through the out parameters.
			Transform r = BattleRoot("PracticeUIRoot", out camera, out drag);
			PracticeScreen screen = Add<PracticeScreen>(r, "PracticeScreen");
			GameObject opponent = OpponentTower("PracticeTower", screen.transform);
			// The practice tower always carries a TutorialAITower, with its fake archer hidden.
			opponent.AddComponent<TutorialAITower>().fakeArcher = Child(opponent.transform, "FakeArcher", false);
			EngineHost.Set(screen, "practiceTower", opponent);
			EngineHost.Set(screen, "targetCamera", camera.transform);
			EngineHost.Set(screen, "cameraDragHandler", drag);
			screen.backButton = Button(r, "Back", screen, "Back");

			InGameDebugSettings debug = Add<InGameDebugSettings>(r, "DebugSettings");
			// Six inputs named after their fields; Apply runs UpdateRecharges.
			foreach (string field in new[] { "archerRecharge", "catapultRecharge", "shieldRecharge", "coreRecharge", "catapultMinAngle", "catapultMaxAngle" })
				EngineHost.Set(debug, field, Add<UIInput>(debug.transform, field));
			Button(debug.transform, "Apply", debug, "UpdateRecharges");
		}

		/// <summary>Play: the match (matchmaking or the friend's match, the intro, the pings and the
		/// network status), the player's tower against the opponent's, rebuilt from what the
		/// opponent sends; quitting with its confirmation; the end of the match with its loot, XP
		/// and sharing.</summary>
		public static void Play()
		{
			Camera camera;
			CameraDragHandler drag;
			Transform r = BattleRoot("PlayUIRoot", out camera, out drag);
			PlayScreen screen = Add<PlayScreen>(r, "PlayScreen");
			// The opponent's tower in Play also gets a RemoteBuilding and is handed to both the
			// screen and the completion popup.
			GameObject remote = OpponentTower("RemoteTower", screen.transform);
			remote.AddComponent<RemoteBuilding>();
			EngineHost.Set(screen, "remoteTower", remote);
			EngineHost.Set(screen, "playCamera", camera.transform);
			EngineHost.Set(screen, "cameraDragHandler", drag);
			Button(r, "Quit", screen, "QuitPressed");
			// The quit confirmation starts hidden; Quit on the screen and the screen's quitScreen
			// field both refer to it.
			QuitConfirmPopup quit = Add<QuitConfirmPopup>(r, "QuitConfirm");
			quit.desc = Add<UILabel>(quit.transform, "Text");
			Button(quit.transform, "Yes", quit, "YesPressed");
			Button(quit.transform, "No", quit, "NoPressed");
			quit.gameObject.SetActive(false);
			screen.quitScreen = quit.gameObject;

			IntroManager intro = Add<IntroManager>(r, "Intro");
			Labels(intro, "playerOneLabel", "playerOneRankLabel", "playerOneTitleLabel", "playerTwoLabel", "playerTwoRankLabel", "playerTwoTitleLabel", "countdownLabel");
			Sprites(intro, "playerOneBanner", "playerTwoBanner");
			// The intro starts hidden, and the match holds it as introManager.
			intro.gameObject.SetActive(false);

			NetworkMatch match = Add<NetworkMatch>(r, "NetworkMatch");
			Labels(match, "networkTypeLabel", "networkStatusDetailed", "desyncText");
			// Unlike most popups here, the matchmaking popup starts active.
			match.matchMakingPopup = Child(r, "Matchmaking");
			EngineHost.Set(match, "networkStatus", Add<UILabel>(match.matchMakingPopup.transform, "Status"));
			Add<UILabel>(match.matchMakingPopup.transform, "NetworkStatus").gameObject.AddComponent<NetworkStatusUpdater>();
			// These twelve event types are the ones the match sends on to the other side.
			EngineHost.Set(match, "reflectedEvents", new List<EEventType> { EEventType.PING, EEventType.PING_REPLY, EEventType.HEARTBEAT,
				EEventType.REQUEST_RESEND, EEventType.BUILDING, EEventType.AIMING_ANGLE_CHANGED, EEventType.LAUNCH_SPEED_CHANGED,
				EEventType.FIRE_PROJECTILES, EEventType.TARGET_FIRE, EEventType.HEALTH_RECORD, EEventType.CORE_DESTROYED, EEventType.LEAVE_MATCH });
			EngineHost.Set(match, "heartbeatFrequency", 1f);
			match.introManager = intro;
			// Two ping displays: the player's own ("Ping") and the opponent's ("OpponentPing"),
			// told apart by isOpponentPing.
			foreach (bool opponent in new[] { false, true })
			{
				PingManager ping = Add<PingManager>(r, opponent ? "OpponentPing" : "Ping");
				ping.isOpponentPing = opponent;
				ping.bar = Add<UISprite>(ping.transform, "Bar");
				ping.pingLabel = Add<UILabel>(ping.transform, "Label");
			}

			CompletionPopup completion = Add<CompletionPopup>(r, "CompletionPopup");
			// Six hidden children, each named after the completion popup field it fills.
			foreach (string part in new[] { "completionBackground", "completionScreen", "victoryBanner", "defeatBanner", "victoryPopup", "defeatPopup" })
				EngineHost.Set(completion, part, Child(completion.transform, part, false));
			// Find depends on the "completionScreen" child made by the loop just above, so this
			// must stay after it.
			Transform end = completion.transform.Find("completionScreen");
			foreach (string label in new[] { "opponentNameLabel", "ratingPointLabel", "ratingPointValue" })
				EngineHost.Set(completion, label, Add<UILabel>(end, label));
			// One label fewer than CraftingResources has values, named Loot0 upward.
			var loot = new UILabel[Enum.GetValues(typeof(CraftingResources)).Length - 1];
			for (int i = 0; i < loot.Length; i++) loot[i] = Add<UILabel>(end, "Loot" + i);
			EngineHost.Set(completion, "resourcesCollected", loot);
			EngineHost.Set(completion, "opponentTower", remote);
			EngineHost.Set(completion, "startDelay", 1f);
			// Finish, the level bar and the share buttons all live on the completion screen child.
			Button(end, "Finish", completion, "Finish");
			LevelBarManager level = Add<LevelBarManager>(end, "Level");
			level.bar = Child(level.transform, "Bar");
			level.xpLabel = Add<UILabel>(level.transform, "XP");
			level.levelLabel = Add<UILabel>(level.transform, "Level");
			SocialManager social = Add<SocialManager>(end, "Share");
			Button(social.transform, "Facebook", social, "FacebookPressed");
			Button(social.transform, "Twitter", social, "TwitterPressed");
			// The completion popup keeps the third share button as evButton; the other two are
			// only wired to SocialManager.
			completion.evButton = Button(social.transform, "Everyplay", social, "EveryplayPressed");
		}
	}
}
