using System;
using System.Collections.Generic;
using System.Linq;
using NBuildScreen;
using NBuildScreenUI;
using NBlockDisguise;
using NDisguiseButton;
using NGridBlocks;
using NBlockConnection;
using NBlockCreator;
using NBuildingLoader;
using NGridBuilding;
using NNetworkAccount;
using NPlayButton;
using NCameraDragHandler;
using NBuildingMirror;
using NDiscreteUICameraZoomer;
using NEventSystem;
using NGridCameraDragger;
using NGridInput;
using NSharedVisualization;
using NPinchInput;
using NPinchInputZMover;
using NUtilities;
using NorraRel;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Xunit;

namespace Game.Tests
{
	/// <summary>The build screen reached by the start path (a new guest, build tutorial done).</summary>
	public class BuildScreenTests : GameTest
	{
		GridBuilding building;

		/// <summary>Runs the start path to the Build scene; <paramref name="more"/> adds objects to it.</summary>
		void ToBuild(Action more)
		{
			PlayerPrefs.SetInt("TutorialBuildDone", 1);
			if (more != null) EngineHost.RegisterScene("Build", () => { Host.Scenes.Build(); more(); });
			StartGame(null);
			ToBuild(0.1f);
			building = GridBuilding.PlayerBuilding;
		}

		/// <summary>Puts the pointer on the middle of a cell of the tower (12 by 18 cells of 64, camera pixel = unit).</summary>
		static void Point(int x, int y)
		{
			Input.mousePosition = new Vector3((x + 0.5f - Host.Scenes.TowerWidth / 2f) * Host.Scenes.Cell + Screen.width / 2f,
				(y + 0.5f - Host.Scenes.TowerHeight / 2f) * Host.Scenes.Cell + Screen.height / 2f, 0);
		}

		/// <summary>A toggle of the block bar that selects a block type (its id in the editor's lookup).</summary>
		static UIToggle BlockToggle(Transform parent, int id)
		{
			UIToggle toggle = Host.Scenes.Add<UIToggle>(parent, "Block" + id);
			toggle.group = 1;
			OnButtonRadioHandler radio = toggle.gameObject.AddComponent<OnButtonRadioHandler>();
			radio.valueID = id;
			EventDelegate onChange = new EventDelegate(radio, "OnValueChange");
			onChange.parameters[0].obj = toggle;
			toggle.onChange.Add(onChange);
			return toggle;
		}

		void Place(UIToggle toggle, int x, int y)
		{
			UICamera.Click(toggle.gameObject, Vector2.zero);
			Point(x, y);
			UICamera.Click(building.gameObject, Input.mousePosition);
			EngineHost.RunFrames(1);
		}

		[Fact]
		public void J14_APlacedCoreOpensTheDisguisePickerAndAPickDisguisesIt()
		{
			UIToggle coreToggle = null;
			GameObject picker = null, iron = null;
			ToBuild(() =>
			{
				Transform ui = GameObject.Find("BuildScreenUIRoot").transform;
				coreToggle = BlockToggle(ui, 3);
				CorePopup popup = Host.Scenes.Add<CorePopup>(ui, "CoreDisguise");
				picker = Host.Scenes.Child(popup.transform, "Picker", false);
				string[] sprites = { "Block_Core", "Block_Wood_CoreCover", "block_iron_P" };
				for (int i = 0; i < sprites.Length; i++)
				{
					GameObject button = new GameObject(sprites[i]);
					button.transform.SetParent(picker.transform, false);
					button.AddComponent<UISprite>().spriteName = sprites[i];
					DisguiseButton disguise = button.AddComponent<DisguiseButton>();
					EngineHost.Set(disguise, "disguiseIndex", i);
					EngineHost.Set(disguise, "corePopup", popup);
					button.AddComponent<UIButton>().onClick.Add(new EventDelegate(disguise, "Press"));
					iron = button;
				}
			});
			Place(coreToggle, 1, 1);
			Assert.Equal(EBlockType.CORE, building.GetBlock(1, 1).BlockType);
			Assert.True(picker.activeSelf);

			UICamera.Click(iron, Vector2.zero);
			BlockDisguise core = building.GetBlock(1, 1).GetComponent<BlockDisguise>();
			Assert.False(picker.activeSelf);
			Assert.Equal(2, core.DisguiseIndex);
			Assert.Equal("block_iron_P", core.DisguiseName);
			Assert.Equal(2, building.GetCoreDisguise());

			string saved = building.ToString();
			Assert.EndsWith(",2", saved);
			building.FromString(saved, false);
			Assert.Equal(saved, building.ToString());
			Assert.Equal(2, building.GetCoreDisguise());
			Assert.Empty(EngineHost.Exceptions);
		}

		UIToggle coreToggle, woodToggle;
		GameObject playPopup, invalidContainer, play, practice;
		List<UILabel> failures;

		/// <summary>The build screen's play button, its invalid-tower popup, and the play popup's practice button.</summary>
		void PlayUI()
		{
			EngineHost.RegisterScene("Practice", () =>
			{
				var screen = new GameObject("PracticeScreen");
				Camera camera = Host.Scenes.Add<Camera>(screen.transform, "Camera");
				camera.gameObject.AddComponent<UICamera>();
				EngineHost.Set(screen.AddComponent<NPracticeScreen.PracticeScreen>(), "targetCamera", camera.transform);
			});
			Transform root = GameObject.Find("BuildScreenUIRoot").transform;
			BuildScreenUI ui = root.GetComponentInChildren<BuildScreenUI>();
			coreToggle = BlockToggle(root, 3);
			woodToggle = BlockToggle(root, 1);
			play = Host.Scenes.Button(root, "Play", ui, "ValidateTower");
			invalidContainer = Host.Scenes.Child(root, "InvalidTower", false);
			InvalidTowerPopup invalid = Host.Scenes.Add<InvalidTowerPopup>(invalidContainer.transform, "Popup");
			failures = new List<UILabel> { Host.Scenes.Add<UILabel>(invalid.transform, "Failure0"), Host.Scenes.Add<UILabel>(invalid.transform, "Failure1") };
			EngineHost.Set(invalid, "failureLabels", failures);
			playPopup = Host.Scenes.Child(root, "PlayPopup", false);
			PlayButton button = Host.Scenes.Add<PlayButton>(playPopup.transform, "Practice");
			EngineHost.Set(button, "nextScene", "Practice");
			button.gameObject.AddComponent<BoxCollider>();
			button.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(button, "Play"));
			practice = button.gameObject;
			EngineHost.Set(ui, "practiceButton", button);
			EngineHost.Set(ui, "playPopup", playPopup);
			EngineHost.Set(ui, "invalidPopupContainer", invalidContainer);
			EngineHost.Set(ui, "invalidPopup", invalid);
		}

		[Fact]
		public void J16_PlayChecksTheTowerAndPracticeTakesItIntoBattle()
		{
			PlayerPrefs.SetInt("TutorialPlayStepDone", 1);
			ToBuild(PlayUI);
			UICamera.Click(play, Vector2.zero);
			Assert.True(invalidContainer.activeSelf);
			Assert.Equal(LocalizationController.Instance().LocalizedString("LOC_KEY_Warning_Core"), failures[0].text);
			Assert.False(failures[1].gameObject.activeSelf);
			Assert.False(playPopup.activeSelf);

			invalidContainer.SetActive(false);
			Place(coreToggle, 1, 0);
			UICamera.Click(play, Vector2.zero);
			Assert.False(invalidContainer.activeSelf);
			Assert.True(playPopup.activeSelf);

			string tower = building.ToString();
			UICamera.Click(practice, Vector2.zero);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Practice", 5));
			Assert.Same(building, GridBuilding.PlayerBuilding);
			Assert.Null(building.transform.parent);
			Assert.Equal(tower, NetworkAccount.Instance.GetCurrentTowerSaveSlots(1)[0]);
			Assert.Empty(EngineHost.Exceptions);
		}

		/// <summary>An empty tower string with the given cells (x, y, block type id) and disguise 0.</summary>
		static string Tower(params int[] cells)
		{
			string[] grid = new string[Host.Scenes.TowerWidth * Host.Scenes.TowerHeight + 1];
			for (int i = 0; i < grid.Length; i++) grid[i] = i == grid.Length - 1 ? "0" : "-1";
			for (int i = 0; i < cells.Length; i += 3) grid[cells[i] * Host.Scenes.TowerHeight + cells[i + 1]] = cells[i + 2].ToString();
			return string.Join(",", grid);
		}

		/// <summary>The save and load popup: a carousel of slots (each unlocked slot previews its tower) and its buttons.</summary>
		SaveSlotList SaveLoadPopup(Transform root, out GameObject popup)
		{
			GameObject unlocked = EngineHost.NewPrefab("UnlockedSaveSlots");
			unlocked.AddComponent<SaveSlot>();
			Host.Scenes.Add<UILabel>(unlocked.transform, "Name");
			Host.Scenes.TowerPrefab().transform.SetParent(unlocked.transform, false);
			EngineHost.RegisterPrefab("Prefabs/Tower/UnlockedSaveSlots", unlocked);
			GameObject locked = EngineHost.NewPrefab("LockedSaveSlots");
			locked.AddComponent<SaveSlot>();
			Host.Scenes.Add<UILabel>(locked.transform, "Name");
			EngineHost.RegisterPrefab("Prefabs/Tower/LockedSaveSlots", locked);

			popup = Host.Scenes.Child(root, "SaveLoadPopup", false);
			UIScrollView view = Host.Scenes.Add<UIScrollView>(popup.transform, "Slots");
			view.gameObject.AddComponent<UIPanel>();
			view.movement = UIScrollView.Movement.Horizontal;
			SaveSlotList list = Host.Scenes.Add<SaveSlotList>(view.transform, "List");
			list.gameObject.AddComponent<UICenterOnChild>();
			EngineHost.Set(list, "saveButton", Host.Scenes.Add<UIButton>(popup.transform, "Save"));
			EngineHost.Set(list, "unlockPopup", Host.Scenes.Child(popup.transform, "UnlockPopup", false));
			EngineHost.Set(list, "purchaseSlotText", Host.Scenes.Add<UILabel>(popup.transform, "UnlockText"));
			return list;
		}

		[Fact]
		public void J18_QuickBuildBuysTheMissingBlocksAndCrystalsBuyASaveSlot()
		{
			SaveSlotList list = null;
			GameObject popup = null, quickBuild = null, unlock = null;
			ToBuild(() =>
			{
				list = SaveLoadPopup(GameObject.Find("BuildScreenUIRoot").transform, out popup);
				quickBuild = Host.Scenes.Button(popup.transform, "QuickBuild", list, "QuickBuild");
				unlock = Host.Scenes.Button(popup.transform, "Unlock", list, "Unlock");
			});
			// A tower of three stone blocks (craftable, none in stock) round a core, kept in slot 1.
			string stones = Tower(0, 0, 8, 1, 0, 2, 2, 0, 8, 1, 1, 8);
			building.FromString(stones, false);
			NetworkAccount.Instance.SaveTower(building, 1);
			building.Clear();
			NetworkAccount.Instance.AddCraftingResource(CraftingResources.Stone, 5);
			int crystals = NetworkAccount.Instance.GetCurrenceyBalance();

			popup.SetActive(true);
			EngineHost.RunFrames(3);
			SaveSlot centered = list.centerOnChild.centeredObject.GetComponent<SaveSlot>();
			Assert.Equal("Tower 1", centered.GetComponentInChildren<UILabel>().text);
			BuildingLoader loader = centered.GetComponentInChildren<BuildingLoader>();
			Assert.Equal(3, loader.missingBlocks[EBlockType.STONE]);
			Assert.Equal(1, loader.craftingCost);

			UICamera.Click(quickBuild, Vector2.zero);
			Assert.True(EngineHost.RunUntil(() => !popup.activeSelf, 5));
			Assert.Equal(stones, building.ToString());
			Assert.Equal(crystals - 1, NetworkAccount.Instance.GetCurrenceyBalance());
			Assert.Equal(0, NetworkAccount.Instance.GetCurrentQtyOfCraftingResource(CraftingResources.Stone));
			Assert.Equal(3, NetworkAccount.Instance.GetCurrentQtyOfPlaceableItem(PlaceableItems.Stone));

			popup.SetActive(true);
			UICamera.Click(unlock, Vector2.zero);
			Assert.True(EngineHost.RunUntil(() => NetworkAccount.Instance.GetNumTowerSaveSlots() == 3, 5));
			EngineHost.RunFrames(2);
			Assert.Equal(crystals - 1 - 52, NetworkAccount.Instance.GetCurrenceyBalance());
			Assert.Equal("Tower 2", list.centerOnChild.centeredObject.GetComponentInChildren<UILabel>().text);
			Assert.Equal(4, list.transform.childCount);
			Assert.Empty(EngineHost.Exceptions);
		}

		/// <summary>The OK button of the build screen's daily spin prefab.</summary>
		static void DailyOk()
		{
			GameObject daily = GameObject.Find("BuildScreenUIRoot/BuildScreen").GetComponent<BuildScreen>().dailyPrefab;
			Host.Scenes.Button(daily.transform, "Ok", daily.GetComponent<DailyRewardController>(), "OkayButton");
		}

		/// <summary>Runs the start path with the tutorials done, a daily spin prefab and a news page in the news window.</summary>
		BBWebViewController NewsScreen()
		{
			BBWebViewController web = null;
			PlayerPrefs.SetInt("TutorialCraftStepDone", 1);
			ToBuild(() =>
			{
				DailyOk();
				BuildScreen screen = GameObject.Find("BuildScreenUIRoot/BuildScreen").GetComponent<BuildScreen>();
				web = screen.newsWindow.AddComponent<BBWebViewController>();
				web.newsHolder = Host.Scenes.Child(screen.newsWindow.transform, "NewsHolder", false);
				Host.Scenes.Button(screen.newsWindow.transform, "Page", web, "LoadWebView");
				Host.Scenes.Button(screen.newsWindow.transform, "Close", web, "CloseButton");
			});
			return web;
		}

		static DailyRewardController Daily() { return Object.FindObjectOfType<DailyRewardController>(); }

		[Fact]
		public void J19_NewNewsShowsOnceAndClosingItOffersTheDailySpin()
		{
			BBWebViewController web = NewsScreen();
			EngineHost.RunSeconds(1);
			Assert.True(web.gameObject.activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt("NewsCount"));

			UICamera.Click(GameObject.Find("BuildScreenUIRoot/News/Page"), Vector2.zero);
			EngineHost.RunFrames(2);
			Assert.False(web.newsHolder.activeSelf);
			Assert.Null(Daily());
			UICamera.Click(GameObject.Find("BuildScreenUIRoot/News/Close"), Vector2.zero);
			DailyRewardController daily = Daily();
			Assert.True(daily.spinScreen.activeSelf);
			Assert.Same(BuildScreenUI.Instance.transform, daily.transform.parent);

			int crystals = NetworkAccount.Instance.GetCurrenceyBalance(), wood = NetworkAccount.Instance.GetCurrentQtyOfCraftingResource(CraftingResources.Wood);
			GameObject ok = daily.transform.Find("Ok").gameObject;
			UICamera.Click(ok, Vector2.zero);
			Assert.True(daily.winScreen.activeSelf);
			Assert.False(daily.spinScreen.activeSelf);
			EngineHost.RunUntil(() => NetworkAccount.Instance.GetCurrenceyBalance() != crystals || NetworkAccount.Instance.GetCurrentQtyOfCraftingResource(CraftingResources.Wood) != wood, 3);
			string prize = NetworkAccount.Instance.GetCurrenceyBalance() > crystals
				? "[555555]" + (NetworkAccount.Instance.GetCurrenceyBalance() - crystals) + "[-] crystal!"
				: "[555555]" + (NetworkAccount.Instance.GetCurrentQtyOfCraftingResource(CraftingResources.Wood) - wood) + "[-] of each resource!";
			Assert.Equal(prize, daily.winLabel.text);
			UICamera.Click(ok, Vector2.zero);
			Assert.False(daily.gameObject.activeSelf);

			// A later run of the player (the engine writes the prefs on quit): no news again, and the spin waits 16 hours.
			PlayerPrefs.Save();
			Restart();
			NewsScreen();
			EngineHost.RunSeconds(4);
			Assert.False(GameObject.Find("BuildScreenUIRoot/BuildScreen").GetComponent<BuildScreen>().newsWindow.activeSelf);
			Assert.Null(Daily());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void EverySpinDrawsARewardOfTheBucket()
		{
			ToBuild(DailyOk);
			DailyRewardController daily = Object.Instantiate(BuildScreen.Instance.dailyPrefab).GetComponent<DailyRewardController>();
			GameObject ok = daily.transform.Find("Ok").gameObject;
			Random.InitState(7);
			var prizes = new HashSet<string>();
			for (int i = 0; i < 60; i++)
			{
				daily.gameObject.SetActive(true);
				daily.Init();
				UICamera.Click(ok, Vector2.zero);
				prizes.Add(daily.winLabel.text);
			}
			Assert.Empty(EngineHost.Exceptions);
			Assert.Equal(new[] { "[555555]10[-] of each resource!", "[555555]25[-] crystal!", "[555555]5[-] crystal!" }, prizes.OrderBy(p => p));
		}

		[Fact]
		public void J49_TheLoadingCoverComesAndGoesAndAMessageAsksAndAnswers()
		{
			ToBuild(null);
			BBPopUpUIController popup = BBPopUpManager.Instance.controller;
			EngineHost.RunSeconds(2);
			Assert.False(popup.loadingWindow.activeSelf);
			BBPopUpManager.Instance.ShowLoading("Loading");
			Assert.True(popup.loadingWindow.activeInHierarchy && popup.loadingWindow2.activeInHierarchy);
			Assert.Equal("Loading", popup.loadingLabel.text);
			string[] looks = { "block_iron_P", "block_brass_P", "block_gold_P", "Block_Wood_CoreCover", "block_lead_P" };
			Assert.Contains(popup.loadingBlocks[0].spriteName, looks);
			BBPopUpManager.Instance.HideLoading();
			EngineHost.RunSeconds(1.45f);
			Assert.True(popup.loadingWindow.activeSelf);
			Assert.Equal(-1100, popup.loadingWindow.transform.localPosition.x, 1);
			EngineHost.RunSeconds(0.1f);
			Assert.False(popup.loadingWindow.activeSelf || popup.loadingWindow2.activeSelf);

			string answer = null;
			BBPopUpManager.Instance.ShowMessage("Load this tower?", () => answer = "yes", () => answer = "no");
			Assert.True(popup.quickMessageWindow.activeInHierarchy);
			Assert.Equal("Load this tower?", popup.messageText.text);
			Assert.True(popup.acceptBtn.activeSelf && popup.declineBtn.activeSelf);
			Assert.False(popup.acceptSingleBtn.activeSelf);
			EngineHost.RunSeconds(0.6f);
			Assert.Equal(30, popup.quickMessageWindow.transform.localPosition.y, 1);
			UICamera.Click(popup.declineBtn, Vector2.zero);
			Assert.Equal("no", answer);
			EngineHost.RunSeconds(0.6f);
			Assert.False(BBPopUpManager.Instance.isPopupVisable());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AMessageWithoutButtonsHidesItselfAndABusyPopupRetriesTheNext()
		{
			ToBuild(null);
			BBPopUpUIController popup = BBPopUpManager.Instance.controller;
			BBPopUpManager.Instance.ShowMessage("Poor connection");
			BBPopUpManager.Instance.ShowMessage("dropped while the first hides itself", () => { });
			Assert.Equal("Poor connection", popup.messageText.text);
			Assert.False(popup.acceptBtn.activeSelf || popup.declineBtn.activeSelf || popup.acceptSingleBtn.activeSelf);
			EngineHost.RunSeconds(3.9f);
			Assert.True(popup.quickMessageWindow.activeInHierarchy);
			EngineHost.RunSeconds(0.7f);
			Assert.False(popup.gameObject.activeSelf);

			bool ok = false;
			BBPopUpManager.Instance.ShowMessage("First", () => { });
			BBPopUpManager.Instance.ShowMessage("Second", () => ok = true);
			Assert.Equal("First", popup.messageText.text);
			UICamera.Click(popup.acceptSingleBtn, Vector2.zero);
			EngineHost.RunSeconds(2.1f);
			Assert.Equal("Second", popup.messageText.text);
			Assert.True(popup.acceptSingleBtn.activeSelf);
			UICamera.Click(popup.acceptSingleBtn, Vector2.zero);
			Assert.True(ok);
			Assert.Empty(EngineHost.Exceptions);
		}

		CameraDragHandler drag;
		UIWidget bounds;
		BuildingMirror minimap;

		/// <summary>The build camera's drag screen (bounds 400 by 600, sized per zoom level), the tower's
		/// zoom levels and pinch input, and the minimap that mirrors the tower and frames the camera.</summary>
		void CameraUI()
		{
			Transform root = GameObject.Find("BuildScreenUIRoot").transform;
			BuildScreen screen = root.GetComponentInChildren<BuildScreen>();
			UISprite dragScreen = Host.Scenes.Add<UISprite>(root, "CameraDragScreen");
			bounds = Host.Scenes.Add<UIWidget>(root, "CameraBounds");
			bounds.width = 400;
			bounds.height = 600;
			drag = dragScreen.gameObject.AddComponent<CameraDragHandler>();
			EngineHost.Set(drag, "cameraBounds", bounds);
			WidgetResizer resizer = dragScreen.gameObject.AddComponent<WidgetResizer>();
			EngineHost.Set(resizer, "sizes", new List<IntVector2> { new IntVector2(400, 600), new IntVector2(200, 600), new IntVector2(0, 0) });
			EngineHost.Set(resizer, "positions", new List<Vector3>());
			resizer.TargetWidget = bounds;
			EngineHost.Set(screen, "cameraDragScreen", dragScreen);

			GameObject tower = Host.Scenes.TowerPrefab();
			EngineHost.Set(tower.AddComponent<DiscreteUICameraZoomer>(), "zoomLevels", new List<float> { -700, -1000, -1400 });
			EngineHost.Set(tower.AddComponent<PinchInput>(), "pinchWindow", 10f);
			EngineHost.Set(tower.GetComponent<GridInput>(), "pinchInput", tower.GetComponent<PinchInput>());
			EngineHost.Set(screen, "towerPrefab", tower);

			GameObject frame = Host.Scenes.Child(root, "Minimap");
			GameObject mirror = (GameObject)Object.Instantiate(Host.Scenes.TowerPrefab());
			mirror.transform.SetParent(frame.transform, false);
			mirror.GetComponent<BuildingLoader>().enabled = false;
			minimap = mirror.AddComponent<BuildingMirror>();
			var lines = new LineRenderer[4];
			for (int i = 0; i < 4; i++) lines[i] = Host.Scenes.Add<LineRenderer>(frame.transform, "Locator" + i);
			EngineHost.Set(minimap, "locator", lines);
			EngineHost.Set(minimap, "locatorTransform", root.Find("Camera"));
			EngineHost.Set(minimap, "locatorBaseWidth", 0.1f);
			EngineHost.Set(minimap, "locatorBaseHeight", 0.2f);
			UIWidget map = Host.Scenes.Add<UIWidget>(frame.transform, "MapBounds");
			map.width = 120;
			map.height = 180;
			EngineHost.Set(minimap, "minimapBounds", map);
			EngineHost.Set(minimap, "cameraHandler", drag);
			EngineHost.Set(root.GetComponentInChildren<BuildScreenUI>(), "minimap", minimap);
			// NGUI handles the mouse every frame, which sets the event camera before any click.
			UICamera.currentCamera = root.Find("Camera").GetComponent<Camera>();
		}

		/// <summary>Two fingers across the middle of the screen, a distance apart, for a frame.</summary>
		static void Fingers(float apart)
		{
			Input.Touches.Clear();
			Input.Touches.Add(new Touch { fingerId = 0, position = new Vector2(640 - apart / 2, 360) });
			Input.Touches.Add(new Touch { fingerId = 1, position = new Vector2(640 + apart / 2, 360) });
			EngineHost.RunFrames(1);
		}

		[Fact]
		public void J15_ADragPansTheCameraAScrollZoomsItAndTheMinimapFollows()
		{
			ToBuild(CameraUI);
			Transform camera = GameObject.Find("BuildScreenUIRoot/Camera").transform;
			UIToggle wood = BlockToggle(GameObject.Find("BuildScreenUIRoot").transform, 1);
			EngineHost.RunFrames(1);
			Place(wood, 2, 0);
			GridBuilding mirrored = minimap.GetComponent<GridBuilding>();
			Assert.Equal(EBlockType.WOOD, mirrored.GetBlock(2, 0).BlockType);

			Point(6, 9);
			Vector2 from = Input.mousePosition;
			UICamera.Press(building.gameObject, true, from);
			Input.mousePosition = from + new Vector2(150, 0);
			UICamera.Drag(Input.mousePosition);
			UICamera.Press(building.gameObject, false, Input.mousePosition);
			EngineHost.RunFrames(1);
			Assert.Equal(-150, camera.localPosition.x, 1);
			LineRenderer locator = minimap.transform.parent.Find("Locator0").GetComponent<LineRenderer>();
			Assert.Equal(-60 + 120 * 50 / 400f, locator.transform.localPosition.x, 1);

			// Two fingers on the tower, 200 apart, pinch to 100, then 20, then spread to 200.
			Fingers(200);
			UICamera.Press(building.gameObject, true, new Vector2(640, 360));
			EngineHost.RunFrames(1);
			Fingers(100);
			Assert.Equal(-1000, camera.localPosition.z);
			Assert.Equal(200, bounds.width);
			Assert.Equal(-100, camera.localPosition.x, 1);
			Assert.False(drag.ScrollHorizontally);
			Assert.True(drag.ScrollVertically);
			EngineHost.RunFrames(1);
			Assert.Equal(1000 * 0.2f, locator.Positions[0].y, 1);

			Fingers(20);
			Assert.Equal(-1400, camera.localPosition.z);
			Assert.InRange(camera.localPosition.x, -1, 1);
			Assert.False(drag.ScrollVertically);
			Fingers(200);
			Assert.Equal(-1000, camera.localPosition.z);
			Assert.True(drag.ScrollVertically);
			Input.Touches.Clear();
			UICamera.Press(building.gameObject, false, new Vector2(640, 360));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AZoomedOutCameraDoesNotDragUntilAPinchZoomsItIn()
		{
			PinchInputZMover zoom = null;
			GameObject pinchArea = null, playPopup = null;
			ToBuild(() =>
			{
				CameraUI();
				Transform root = GameObject.Find("BuildScreenUIRoot").transform;
				BuildScreenUI ui = root.GetComponentInChildren<BuildScreenUI>();
				ui.saveLoadPopup = Host.Scenes.Child(root, "SaveLoad", false);
				ui.playPopup = playPopup = Host.Scenes.Child(root, "PlayPopup", false);
				ui.coreDisguisePanel = Host.Scenes.Child(root, "CoreDisguise", false);
				ui.infoPopupContainer = Host.Scenes.Child(root, "Info", false);
				Host.Scenes.Add<FFIAPManager>(root, "Store").storeWindow = Host.Scenes.Child(root, "StoreWindow", false);
				zoom = root.Find("Camera").gameObject.AddComponent<PinchInputZMover>();
				EngineHost.Set(zoom, "minCameraZ", -1000f);
				EngineHost.Set(zoom, "maxCameraZ", -200f);
				EngineHost.Set(zoom, "zoomRate", 1f);
				EngineHost.Set(zoom, "cameraBounds", bounds);
				EngineHost.Set(zoom, "cameraDragHandler", drag);
				pinchArea = Host.Scenes.Add<PinchInput>(root, "PinchArea").gameObject;
			});
			EngineHost.RunSeconds(0.1f);
			Transform camera = zoom.transform;
			Assert.Equal(new Vector3(0, 0, -1000), camera.localPosition);
			Assert.Equal(2, bounds.width);

			Point(6, 9);
			UICamera.Press(building.gameObject, true, Input.mousePosition);
			UICamera.Drag(Input.mousePosition + new Vector3(100, 0));
			UICamera.Press(building.gameObject, false, Input.mousePosition);
			Assert.Equal(0, camera.localPosition.x);

			playPopup.SetActive(true);
			UICamera.Scroll(pinchArea, 400, Vector2.zero);
			Assert.Equal(-1000, camera.localPosition.z);
			playPopup.SetActive(false);
			UICamera.Scroll(pinchArea, 400, Vector2.zero);
			Assert.Equal(-600, camera.localPosition.z);
			Assert.Equal(200, bounds.width);
			Assert.Equal(300, bounds.height);

			Point(6, 9);
			UICamera.Press(building.gameObject, true, Input.mousePosition);
			UICamera.Drag(Input.mousePosition + new Vector3(-150, 0));
			UICamera.Press(building.gameObject, false, Input.mousePosition);
			Assert.Equal(100, camera.localPosition.x, 1);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void HoldingTheEraserShowsTheBrushMinimapUntilRelease()
		{
			CameraFollow follow = null;
			ToBuild(() =>
			{
				Transform root = GameObject.Find("BuildScreenUIRoot").transform;
				GameObject map = Host.Scenes.Child(root, "BrushMinimap", false);
				map.AddComponent<MiniMapScaler>();
				follow = Host.Scenes.Add<CameraFollow>(root, "MinimapCamera");
				follow.gameObject.AddComponent<Camera>();
				follow.minimap = map;
				follow.cam = root.Find("Camera").GetComponent<Camera>();
			});
			Assert.Equal(0.51f, follow.GetComponent<Camera>().orthographicSize);

			Point(6, 9);
			Input.MouseButtons.Add(0);
			UICamera.Press(building.gameObject, true, Input.mousePosition);
			EngineHost.RunFrames(5);
			Assert.False(follow.minimap.activeSelf);
			EngineHost.RunSeconds(1);
			Assert.True(CameraFollow.isVisible);
			Assert.True(follow.minimap.activeSelf);
			EngineHost.RunFrames(1);
			Assert.Equal(new Vector3(0.8f, 0.8f, 0.8f), follow.minimap.transform.localScale);

			Input.MouseButtons.Clear();
			UICamera.Press(building.gameObject, false, Input.mousePosition);
			EngineHost.RunFrames(1);
			Assert.False(follow.minimap.activeSelf);
			Assert.False(CameraFollow.isVisible);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void InBattleAGridDragPansTheCameraExceptWhileAiming()
		{
			Transform camera = null;
			GameObject tower = null;
			EngineHost.Build(() =>
			{
				new GameObject("GameDataManager").AddComponent<GameDataManager>();
				var root = new GameObject("Battle");
				camera = Host.Scenes.Add<Camera>(root.transform, "Camera").transform;
				camera.gameObject.AddComponent<UICamera>();
				camera.GetComponent<Camera>().orthographicSize = Screen.height / 2f;
				UIWidget area = Host.Scenes.Add<UIWidget>(root.transform, "CameraBounds");
				area.width = 1000;
				area.height = 1000;
				CameraDragHandler handler = Host.Scenes.Add<CameraDragHandler>(root.transform, "DragScreen");
				EngineHost.Set(handler, "cameraBounds", area);
				GameObject prefab = Host.Scenes.TowerPrefab();
				EngineHost.Set(prefab.AddComponent<GridCameraDragger>(), "cameraDrag", handler);
				tower = (GameObject)Object.Instantiate(prefab);
				tower.transform.SetParent(root.transform, false);
			});
			EngineHost.RunFrames(1);
			Action dragBy = () =>
			{
				Point(6, 9);
				UICamera.Press(tower, true, Input.mousePosition);
				UICamera.Drag(Input.mousePosition + new Vector3(100, 0));
				UICamera.Press(tower, false, Input.mousePosition);
			};
			dragBy();
			Assert.Equal(-100, camera.localPosition.x, 1);
			tower.GetComponent<EventSystem>().Fire(tower, EEventType.AIMING_START);
			dragBy();
			Assert.Equal(-100, camera.localPosition.x, 1);
			tower.GetComponent<EventSystem>().Fire(tower, EEventType.AIMING_STOP);
			dragBy();
			Assert.Equal(-200, camera.localPosition.x, 1);
			Assert.Empty(EngineHost.Exceptions);
		}


		[Fact]
		public void AFloatingBlockFailsTheCheckAndTheFirstPlayGoesStraightToPractice()
		{
			ToBuild(() =>
			{
				PlayUI();
				// Blocks that know whether they rest on the ground, as the game's block prefabs do.
							});
			Place(woodToggle, 1, 1);
			UICamera.Click(play, Vector2.zero);
			Assert.Equal(LocalizationController.Instance().LocalizedString("LOC_KEY_Warning_Base"), failures[0].text);
			Assert.Equal(LocalizationController.Instance().LocalizedString("LOC_KEY_Warning_Core"), failures[1].text);
			Assert.NotEqual(failures[0].text, failures[1].text);

			invalidContainer.SetActive(false);
			Place(coreToggle, 1, 0);
			UICamera.Click(play, Vector2.zero);
			Assert.False(invalidContainer.activeSelf || playPopup.activeSelf);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Practice", 5));
			Assert.Equal(building.ToString(), NetworkAccount.Instance.GetCurrentTowerSaveSlots(1)[0]);
			Assert.Null(NetworkAccount.Instance.customMatch);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void WithoutTheResourcesQuickBuildBuysNothingAndWithoutTheCrystalsUnlockOpensTheStore()
		{
			SaveSlotList list = null;
			GameObject popup = null, quickBuild = null, unlock = null, store = null;
			ToBuild(() =>
			{
				Transform root = GameObject.Find("BuildScreenUIRoot").transform;
				list = SaveLoadPopup(root, out popup);
				quickBuild = Host.Scenes.Button(popup.transform, "QuickBuild", list, "QuickBuild");
				unlock = Host.Scenes.Button(popup.transform, "Unlock", list, "Unlock");
				FFIAPManager shop = Host.Scenes.Add<FFIAPManager>(root, "Store");
				shop.storeWindow = store = Host.Scenes.Child(root, "StoreWindow", false);
				shop.clickCatcher = Host.Scenes.Child(root, "ClickCatcher", false);
				shop.currencyBalanceLabel = Host.Scenes.Add<UILabel>(root, "Balance");
				shop.grid = Host.Scenes.Child(shop.storeWindow.transform, "Grid", false);
				// The store lists the shipped packs in cells of its prefab.
				StoreCellController cell = EngineHost.NewPrefab("StoreCell").AddComponent<StoreCellController>();
				cell.gameObject.AddComponent<UISprite>();
				cell.itemSprite = Host.Scenes.Add<UISprite>(cell.transform, "Icon");
				cell.itemTitleLabel = Host.Scenes.Add<UILabel>(cell.transform, "Title");
				cell.itemMarketingLabel = Host.Scenes.Add<UILabel>(cell.transform, "Marketing");
				cell.priceLabel = Host.Scenes.Add<UILabel>(cell.transform, "Price");
				shop.storeItemPrefab = cell.gameObject;
			});
			building.FromString(Tower(1, 0, 2, 1, 1, 8), false);
			NetworkAccount.Instance.SaveTower(building, 1);
			building.Clear();
			NetworkAccount.Instance.AddCurrencey(10 - NetworkAccount.Instance.GetCurrenceyBalance());
			popup.SetActive(true);
			EngineHost.RunFrames(3);
			Assert.Equal(-1, list.centerOnChild.centeredObject.GetComponentInChildren<BuildingLoader>().craftingCost);

			UICamera.Click(quickBuild, Vector2.zero);
			EngineHost.RunFrames(3);
			Assert.True(popup.activeSelf);
			Assert.Equal(10, NetworkAccount.Instance.GetCurrenceyBalance());
			Assert.Equal(0, NetworkAccount.Instance.GetCurrentQtyOfPlaceableItem(PlaceableItems.Stone));
			Assert.Equal(0, NetworkAccount.Instance.GetCurrentQtyOfCraftingResource(CraftingResources.Stone));

			UICamera.Click(unlock, Vector2.zero);
			EngineHost.RunFrames(3);
			Assert.True(store.activeSelf);
			Assert.Equal(2, NetworkAccount.Instance.GetNumTowerSaveSlots());
			Assert.Equal(10, NetworkAccount.Instance.GetCurrenceyBalance());
			Assert.Equal("10", GameObject.Find("BuildScreenUIRoot/Balance").GetComponent<UILabel>().text);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void OnlyTheEnemySeesTheDisguiseAndTheFirstHitRevealsTheCore()
		{
			GameObject own = null, enemy = null;
			EngineHost.Build(() =>
			{
				new GameObject("GameDataManager").AddComponent<GameDataManager>();
				GameObject prefab = Host.Scenes.TowerPrefab();
				Transform root = new GameObject("Battle").transform;
				own = Object.Instantiate(prefab, root);
				enemy = Object.Instantiate(prefab, root);
			});
			EngineHost.RunFrames(1);
			GridBuilding.EnemyBuilding = enemy.GetComponent<GridBuilding>();
			var sprites = new List<UISprite>();
			foreach (GameObject tower in new[] { own, enemy })
			{
				GridBlock core = tower.GetComponent<BlockCreator>().CreateBlock(1, 0, (int)EBlockType.CORE, false);
				UISprite sprite = core.GetComponent<SharedVisualization>().Visualization.GetComponent<UISprite>();
				sprite.spriteName = "Block_Core";
				core.GetComponent<BlockDisguise>().DisguiseIndex = 1;
				sprites.Add(sprite);
			}
			Assert.Equal("Block_Core", sprites[0].spriteName);
			Assert.Equal("Block_Wood_CoreCover", sprites[1].spriteName);

			EngineHost.RunFrames(1);
			GameObject enemyCore = enemy.GetComponent<GridBuilding>().GetBlock(1, 0).gameObject;
			enemyCore.GetComponent<EventSystem>().Fire(enemyCore, EEventType.DAMAGE_BLOCK);
			Assert.False(sprites[1].enabled);
			Assert.True(sprites[0].enabled);
			GridBuilding.EnemyBuilding = null;
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
