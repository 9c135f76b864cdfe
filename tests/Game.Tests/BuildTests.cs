using System;
using System.Collections.Generic;
using NBuildingEditorInputHandler;
using NBuildingLoader;
using NBuildScreenUI;
using NBlocksPlacedTextUpdater;
using NEventSystem;
using NGridBlocks;
using NGridBuilding;
using NImageDragDrop;
using NNetworkAccount;
using NTabButtons;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The build screen's tower: 12 by 18 cells of 64 units, seen by a camera whose screen
	/// pixel is one unit.</summary>
	public class BuildTests : GameTest
	{
		const int Columns = Host.Scenes.TowerWidth, Rows = Host.Scenes.TowerHeight, Cell = Host.Scenes.Cell;

		GameObject root, tower;
		GridBuilding building;
		UILabel counter;

		/// <summary>The build scene's objects that placing a block goes through, the tower made
		/// from the Build scene's prefab.</summary>
		void BuildScene(Action more = null)
		{
			PlayerPrefs.SetInt("TutorialBuildDone", 1);
			EngineHost.Build(() =>
			{
				new GameObject("GameDataManager").AddComponent<GameDataManager>();
				new GameObject("TutorialManager").AddComponent<TutorialManager>();
				root = new GameObject("UI Root");
				Host.Scenes.Add<Camera>(root.transform, "Camera").orthographicSize = Screen.height / 2f;
				tower = UnityEngine.Object.Instantiate(Host.Scenes.TowerPrefab());
				tower.transform.parent = root.transform;
				building = tower.GetComponent<GridBuilding>();
				EngineHost.Set(new GameObject("BuildScreenUI").AddComponent<BuildScreenUI>(), "tower", tower);
				counter = Host.Scenes.Add<UILabel>(root.transform, "BlocksPlaced");
				counter.gameObject.AddComponent<BlocksPlacedTextUpdater>();
				if (more != null) more();
			});
			EngineHost.RunFrames(2);
		}

		/// <summary>Puts the pointer on the middle of a cell.</summary>
		static void Point(int x, int y)
		{
			Input.mousePosition = new Vector3((x + 0.5f) * Cell - Columns * Cell / 2f + Screen.width / 2f,
				(y + 0.5f) * Cell - Rows * Cell / 2f + Screen.height / 2f, 0);
		}

		void Click(int x, int y)
		{
			Point(x, y);
			tower.SendMessage("OnClick");
			EngineHost.RunFrames(1);
		}

		[Fact]
		public void J10_AClickOnTheGridPlacesTheSelectedBlockAndTheCountersMove()
		{
			BuildScene();
			Click(2, 0);

			GridBlock block = building.GetBlock(2, 0);
			Assert.NotNull(block);
			Assert.Equal(EBlockType.WOOD, block.BlockType);
			Assert.Equal(1, building.GetBlockCount(EBlockType.WOOD));
			Assert.Equal("1/350", counter.text);

			Click(3, 0);
			Assert.Equal(2, building.GetBlockCount(EBlockType.WOOD));
			Assert.Equal("2/350", counter.text);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J11_AHoldOnEmptySpacePicksTheEraserAndADragErases()
		{
			BuildScene();
			Click(4, 0);
			Assert.NotNull(building.GetBlock(4, 0));

			Point(6, 5);
			tower.SendMessage("OnPress", true);
			EngineHost.RunSeconds(0.6f);
			Point(4, 0);
			tower.SendMessage("OnDrag");
			tower.SendMessage("OnPress", false);
			EngineHost.RunFrames(1);

			Assert.Null(building.GetBlock(4, 0));
			Assert.Equal(0, building.GetBlockCount(EBlockType.WOOD));
			Assert.Equal("0/350", counter.text);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J12_AnIconDraggedOntoTheTowerPlacesItsBlock()
		{
			GameObject icon = null;
			BuildScene(() =>
			{
				GameObject dragPrefab = EngineHost.NewPrefab("BrickIcon");
				dragPrefab.AddComponent<UIWidget>();
				EngineHost.Set(dragPrefab.AddComponent<BlockType>(), "blockType", EBlockType.BRICK);

				GameObject list = new GameObject("Blocks");
				list.transform.parent = root.transform;
				list.AddComponent<UIScrollView>();
				icon = new GameObject("Brick");
				icon.transform.parent = list.transform;
				icon.AddComponent<UIToggle>();
				ImageDragDrop drag = icon.AddComponent<ImageDragDrop>();
				EngineHost.Set(drag, "dragObjectPrefab", dragPrefab.transform);
				EngineHost.Set(drag, "dragThreshold", 10f);
				drag.DropObject = tower;
			});

			Input.mousePosition = new Vector3(20, 20, 0);
			icon.SendMessage("OnPress", true);
			Point(5, 2);
			icon.SendMessage("OnDrag");
			EngineHost.RunFrames(1);
			icon.SendMessage("OnPress", false);
			EngineHost.RunFrames(1);

			GridBlock block = building.GetBlock(5, 2);
			Assert.NotNull(block);
			Assert.Equal(EBlockType.BRICK, block.BlockType);
			Assert.Equal("4/350", counter.text);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J13_ABlockToggleChangesTheTypeThatAClickPlaces()
		{
			GameObject brickButton = null;
			BuildScene(() =>
			{
				brickButton = new GameObject("BrickButton");
				brickButton.transform.parent = root.transform;
				UIToggle toggle = brickButton.AddComponent<UIToggle>();
				toggle.group = 1;
				OnButtonRadioHandler radio = brickButton.AddComponent<OnButtonRadioHandler>();
				radio.valueID = (int)EBuildingEditorSelections.BRICK;
				EventDelegate onChange = new EventDelegate(radio, "OnValueChange");
				onChange.parameters[0].obj = toggle;
				toggle.onChange.Add(onChange);
			});

			Click(0, 0);
			brickButton.SendMessage("OnClick");
			Click(1, 0);

			Assert.Equal(EBlockType.WOOD, building.GetBlock(0, 0).BlockType);
			Assert.Equal(EBlockType.BRICK, building.GetBlock(1, 0).BlockType);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J17_ATowerSavedToASlotLoadsBackAfterARestart()
		{
			BuildScene(() => new GameObject("User").AddComponent<NetworkAccount>());
			bool? created = null;
			NetworkAccount.Instance.CreateAccount("builder", "secret", ok => created = ok);
			Assert.True(EngineHost.RunUntil(() => created != null));
			Assert.True(created);

			Click(0, 0);
			Click(1, 0);
			string saved = building.ToString();
			bool stored = false;
			NetworkAccount.Instance.SaveTower(building, 1, () => stored = true);
			Assert.True(EngineHost.RunUntil(() => stored));

			Restart();
			BuildScene(() => new GameObject("User").AddComponent<NetworkAccount>());
			bool? loggedIn = null;
			NetworkAccount.Instance.Login("builder", "secret", ok => loggedIn = ok);
			Assert.True(EngineHost.RunUntil(() => loggedIn != null));
			Assert.True(loggedIn);
			Assert.Null(building.GetBlock(0, 0));

			BuildingLoader loader = tower.AddComponent<BuildingLoader>();
			loader.TowerSaveSlot = 1;
			loader.Load(building);

			Assert.True(loader.IsLoaded);
			Assert.Equal(saved, building.ToString());
			Assert.Equal(EBlockType.WOOD, building.GetBlock(1, 0).BlockType);
			Assert.Equal(0, loader.craftingCost);
			Assert.Empty(loader.missingBlocks);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J47_TheWeaponsTabMovesTheBuildTutorialOnAStep()
		{
			TabButtons tabs = null;
			UIButton weapons = null;
			EngineHost.Build(() =>
			{
				GameObject manager = new GameObject("TutorialManager");
				manager.AddComponent<TutorialManager>();
				GameObject panel = new GameObject("TutorialPanel");
				panel.transform.parent = manager.transform;
				panel.AddComponent<TutorialPanel>();
				EngineHost.Set(manager.GetComponent<TutorialManager>(), "panel", panel);

				GameObject bar = new GameObject("Tabs");
				bar.AddComponent<EventSystem>();
				List<UIButton> buttons = new List<UIButton>();
				foreach (string name in new[] { "WeaponsTab", "SupportTab", "SpecialTab", "BuildingTab" })
				{
					GameObject b = new GameObject(name);
					b.transform.parent = bar.transform;
					buttons.Add(b.AddComponent<UIButton>());
				}
				weapons = buttons[0];
				tabs = bar.AddComponent<TabButtons>();
				EngineHost.Set(tabs, "buttons", buttons);
				EngineHost.Set(tabs, "selectedButtonArt", new GameObject("Selected"));
				EngineHost.Set(tabs, "eventSystem", bar.GetComponent<EventSystem>());
				EngineHost.Set(tabs, "selectedButtonIndex", 3);
				tabs.tabGraphic = bar.AddComponent<UISprite>();
			});
			EngineHost.RunFrames(1);

			// As BuildScreen starts the build tutorial; its first two steps are read and tapped away.
			PlayerPrefs.SetInt("TutorialBuildStepFinished", 0);
			TutorialManager.Instance.ShowTutorial(1, "build");
			TutorialManager.Instance.Done();
			TutorialManager.Instance.Done();
			Assert.Equal(2, PlayerPrefs.GetInt("TutorialBuildStepFinished"));

			tabs.ButtonPress(weapons);

			Assert.Equal(3, PlayerPrefs.GetInt("TutorialBuildStepFinished"));
			Assert.Equal(0, tabs.SelectedButtonIndex);
			Assert.True(TutorialManager.Instance.tutorialSoCantPressAnything);
			Assert.True(TutorialManager.Instance.panel.activeSelf);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
