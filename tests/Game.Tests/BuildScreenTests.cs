/*
 * Drives the host's build screen through simulated taps, presses, drags, scroll and two-finger
 * touches, then checks the tower, counters, popups and camera. ToBuildScreen runs the start path
 * and stores the player's tower in the building field, which Tap and DragBy act on; they therefore
 * need it to have run first. Find resolves paths under the build screen's UI root, hidden objects
 * included, and Cell turns a tower cell into the screen position the taps use. The tests also
 * cover save slots, quick build, news and the daily spin, the loading cover and message popup, and
 * practice battles reached through ToBattle. Every test ends by asserting that the engine logged
 * no exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NBuildScreen;
using NBuildScreenUI;
using NBlockDisguise;
using NBlockCreator;
using NBlockSelection;
using NBuildingLoader;
using NBuildingMirror;
using NCameraDragHandler;
using NGridBlocks;
using NGridBuilding;
using NGridCameraDragger;
using NNetworkAccount;
using NEventSystem;
using NSharedVisualization;
using NorraRel;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Xunit;

namespace Game.Tests
{
	/// <summary>The host's build screen, reached by the start path: a tower of 12 by 18 cells of 64
	/// units seen by a camera whose screen pixel is one unit.</summary>
	public class BuildScreenTests : GameTest
	{
		/// <summary>
		/// Reassigned on every ToBuildScreen, because a restart can replace the player's tower
		/// object.
		/// </summary>
		GridBuilding building;

		/// <summary>Runs the start path to the build screen of a player past the build tutorial.</summary>
		void ToBuildScreen(string user = null)
		{
			// Both prefs are written before StartGame so the build screen reads them when it
			// opens.
			PlayerPrefs.SetInt("TutorialBuildDone", 1);
			PlayerPrefs.SetInt("TutorialBuildStepFinished", 17);
			StartGame(user);
			ToBuild();
			building = GridBuilding.PlayerBuilding;
		}

		/// <summary>
		/// Transform.Find also reaches inactive children, which GameObject.Find would miss. A path
		/// that does not exist throws a NullReferenceException.
		/// </summary>
		static GameObject Find(string path) { return GameObject.Find("BuildScreenUIRoot").transform.Find(path).gameObject; }

		/// <summary>A tap on an object of the build screen (by its path under the root, hidden parts too).</summary>
		static new void Click(string path) { UICamera.Click(Find(path), Vector2.zero); }

		/// <summary>A toggle of the block bar's lists.</summary>
		static UIToggle Toggle(EBlockType type)
		{
			// Inactive toggles are included because the lists of closed tabs are hidden. First
			// throws if no toggle has the type's name.
			return Find("BlockBar/Regions").GetComponentsInChildren<UIToggle>(true).First(t => t.name == type.ToString());
		}

		/// <summary>The tab of the block's list, then the block's toggle.</summary>
		static void Select(EBlockType type)
		{
			// The tab names must be in the same order as Host.Scenes.BlockLists. A type in no list
			// gives index -1, and the array access throws.
			string[] tabs = { "WeaponsTab", "SupportTab", "SpecialTab", "BuildingTab" };
			int tab = Array.FindIndex(Host.Scenes.BlockLists, list => list.Contains(type));
			// An open tab's button is hidden, as J13 asserts, so it is clicked only when its list
			// is not showing yet. The frame that follows lets the list switch before its toggle is
			// clicked.
			if (Find("BlockBar/" + tabs[tab]).activeSelf) Click("BlockBar/" + tabs[tab]);
			EngineHost.RunFrames(1);
			UICamera.Click(Toggle(type).gameObject, Vector2.zero);
		}

		/// <summary>Where the middle of a cell of the tower is on the screen.</summary>
		static Vector2 Cell(int x, int y)
		{
			// Cells are measured from the tower's middle, which sits at the screen's middle. On a
			// screen of width W, cell x 0 gives (0.5 - 6) * 64 + W/2 = W/2 - 352, and cell x 11
			// gives W/2 + 352.
			return new Vector2((x + 0.5f - Host.Scenes.TowerWidth / 2f) * Host.Scenes.Cell + Screen.width / 2f,
				(y + 0.5f - Host.Scenes.TowerHeight / 2f) * Host.Scenes.Cell + Screen.height / 2f);
		}

		void Tap(int x, int y)
		{
			// The frame after the click lets the placement and the counters update before the test
			// asserts on them.
			UICamera.Click(building.gameObject, Cell(x, y));
			EngineHost.RunFrames(1);
		}

		static string Label(string path) { return Find(path).GetComponent<UILabel>().text; }

		[Fact]
		public void J10_ATapPlacesTheSelectedBlockAndTheCountersMove()
		{
			ToBuildScreen();
			// A tap before any selection places the default block, which is wood, as the first
			// assertion shows.
			Tap(2, 0);
			Select(EBlockType.BRICK);
			Tap(3, 0);

			Assert.Equal(EBlockType.WOOD, building.GetBlock(2, 0).BlockType);
			Assert.Equal(EBlockType.BRICK, building.GetBlock(3, 0).BlockType);
			// The counter shows placed blocks over the limit. The brick toggle's count drops by
			// one for the brick just placed.
			Assert.Equal("2/100", Label("BlocksPlaced"));
			Assert.Equal("99", Toggle(EBlockType.BRICK).transform.Find("blockCanPlaceLabel").GetComponent<UILabel>().text);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ASecondCoreAnEmptyStockAndThePointLimitRefuseTheBlock()
		{
			ToBuildScreen();
			Select(EBlockType.CORE);
			Tap(1, 0);
			// The second core is refused, so only the first of the two cells gets a block.
			Tap(3, 0);
			Assert.Equal(EBlockType.CORE, building.GetBlock(1, 0).BlockType);
			Assert.Null(building.GetBlock(3, 0));

			// Stone is crafted: with none in stock the list greys it out and a tap places nothing.
			PlayerPrefs.DeleteKey("TutorialCraftStepDone");
			Select(EBlockType.STONE);
			Assert.True(Toggle(EBlockType.STONE).transform.Find("GrayedOut").gameObject.activeSelf);
			Tap(4, 0);
			Assert.Null(building.GetBlock(4, 0));

			// A tower of 100 points (50 stone blocks): the next block is refused with the info popup.
			var cells = new List<int>();
			// Each block adds an x, y, type triple, where type 8 is stone per the comments here.
			// For example, i = 0 gives (0, 8, 8) and i = 49 gives (4, 17, 8), so the 50 stones
			// fill columns 0 to 4 of rows 8 to 17.
			for (int i = 0; i < 50; i++) cells.AddRange(new[] { i / 10, 8 + i % 10, 8 });
			// FromString loads the tower directly, skipping taps and stock.
			building.FromString(Tower(cells.ToArray()), false);
			Select(EBlockType.WOOD);
			Tap(11, 0);
			Assert.Null(building.GetBlock(11, 0));
			Assert.True(Find("Info").activeSelf);
			Assert.Equal("Point limit exceeded", Label("Info/Text"));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J11_AHoldOnEmptySpaceErasesByDragAndTheEraserEmptiesTheTower()
		{
			ToBuildScreen();
			Tap(4, 0);
			Tap(5, 0);
			// A press held on empty cell (6, 5) for 0.6 seconds becomes an erase brush. The drag
			// then removes wood from (4, 0), leaving only the block at (5, 0).
			UICamera.Press(building.gameObject, true, Cell(6, 5));
			EngineHost.RunSeconds(0.6f);
			UICamera.Drag(Cell(4, 0));
			UICamera.Press(building.gameObject, false, Cell(4, 0));
			EngineHost.RunFrames(1);
			Assert.Null(building.GetBlock(4, 0));
			Assert.Equal("1/100", Label("BlocksPlaced"));

			// Holding the eraser asks; yes empties the tower and saves it.
			UICamera.Press(Find("Eraser"), true, Vector2.zero);
			// The eraser is held for 55 frames so the press counts as a hold rather than a tap.
			EngineHost.RunFrames(55);
			UICamera.Press(Find("Eraser"), false, Vector2.zero);
			Assert.True(Find("ErasePanel").activeSelf);
			Click("ErasePanel/Yes");
			Assert.False(Find("ErasePanel").activeSelf);
			Assert.Empty(building.Blocks);
			// Confirming the erase writes the now-empty tower to the saved-tower file.
			Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/SavedTower"));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AHoldOnABuildingBlockPaintsItsTypeAlongADrag()
		{
			ToBuildScreen();
			Select(EBlockType.BRICK);
			Tap(0, 0);
			Select(EBlockType.WOOD);
			UICamera.Press(building.gameObject, true, Cell(0, 0));
			// Holding on a placed brick switches the brush to paint, which the indicator's sprite
			// shows. The drag then paints the held block's type, brick, even though wood is the
			// selected block.
			EngineHost.RunSeconds(0.6f);
			Assert.Equal("UI_build_paint", building.GetComponentInChildren<PaintIndicator>(true).GetComponent<UISprite>().spriteName);
			UICamera.Drag(Cell(1, 0));
			UICamera.Drag(Cell(2, 0));
			UICamera.Press(building.gameObject, false, Cell(2, 0));
			Assert.Equal(new[] { EBlockType.BRICK, EBlockType.BRICK, EBlockType.BRICK }, new[] { 0, 1, 2 }.Select(x => building.GetBlock(x, 0).BlockType));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J12_AnIconDraggedFromTheListOntoTheTowerPlacesItsBlock()
		{
			ToBuildScreen();
			Click("BlockBar/BuildingTab");
			GameObject brick = Toggle(EBlockType.BRICK).gameObject;
			// The press starts on the brick's icon. The first short drag lifts the icon off the
			// list, and the second carries it over cell (5, 2), where the release drops it.
			UICamera.Press(brick, true, new Vector2(20, 20));
			UICamera.Drag(new Vector2(60, 20));
			UICamera.Drag(Cell(5, 2));
			EngineHost.RunFrames(1);
			UICamera.Press(brick, false, Cell(5, 2));
			EngineHost.RunFrames(1);

			Assert.Equal(EBlockType.BRICK, building.GetBlock(5, 2).BlockType);
			Assert.Equal("1/100", Label("BlocksPlaced"));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J13_ATabShowsItsListAndLabelAndItsToggleChangesTheBlockATapPlaces()
		{
			ToBuildScreen();
			Click("BlockBar/WeaponsTab");
			Assert.Equal("Weapons", Label("BlockBar/TabLabel"));
			// Only the open tab's list is active: the weapon shows and the building block does
			// not.
			Assert.True(Toggle(EBlockType.CATAPULT).gameObject.activeInHierarchy);
			Assert.False(Toggle(EBlockType.WOOD).gameObject.activeInHierarchy);
			Assert.False(Find("BlockBar/WeaponsTab").activeSelf);

			Click("BlockBar/BuildingTab");
			Assert.Equal("Building", Label("BlockBar/TabLabel"));
			UICamera.Click(Toggle(EBlockType.BRICK).gameObject, Vector2.zero);
			Tap(1, 0);
			UICamera.Click(Toggle(EBlockType.WOOD).gameObject, Vector2.zero);
			Tap(2, 0);
			Assert.Equal(EBlockType.BRICK, building.GetBlock(1, 0).BlockType);
			Assert.Equal(EBlockType.WOOD, building.GetBlock(2, 0).BlockType);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J14_APlacedCoreOpensTheDisguisePickerAndAPickDisguisesIt()
		{
			ToBuildScreen();
			Select(EBlockType.CORE);
			Tap(1, 1);
			Assert.True(Find("CoreDisguise/Picker").activeSelf);

			// Picking this block sets disguise 2, which the saved tower string carries as its last
			// field.
			Click("CoreDisguise/Picker/block_iron_P");
			BlockDisguise core = building.GetBlock(1, 1).GetComponent<BlockDisguise>();
			Assert.False(Find("CoreDisguise/Picker").activeSelf);
			Assert.Equal("block_iron_P", core.DisguiseName);
			Assert.Equal(2, building.GetCoreDisguise());

			string saved = building.ToString();
			Assert.EndsWith(",2", saved);
			// Reloading the saved string must give back the same string, disguise included.
			building.FromString(saved, false);
			Assert.Equal(saved, building.ToString());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J16_PlayChecksTheTowerAndPracticeTakesItIntoBattle()
		{
			// Both tutorial prefs are set so that Play shows the tower check and the play popup
			// instead of a tutorial step.
			PlayerPrefs.SetInt("TutorialPlayStepDone", 1);
			PlayerPrefs.SetInt("TutorialCraftLoadStepDone", 1);
			ToBuildScreen();
			// An empty tower fails only the core rule, so the second failure line stays hidden.
			Click("Play");
			Assert.True(Find("InvalidTower").activeSelf);
			Assert.Equal(LocalizationController.Instance().LocalizedString("LOC_KEY_Warning_Core"), Label("InvalidTower/Popup/Failure0"));
			Assert.False(Find("InvalidTower/Popup/Failure1").activeSelf);
			Assert.False(Find("PlayPopup").activeSelf);

			Click("InvalidTower/Close");
			Select(EBlockType.CORE);
			Tap(1, 0);
			Click("Play");
			Assert.False(Find("InvalidTower").activeSelf);
			Assert.True(Find("PlayPopup").activeSelf);

			string tower = building.ToString();
			Click("PlayPopup/Practice");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Practice", 5));
			// Practice keeps the same tower object, detached from the build screen's UI.
			Assert.Same(building, GridBuilding.PlayerBuilding);
			Assert.Null(building.transform.parent);
			// The first save slot holds the tower as it was when Practice was chosen.
			Assert.Equal(tower, NetworkAccount.Instance.GetCurrentTowerSaveSlots(1)[0]);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AFloatingBlockFailsTheCheckAndTheFirstPlayGoesStraightToPractice()
		{
			ToBuildScreen();
			// Wood at (1, 1) is off the base row, so it fails the base rule as well as the missing
			// core.
			Tap(1, 1);
			Click("Play");
			Assert.Equal(LocalizationController.Instance().LocalizedString("LOC_KEY_Warning_Base"), Label("InvalidTower/Popup/Failure0"));
			Assert.Equal(LocalizationController.Instance().LocalizedString("LOC_KEY_Warning_Core"), Label("InvalidTower/Popup/Failure1"));

			Click("InvalidTower/Close");
			Select(EBlockType.CORE);
			Tap(1, 0);
			// Without TutorialPlayStepDone, this Play skips the play popup and loads Practice with
			// no custom match set.
			Click("Play");
			Assert.False(Find("InvalidTower").activeSelf || Find("PlayPopup").activeSelf);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Practice", 5));
			Assert.Equal(building.ToString(), NetworkAccount.Instance.GetCurrentTowerSaveSlots(1)[0]);
			Assert.Null(NetworkAccount.Instance.customMatch);
			Assert.Empty(EngineHost.Exceptions);
		}

		/// <summary>The save and load popup, opened, and its carousel's centred slot.</summary>
		static SaveSlot OpenSaveLoad()
		{
			Click("SaveLoad");
			// The three frames let the carousel lay out and centre a slot before it is read.
			EngineHost.RunFrames(3);
			return Find("SaveLoadPopup/Slots/List").GetComponent<UICenterOnChild>().centeredObject.GetComponent<SaveSlot>();
		}

		[Fact]
		public void J17_ATowerSavedToASlotLoadsBackAfterARestart()
		{
			ToBuildScreen("builder");
			Tap(0, 0);
			Tap(1, 0);
			string saved = building.ToString();
			SaveSlot slot = OpenSaveLoad();
			Assert.Equal("Tower 1", slot.GetComponentInChildren<UILabel>().text);
			Click("SaveLoadPopup/Save");
			// The test waits until the server copy of the slot at index 1 holds the saved tower.
			Assert.True(EngineHost.RunUntil(() => NetworkAccount.Instance.GetCurrentTowerSaveSlots(2)[1] == saved));
			EngineHost.RunSeconds(1);

			// The next run of the player logs in with the saved login.
			PlayerPrefs.Save();
			Restart();
			ToBuildScreen();
			// The new run's current tower is not the saved one, so the load below has something to
			// prove.
			Assert.NotEqual(saved, building.ToString());
			slot = OpenSaveLoad();
			// The slot's preview tower shows the saved tower before it is loaded.
			Assert.Equal(saved, slot.GetComponentInChildren<GridBuilding>().ToString());
			UICamera.Click(slot.gameObject, Vector2.zero);
			Click("SaveLoadPopup/LoadConfirmation/Yes");
			Assert.Equal(saved, building.ToString());
			Assert.False(Find("SaveLoadPopup").activeSelf);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J18_QuickBuildBuysTheMissingBlocksAndCrystalsBuyASaveSlot()
		{
			ToBuildScreen();
			// A tower of three stone blocks (craftable, none in stock) round a core, kept in slot 1.
			string stones = Tower(0, 0, 8, 1, 0, 2, 2, 0, 8, 1, 1, 8);
			building.FromString(stones, false);
			NetworkAccount.Instance.SaveTower(building, 1);
			building.Clear();
			// Five stone resources are added so that the three missing stone blocks can be
			// crafted.
			NetworkAccount.Instance.AddCraftingResource(CraftingResources.Stone, 5);
			int crystals = NetworkAccount.Instance.GetCurrenceyBalance();

			BuildingLoader loader = OpenSaveLoad().GetComponentInChildren<BuildingLoader>();
			// With the tower cleared, the loader counts three stones missing and prices the
			// crafting at one crystal.
			Assert.Equal(3, loader.missingBlocks[EBlockType.STONE]);
			Assert.Equal(1, loader.craftingCost);

			Click("SaveLoadPopup/QuickBuild");
			Assert.True(EngineHost.RunUntil(() => !Find("SaveLoadPopup").activeSelf, 5));
			Assert.Equal(stones, building.ToString());
			// Quick build spends one crystal and the stone resources, then leaves three placeable
			// stones after placing the tower.
			Assert.Equal(crystals - 1, NetworkAccount.Instance.GetCurrenceyBalance());
			Assert.Equal(0, NetworkAccount.Instance.GetCurrentQtyOfCraftingResource(CraftingResources.Stone));
			Assert.Equal(3, NetworkAccount.Instance.GetCurrentQtyOfPlaceableItem(PlaceableItems.Stone));

			OpenSaveLoad();
			// The last slot of the carousel is the locked one that offers a purchase.
			SaveSlot locked = Find("SaveLoadPopup/Slots/List").GetComponentsInChildren<SaveSlot>().Last();
			UICamera.Click(locked.gameObject, Vector2.zero);
			Assert.Equal("Purchase a save slot for 52 crystals?", Label("SaveLoadPopup/UnlockPopup/Text"));
			Click("SaveLoadPopup/UnlockPopup/Unlock");
			// The unlock adds a third slot and centres the new slot, "Tower 2". The carousel then
			// has four children.
			Assert.True(EngineHost.RunUntil(() => NetworkAccount.Instance.GetNumTowerSaveSlots() == 3, 5));
			EngineHost.RunFrames(2);
			Assert.Equal(crystals - 1 - 52, NetworkAccount.Instance.GetCurrenceyBalance());
			Assert.Equal("Tower 2", Find("SaveLoadPopup/Slots/List").GetComponent<UICenterOnChild>().centeredObject.GetComponentInChildren<UILabel>().text);
			Assert.Equal(4, Find("SaveLoadPopup/Slots/List").transform.childCount);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void WithoutTheResourcesQuickBuildBuysNothingAndWithoutTheCrystalsUnlockOpensTheStore()
		{
			ToBuildScreen();
			building.FromString(Tower(1, 0, 2, 1, 1, 8), false);
			NetworkAccount.Instance.SaveTower(building, 1);
			building.Clear();
			// Adding the difference sets the balance to exactly 10. For example, a balance of 60
			// adds -50.
			NetworkAccount.Instance.AddCurrencey(10 - NetworkAccount.Instance.GetCurrenceyBalance());
			// A crafting cost of -1 marks a tower whose missing blocks cannot be crafted from
			// stock.
			Assert.Equal(-1, OpenSaveLoad().GetComponentInChildren<BuildingLoader>().craftingCost);

			Click("SaveLoadPopup/QuickBuild");
			EngineHost.RunFrames(3);
			Assert.True(Find("SaveLoadPopup").activeSelf);
			Assert.Equal(10, NetworkAccount.Instance.GetCurrenceyBalance());
			Assert.Equal(0, NetworkAccount.Instance.GetCurrentQtyOfPlaceableItem(PlaceableItems.Stone));

			UICamera.Click(Find("SaveLoadPopup/Slots/List").GetComponentsInChildren<SaveSlot>().Last().gameObject, Vector2.zero);
			Click("SaveLoadPopup/UnlockPopup/Unlock");
			EngineHost.RunFrames(3);
			// Ten crystals are too few for the unlock, so the store opens and neither the slots
			// nor the balance change.
			Assert.True(FFIAPManager.Instance.storeWindow.activeSelf);
			Assert.Equal(2, NetworkAccount.Instance.GetNumTowerSaveSlots());
			Assert.Equal(10, NetworkAccount.Instance.GetCurrenceyBalance());
			Assert.Equal("10", FFIAPManager.Instance.currencyBalanceLabel.text);
			Assert.Empty(EngineHost.Exceptions);
		}

		static DailyRewardController Daily() { return Object.FindObjectOfType<DailyRewardController>(); }

		[Fact]
		public void J19_NewNewsShowsOnceAndClosingItOffersTheDailySpin()
		{
			PlayerPrefs.SetInt("TutorialCraftStepDone", 1);
			ToBuildScreen();
			EngineHost.RunSeconds(1);
			Assert.True(Find("News").activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt("NewsCount"));

			// Paging the news hides its holder. The daily reward does not exist until the news is
			// closed.
			Click("News/Page");
			EngineHost.RunFrames(2);
			Assert.False(Find("News/NewsHolder").activeSelf);
			Assert.Null(Daily());
			Click("News/Close");
			DailyRewardController daily = Daily();
			Assert.True(daily.spinScreen.activeSelf);
			// The daily spin is created under the build screen's UI root.
			Assert.Same(BuildScreenUI.Instance.transform, daily.transform.parent);

			int crystals = NetworkAccount.Instance.GetCurrenceyBalance(), wood = NetworkAccount.Instance.GetCurrentQtyOfCraftingResource(CraftingResources.Wood);
			GameObject ok = daily.transform.Find("Ok").gameObject;
			UICamera.Click(ok, Vector2.zero);
			Assert.True(daily.winScreen.activeSelf);
			Assert.False(daily.spinScreen.activeSelf);
			// The test waits up to three seconds for the prize to land, then builds the expected
			// label from whichever of crystals or wood went up. For example, a balance rising from
			// 100 to 105 gives "[555555]5[-] crystal!".
			EngineHost.RunUntil(() => NetworkAccount.Instance.GetCurrenceyBalance() != crystals || NetworkAccount.Instance.GetCurrentQtyOfCraftingResource(CraftingResources.Wood) != wood, 3);
			string prize = NetworkAccount.Instance.GetCurrenceyBalance() > crystals
				? "[555555]" + (NetworkAccount.Instance.GetCurrenceyBalance() - crystals) + "[-] crystal!"
				: "[555555]" + (NetworkAccount.Instance.GetCurrentQtyOfCraftingResource(CraftingResources.Wood) - wood) + "[-] of each resource!";
			Assert.Equal(prize, daily.winLabel.text);
			UICamera.Click(ok, Vector2.zero);
			// A second OK on the win screen closes the reward.
			Assert.False(daily.gameObject.activeSelf);

			// A later run of the player (the engine writes the prefs on quit): no news again, and the spin waits 16 hours.
			PlayerPrefs.Save();
			Restart();
			StartToBuild();
			EngineHost.RunSeconds(4);
			Assert.False(Find("News").activeSelf);
			Assert.Null(Daily());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void EverySpinDrawsARewardOfTheBucket()
		{
			ToBuildScreen();
			DailyRewardController daily = Object.Instantiate(BuildScreen.Instance.dailyPrefab).GetComponent<DailyRewardController>();
			GameObject ok = daily.transform.Find("Ok").gameObject;
			// A fixed seed makes the 60 spins draw the same prizes on every run.
			Random.InitState(7);
			var prizes = new HashSet<string>();
			for (int i = 0; i < 60; i++)
			{
				// Reactivating and calling Init returns the reward to its spin screen, so each OK
				// below is a new draw.
				daily.gameObject.SetActive(true);
				daily.Init();
				UICamera.Click(ok, Vector2.zero);
				prizes.Add(daily.winLabel.text);
			}
			Assert.Empty(EngineHost.Exceptions);
			// Sixty draws give exactly three distinct labels, compared in sorted order.
			Assert.Equal(new[] { "[555555]10[-] of each resource!", "[555555]25[-] crystal!", "[555555]5[-] crystal!" }, prizes.OrderBy(p => p));
		}

		[Fact]
		public void J47_TheWeaponsTabMovesTheBuildTutorialOnAStep()
		{
			// StartToBuild without the tutorial prefs leaves the build tutorial running from step
			// 0.
			StartToBuild();
			EngineHost.RunSeconds(1);
			// The build tutorial's first two steps are read and tapped away.
			Assert.Equal(0, PlayerPrefs.GetInt("TutorialBuildStepFinished"));
			Transform panel = TutorialManager.Instance.panel.transform;
			Assert.Equal("Welcome! Let's build your first tower.", panel.Find("Text").GetComponent<UILabel>().text);
			UICamera.Click(panel.Find("Ok").gameObject, Vector2.zero);
			UICamera.Click(panel.Find("Ok").gameObject, Vector2.zero);
			Assert.Equal(2, PlayerPrefs.GetInt("TutorialBuildStepFinished"));

			// Opening the weapons tab moves the tutorial from step 2 to step 3 and locks other
			// input.
			Click("BlockBar/WeaponsTab");

			Assert.Equal(3, PlayerPrefs.GetInt("TutorialBuildStepFinished"));
			Assert.Equal("Weapons", Label("BlockBar/TabLabel"));
			Assert.True(TutorialManager.Instance.tutorialSoCantPressAnything);
			Assert.True(TutorialManager.Instance.panel.activeSelf);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J49_TheLoadingCoverComesAndGoesAndAMessageAsksAndAnswers()
		{
			ToBuildScreen();
			BBPopUpUIController popup = BBPopUpManager.Instance.controller;
			Assert.False(popup.loadingWindow.activeSelf);
			BBPopUpManager.Instance.ShowLoading("Loading");
			Assert.True(popup.loadingWindow.activeInHierarchy && popup.loadingWindow2.activeInHierarchy);
			Assert.Equal("Loading", popup.loadingLabel.text);
			string[] looks = { "block_iron_P", "block_brass_P", "block_gold_P", "Block_Wood_CoreCover", "block_lead_P" };
			// The cover's first block shows one of these sprites.
			Assert.Contains(popup.loadingBlocks[0].spriteName, looks);
			BBPopUpManager.Instance.HideLoading();
			// After 1.45 seconds the hidden cover is still sliding out, at x -1100. A tenth of a
			// second later both windows are off.
			EngineHost.RunSeconds(1.45f);
			Assert.True(popup.loadingWindow.activeSelf);
			Assert.Equal(-1100, popup.loadingWindow.transform.localPosition.x, 1);
			EngineHost.RunSeconds(0.1f);
			Assert.False(popup.loadingWindow.activeSelf || popup.loadingWindow2.activeSelf);

			string answer = null;
			// Passing two callbacks shows the accept and decline buttons and hides the single one.
			// The decline runs the second callback.
			BBPopUpManager.Instance.ShowMessage("Load this tower?", () => answer = "yes", () => answer = "no");
			Assert.True(popup.quickMessageWindow.activeInHierarchy);
			Assert.Equal("Load this tower?", popup.messageText.text);
			Assert.True(popup.acceptBtn.activeSelf && popup.declineBtn.activeSelf);
			Assert.False(popup.acceptSingleBtn.activeSelf);
			EngineHost.RunSeconds(0.6f);
			// After 0.6 seconds the window has moved to a y of 30.
			Assert.Equal(30, popup.quickMessageWindow.transform.localPosition.y, 1);
			UICamera.Click(popup.declineBtn, Vector2.zero);
			Assert.Equal("no", answer);
			EngineHost.RunSeconds(0.6f);
			Assert.False(BBPopUpManager.Instance.isPopupVisable());

			// A cover shown again while the last one is still going away stays up.
			BBPopUpManager.Instance.ShowLoading("Loading");
			BBPopUpManager.Instance.HideLoading();
			// Showing again during the hide keeps both windows up, even two seconds later.
			BBPopUpManager.Instance.ShowLoading("Saving");
			EngineHost.RunSeconds(2);
			Assert.True(popup.loadingWindow.activeSelf && popup.loadingWindow2.activeSelf);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AMessageWithoutButtonsHidesItselfAndABusyPopupRetriesTheNext()
		{
			ToBuildScreen();
			BBPopUpUIController popup = BBPopUpManager.Instance.controller;
			BBPopUpManager.Instance.ShowMessage("Poor connection");
			// A message sent while a button-less message is up is dropped. The first one hides
			// itself between 3.9 and 4.6 seconds.
			BBPopUpManager.Instance.ShowMessage("dropped while the first hides itself", () => { });
			Assert.Equal("Poor connection", popup.messageText.text);
			Assert.False(popup.acceptBtn.activeSelf || popup.declineBtn.activeSelf || popup.acceptSingleBtn.activeSelf);
			EngineHost.RunSeconds(3.9f);
			Assert.True(popup.quickMessageWindow.activeInHierarchy);
			EngineHost.RunSeconds(0.7f);
			Assert.False(popup.gameObject.activeSelf);

			bool ok = false;
			BBPopUpManager.Instance.ShowMessage("First", () => { });
			// Sent while "First" is up, "Second" is shown within 2.1 seconds of First's OK, and
			// its own OK runs its callback.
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

		/// <summary>Two fingers across the middle of the screen, a distance apart, for a frame.</summary>
		static void Fingers(float apart)
		{
			// Clearing first leaves exactly two touches, placed symmetrically about (640, 360).
			// The frame lets the input be read.
			Input.Touches.Clear();
			Input.Touches.Add(new Touch { fingerId = 0, position = new Vector2(640 - apart / 2, 360) });
			Input.Touches.Add(new Touch { fingerId = 1, position = new Vector2(640 + apart / 2, 360) });
			EngineHost.RunFrames(1);
		}

		/// <summary>A drag across the tower in three moves.</summary>
		void DragBy(float dx)
		{
			UICamera.Press(building.gameObject, true, Cell(6, 9));
			// Each move adds a third of dx. For example, dx -90 drags to -30, -60 and -90 from the
			// start.
			for (int move = 1; move <= 3; move++) UICamera.Drag(Cell(6, 9) + new Vector2(dx * move / 3, 0));
			UICamera.Press(building.gameObject, false, Cell(6, 9) + new Vector2(dx, 0));
		}

		[Fact]
		public void J15_APinchZoomsTheCameraInADragPansItAndTheMinimapFollows()
		{
			ToBuildScreen();
			Transform camera = Find("Camera").transform;
			UIWidget bounds = Find("CameraBounds").GetComponent<UIWidget>();
			BuildingMirror minimap = Find("Minimap/MinimapTower").GetComponent<BuildingMirror>();
			Tap(2, 0);
			// The minimap mirrors the player's tower, so the wood tapped at (2, 0) appears on it.
			Assert.Equal(EBlockType.WOOD, minimap.GetComponent<GridBuilding>().GetBlock(2, 0).BlockType);

			// Zoomed out at the start, the camera does not drag; two fingers spread on the tower zoom it in.
			Assert.Equal(new Vector3(0, 0, -1000), camera.localPosition);
			DragBy(100);
			Assert.Equal(0, camera.localPosition.x);
			// Fingers 200 apart, then 600 apart while the tower is pressed, zoom the camera in
			// from z -1000 to -600.
			Fingers(200);
			UICamera.Press(building.gameObject, true, new Vector2(640, 360));
			Fingers(600);
			Input.Touches.Clear();
			UICamera.Press(building.gameObject, false, new Vector2(640, 360));
			Assert.Equal(-600, camera.localPosition.z);
			Assert.Equal(new[] { 200, 300 }, new[] { bounds.width, bounds.height });

			DragBy(-90);
			// A drag of -90 pans the camera by +90, against the drag.
			Assert.Equal(90, camera.localPosition.x, 1);
			EngineHost.RunFrames(1);
			LineRenderer locator = Find("Minimap/Locator0").GetComponent<LineRenderer>();
			// The locator's position and line follow the camera's pan and zoom.
			Assert.Equal(-60 + 120 * 190 / 200f, locator.transform.localPosition.x, 1);
			Assert.Equal(600 * 0.2f, locator.Positions[0].y, 1);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void APinchDoesNotZoomWhileAPopupIsUp()
		{
			ToBuildScreen();
			Transform camera = Find("Camera").transform;
			Find("PlayPopup").SetActive(true);
			// The scroll is ignored while the play popup is up. Once it is closed, the same scroll
			// zooms in to -600.
			UICamera.Scroll(building.gameObject, 400, Vector2.zero);
			Assert.Equal(-1000, camera.localPosition.z);
			Click("PlayPopup/Close");
			UICamera.Scroll(building.gameObject, 400, Vector2.zero);
			Assert.Equal(-600, camera.localPosition.z);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void HoldingTheEraserShowsTheBrushMinimapUntilRelease()
		{
			ToBuildScreen();
			CameraFollow follow = Find("BrushCamera").GetComponent<CameraFollow>();
			Assert.Equal(0.51f, follow.GetComponent<Camera>().orthographicSize);

			// Adding mouse button 0 keeps the button down while the press is held.
			Input.MouseButtons.Add(0);
			UICamera.Press(building.gameObject, true, Cell(6, 9));
			EngineHost.RunFrames(5);
			// After 5 frames the brush minimap is still hidden. After a further second it shows,
			// and the next frame scales it to 0.8.
			Assert.False(follow.minimap.activeSelf);
			EngineHost.RunSeconds(1);
			Assert.True(CameraFollow.isVisible);
			Assert.True(follow.minimap.activeSelf);
			EngineHost.RunFrames(1);
			Assert.Equal(new Vector3(0.8f, 0.8f, 0.8f), follow.minimap.transform.localScale);

			Input.MouseButtons.Clear();
			// Releasing the button and the press hides the brush minimap again.
			UICamera.Press(building.gameObject, false, Cell(6, 9));
			EngineHost.RunFrames(1);
			Assert.False(follow.minimap.activeSelf);
			Assert.False(CameraFollow.isVisible);
			Assert.Empty(EngineHost.Exceptions);
		}

		/// <summary>Practice with a tower of the core (1,0) under wood (1,1) and wood (6,0), its core
		/// disguised as wood (disguise 1).</summary>
		static void ToPractice()
		{
			PlayerPrefs.SetInt("TutorialPlayStepDone", 1);
			string tower = Tower(1, 0, 2, 1, 1, 0, 6, 0, 0);
			// The tower string's last character, which J14 shows holds the core disguise, is
			// replaced with 1.
			ToBattle(tower.Substring(0, tower.Length - 1) + "1");
			// The test waits for the enemy's tower to hold blocks, then two frames, before the
			// battle tests act.
			Assert.True(EngineHost.RunUntil(() => GridBuilding.EnemyBuilding.Blocks != null && GridBuilding.EnemyBuilding.Blocks.Count > 0));
			EngineHost.RunFrames(2);
		}

		[Fact]
		public void InBattleAGridDragPansTheCameraExceptWhileAiming()
		{
			ToPractice();
			GameObject tower = GridBuilding.PlayerBuilding.gameObject;
			GridBlock archer = GridBuilding.PlayerBuilding.GetBlock(12, 0);
			Transform camera = UICamera.mainCamera.transform;
			float x = camera.localPosition.x;
			// A drag from the tower's empty middle (6,9), then from its charged archer, which aims.
			Action<int, int> dragFrom = (cellX, cellY) =>
			{
				// The cell is turned into a point in the tower's space and then into screen
				// coordinates through the main camera. Each drag then moves 100 pixels left.
				Vector3 p = UICamera.mainCamera.WorldToScreenPoint(tower.transform.TransformPoint(new Vector3((cellX - 6.5f) * 64, (cellY - 8.5f) * 64, 0)));
				Vector2 at = new Vector2(p.x, p.y);
				UICamera.Press(tower, true, at);
				UICamera.Drag(at - new Vector2(100, 0));
				UICamera.Press(tower, false, at - new Vector2(100, 0));
			};
			dragFrom(6, 9);
			Assert.Equal(x + 100, camera.localPosition.x, 1);
			// Once the archer's cooldown reaches 0 it is charged, so a drag from it aims and
			// leaves the camera still.
			Assert.True(EngineHost.RunUntil(() => archer.GetComponent<NBlockCharge.BlockCharge>().Cooldown == 0));
			dragFrom(12, 0);
			Assert.Equal(x + 100, camera.localPosition.x, 1);
			dragFrom(6, 9);
			Assert.Equal(x + 200, camera.localPosition.x, 1);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void OnlyTheEnemySeesTheDisguiseAndTheFirstHitRevealsTheCore()
		{
			ToPractice();
			var sprites = new List<UISprite>();
			foreach (GridBuilding tower in new[] { GridBuilding.PlayerBuilding, GridBuilding.EnemyBuilding })
				sprites.Add(tower.GetBlock(1, 0).GetComponent<SharedVisualization>().Visualization.GetComponent<UISprite>());
			Assert.NotEqual("Block_Wood_CoreCover", sprites[0].spriteName);
			Assert.Equal("Block_Wood_CoreCover", sprites[1].spriteName);

			GameObject enemyCore = GridBuilding.EnemyBuilding.GetBlock(1, 0).gameObject;
			// A damage event on the enemy's core disables its cover sprite, while the player's
			// core sprite stays enabled.
			enemyCore.GetComponent<EventSystem>().Fire(enemyCore, EEventType.DAMAGE_BLOCK);
			Assert.False(sprites[1].enabled);
			Assert.True(sprites[0].enabled);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
