// The scenes of the start path as the engine would load them: the objects whose scripts each
// scene runs, with the references those scripts read. The tests build their objects through the
// same registrations.
using System;
using System.Collections.Generic;
using System.Reflection;
using NBlockCreator;
using NBuildingEditorInputHandler;
using NBuildingLoader;
using NBuildingMode;
using NBuildingSaver;
using NBuildScreen;
using NBuildScreenUI;
using NBuildVersion;
using NGridBlocks;
using NGridBuilding;
using NGridBuildingVisualization;
using NGridInput;
using NRadioButtonHandler;
using NSharedVisualization;
using NCreateUserInputHandler;
using NEventSystem;
using NLoginInputHandler;
using NLoginScreen;
using NNetworkAccount;
using NorraRel;
using NSceneLoader;
using NUtilities;
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		public static void RegisterAll()
		{
			EngineHost.RegisterScene("StartUp", StartUp);
			EngineHost.RegisterScene("Login", Login);
			EngineHost.RegisterScene("BuildLoader", () => new GameObject("BuildLoader").AddComponent<BuildLoader>());
			EngineHost.RegisterScene("Build", Build);
			EngineHost.RegisterPrefab("Prefabs/UI/PersistentRoot", PersistentRoot());
		}

		/// <summary>A child object with a component, under a parent.</summary>
		public static T Add<T>(Transform parent, string name) where T : Component
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			return go.AddComponent<T>();
		}

		public static GameObject Child(Transform parent, string name, bool active = true)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			go.SetActive(active);
			return go;
		}

		/// <summary>A button that runs a method of a script when clicked.</summary>
		public static GameObject Button(Transform parent, string name, MonoBehaviour target, string method)
		{
			UIButton button = Add<UIButton>(parent, name);
			button.onClick.Add(new EventDelegate(target, method));
			return button.gameObject;
		}

		/// <summary>The first scene: the managers that live through every scene, and the loader.</summary>
		public static void StartUp()
		{
			var global = new GameObject("GlobalData");
			global.AddComponent<Persistent>();
			BuildVersion version = global.AddComponent<BuildVersion>();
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
			music.mxList = new List<AudioClip>();
			MethodInfo fileName = typeof(MusicManager).GetMethod("musicToFileName", BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (MusicManager.Themes theme in Enum.GetValues(typeof(MusicManager.Themes)))
				music.mxList.Add(new AudioClip { name = (string)fileName.Invoke(music, new object[] { theme }), length = 60 });

			TutorialManager tutorial = new GameObject("TutorialManager").AddComponent<TutorialManager>();
			tutorial.panel = Child(tutorial.transform, "Panel", false);
			EngineHost.Set(tutorial.panel.AddComponent<TutorialPanel>(), "particleOrigin", tutorial.panel.transform);
			tutorial.particles = Child(tutorial.transform, "Particles", false);
			tutorial.brickHighlight = Child(tutorial.transform, "BrickHighlight", false);
			tutorial.brickHighlight2 = Child(tutorial.transform, "BrickHighlight2", false);
			tutorial.brickHighlight3 = Child(tutorial.transform, "BrickHighlight3", false);
			tutorial.brickHighlight4 = Child(tutorial.transform, "BrickHighlight4", false);
			tutorial.coreGameHighlight = Child(tutorial.transform, "CoreHighlight", false);

			var user = new GameObject("User");
			user.AddComponent<Persistent>();
			user.AddComponent<NetworkAccount>();

			new GameObject("StartUpLoader").AddComponent<StartUpLoader>();
		}

		/// <summary>The login screen: the saved login or a new guest account, then the server data.</summary>
		public static void Login()
		{
			var screen = new GameObject("LoginScreen");
			EventSystem events = screen.AddComponent<EventSystem>();
			screen.AddComponent<LoginScreen>();
			LoginInputHandler login = screen.AddComponent<LoginInputHandler>();
			CreateUserInputHandler create = screen.AddComponent<CreateUserInputHandler>();
			Transform t = screen.transform;

			UIInput username = Add<UIInput>(t, "Username"), password = Add<UIInput>(t, "Password");
			foreach (MonoBehaviour handler in new MonoBehaviour[] { login, create })
			{
				EngineHost.Set(handler, "usernameInput", username);
				EngineHost.Set(handler, "passwordInput", password);
				EngineHost.Set(handler, "eventSystem", events);
			}
			EngineHost.Set(login, "saveLoginInput", Add<UIToggle>(t, "SaveLogin"));
			EngineHost.Set(login, "emailInput", Add<UIInput>(t, "Email"));
			EngineHost.Set(login, "recoveryCodeInput", Add<UIInput>(t, "RecoveryCode"));
			login.loginBtn = Button(t, "LoginButton", login, "LoginButtonHandler");
			login.recoveryLoginBtn = Button(t, "RecoveryLoginButton", login, "LoginRecovery");
			login.codeBtn = Button(t, "TransferCodeButton", login, "ToggleTransferCodeWindow");
			login.TransferCodeLabel = Add<UILabel>(login.codeBtn.transform, "Label");
			login.LoginLabel = Add<UILabel>(login.loginBtn.transform, "Label");
			login.createHandler = create;
			login.droidIAPWindow = Child(t, "StoreNoticeWindow", false);
			Button(login.droidIAPWindow.transform, "OkButton", login, "IAPok");
		}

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

		/// <summary>A block of one type, as the block prefabs hold it.</summary>
		public static GameObject BlockPrefab(EBlockType type)
		{
			GameObject block = EngineHost.NewPrefab(type.ToString());
			GridBlock gridBlock = block.AddComponent<GridBlock>();
			EngineHost.Set(gridBlock, "dimensions", new IntVector2(1, 1));
			EngineHost.Set(gridBlock, "blockType", type);
			EngineHost.Set(gridBlock, "cost", 1 + (int)type);
			block.AddComponent<EventSystem>();
			block.AddComponent<SharedVisualization>();
			block.AddComponent<UIWidget>();
			block.AddComponent<NBlockConnection.BlockConnection>();
			if (type == EBlockType.CORE)
				EngineHost.Set(block.AddComponent<NBlockDisguise.BlockDisguise>(), "disguises", new List<string> { "Block_Core", "Block_Wood_CoreCover", "block_iron_P", "block_brass_P" });
			return block;
		}

		/// <summary>The player's tower: the grid, the block creator with a prefab for each block
		/// type (in EBlockType order), the editor's input, the loader and the saver.</summary>
		public static GameObject TowerPrefab()
		{
			GameObject tower = EngineHost.NewPrefab("Tower");
			tower.AddComponent<EventSystem>();
			GridBuilding building = tower.AddComponent<GridBuilding>();
			EngineHost.Set(building, "width", TowerWidth);
			EngineHost.Set(building, "height", TowerHeight);
			tower.AddComponent<BoxCollider>();
			GridBuildingVisualization vis = tower.AddComponent<GridBuildingVisualization>();
			EngineHost.Set(vis, "width", (float)(TowerWidth * Cell));
			EngineHost.Set(vis, "height", (float)(TowerHeight * Cell));
			EngineHost.Set(vis, "blockWidth", (float)Cell);
			EngineHost.Set(vis, "blockHeight", (float)Cell);

			var prefabs = new List<BlockCreationPrefabs>();
			GameObject visualization = EngineHost.NewPrefab("BlockVisualization");
			visualization.AddComponent<UISprite>();
			foreach (EBlockType type in Enum.GetValues(typeof(EBlockType)))
			{
				var entry = new BlockCreationPrefabs();
				EngineHost.Set(entry, "blockPrefab", BlockPrefab(type));
				EngineHost.Set(entry, "blockVisualizationPrefab", visualization);
				prefabs.Add(entry);
			}
			BlockCreator creator = tower.AddComponent<BlockCreator>();
			EngineHost.Set(creator, "prefabs", prefabs);
			EngineHost.Set(tower.AddComponent<GridInput>(), "holdTime", 0.5f);
			PaintIndicator paint = Add<PaintIndicator>(tower.transform, "PaintIndicator");
			paint.gameObject.AddComponent<UISprite>();
			paint.gameObject.SetActive(false);
			BuildingEditorInputHandler editor = tower.AddComponent<BuildingEditorInputHandler>();
			EngineHost.Set(editor, "blockCreator", creator);
			EngineHost.Set(editor, "paintIndicator", paint);
			var lookup = new List<EBuildingEditorSelections>();
			for (var e = EBuildingEditorSelections.FREE_MOVE; e <= EBuildingEditorSelections.ERASE; e++) lookup.Add(e);
			EngineHost.Set(editor, "blockTypeLookup", lookup);
			tower.AddComponent<RadioButtonHandler>().buttons = new List<UIToggle>();
			tower.AddComponent<BuildingMode>();
			tower.AddComponent<BuildingSaver>();
			EngineHost.Set(tower.AddComponent<BuildingLoader>(), "starterTower", StarterTower);
			return tower;
		}

		/// <summary>The build screen: the camera, the tower made from its prefab, the screen's UI and menu.</summary>
		public static void Build()
		{
			var root = new GameObject("BuildScreenUIRoot");
			Camera camera = Add<Camera>(root.transform, "Camera");
			camera.orthographicSize = Screen.height / 2f;
			camera.gameObject.AddComponent<UICamera>();

			BuildScreenUI ui = Add<BuildScreenUI>(root.transform, "BuildScreenUI");
			EngineHost.Set(ui, "radioButtons", new List<UIToggle>());
			ui.playerLabel = Add<UILabel>(ui.transform, "PlayerName");
			ui.playerTitleLabel = Add<UILabel>(ui.transform, "PlayerTitle");

			BuildScreen screen = Add<BuildScreen>(root.transform, "BuildScreen");
			EngineHost.Set(screen, "towerPrefab", TowerPrefab());
			EngineHost.Set(screen, "buildScreenUI", ui);
			EngineHost.Set(screen, "buildCamera", camera.transform);
			screen.mManager = Menu(root.transform);
			screen.newsWindow = Child(root.transform, "News", false);
			DailyRewardController daily = EngineHost.NewPrefab("DailyReward").AddComponent<DailyRewardController>();
			daily.spinScreen = Child(daily.transform, "Spin", false);
			daily.winScreen = Child(daily.transform, "Win", false);
			daily.loseScreen = Child(daily.transform, "Lose", false);
			daily.bigWin = Child(daily.transform, "BigWin", false);
			daily.winLabel = Add<UILabel>(daily.transform, "WinLabel");
			daily.winSprite = Add<UISprite>(daily.transform, "WinSprite");
			screen.dailyPrefab = daily.gameObject;
		}

		/// <summary>The build screen's side menu, hidden until its button shows it.</summary>
		public static MenuManager Menu(Transform root)
		{
			MenuManager menu = Add<MenuManager>(root, "Menu");
			menu.mainPanel = Child(menu.transform, "MainPanel");
			menu.shade = Add<UISprite>(menu.transform, "Shade");
			menu.playerCount = Add<UILabel>(menu.transform, "PlayersOnline");
			menu.gameObject.SetActive(false);
			return menu;
		}

		/// <summary>The popups and the loading cover that BBPopUpManager loads.</summary>
		public static GameObject PersistentRoot()
		{
			GameObject root = EngineHost.NewPrefab("PersistentRoot");
			BBPopUpUIController popup = Add<BBPopUpUIController>(root.transform, "PopUp");
			Transform t = popup.transform;
			popup.quickMessageWindow = Child(t, "QuickMessage", false);
			popup.messageText = Add<UILabel>(popup.quickMessageWindow.transform, "Message");
			popup.acceptBtn = Button(popup.quickMessageWindow.transform, "Accept", popup, "AcceptPressed");
			popup.declineBtn = Button(popup.quickMessageWindow.transform, "Decline", popup, "DeclinePressed");
			popup.acceptSingleBtn = Button(popup.quickMessageWindow.transform, "Ok", popup, "AcceptPressed");
			popup.loadingWindow = Child(root.transform, "LoadingLeft", false);
			popup.loadingWindow2 = Child(root.transform, "LoadingRight", false);
			popup.loadingLabel = Add<UILabel>(popup.loadingWindow.transform, "LoadingText");
			var blocks = new List<UISprite>();
			for (int i = 0; i < 4; i++) blocks.Add(Add<UISprite>(popup.loadingWindow.transform, "Block" + i));
			popup.loadingBlocks = blocks.ToArray();
			popup.tutorialBacker = Child(t, "TutorialBacker", false);
			popup.trophyWindow = Child(t, "Trophy", false);
			popup.trophyLabel = Add<UILabel>(popup.trophyWindow.transform, "Text");
			popup.trophyTitle = Add<UILabel>(popup.trophyWindow.transform, "Title");
			popup.trophySprite = Add<UISprite>(popup.trophyWindow.transform, "Icon");
			return root;
		}
	}
}
