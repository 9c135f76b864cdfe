using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AgoraGames.Hydra;
using NBuildScreen;
using NNetworkAccount;
using NorraRel;
using NPlayButton;
using UnityEngine;
using static Host.Scenes;
using Xunit;

namespace Game.Tests
{
	/// <summary>J22-J26, J28, J29, J32: a new player on the host's build screen uses the menus, shops and friends.</summary>
	public class SocialTests : GameTest
	{
		Transform root;
		MenuManager menu;
		string me;

		/// <summary>The start path as a new player takes it, up to the build screen.</summary>
		void OnBuild(int crystals = 0)
		{
			EngineHost.LoadScene("StartUp");
			bool clicked = false;
			Assert.True(EngineHost.RunUntil(() =>
			{
				GameObject ok = GameObject.Find("LoginScreen/StoreNoticeWindow/OkButton");
				if (ok != null && !clicked) { clicked = true; UICamera.Click(ok, Vector2.zero); }
				return Application.loadedLevelName == "Build";
			}, 60));
			EngineHost.RunSeconds(1);
			root = GameObject.Find("UI Root").transform;
			menu = BuildScreen.Instance.mManager;
			menu.playerCount = Add<UILabel>(menu.transform, "PlayersOnline");
			me = NetworkAccount.Instance.Username;
			if (crystals > 0)
			{
				NetworkAccount.Instance.AddCurrencey(crystals - NetworkAccount.Instance.GetCurrenceyBalance());
				Assert.True(EngineHost.RunUntil(() => NetworkAccount.Instance.GetCurrenceyBalance() == crystals));
			}
		}

		/// <summary>The side menu slid in, as its button opens it.</summary>
		void OpenMenu()
		{
			menu.gameObject.SetActive(true);
			menu.Show();
			EngineHost.RunSeconds(0.5f);
		}

		static void Click(GameObject button) { UICamera.Click(button, Vector2.zero); EngineHost.RunFrames(1); }

		static void Accept()
		{
			Assert.True(EngineHost.RunUntil(() => BBPopUpManager.Instance.controller.quickMessageWindow.activeInHierarchy));
			Click(BBPopUpManager.Instance.controller.acceptBtn);
			EngineHost.RunSeconds(1);
		}

		// ---- J22 ----

		[Fact]
		public void J22_crystals_win_back_the_items_lost_in_battle()
		{
			OnBuild(20);
			GameObject row = EngineHost.NewPrefab("ItemLostEntry");
			ItemLostObject lost = row.AddComponent<ItemLostObject>();
			lost.sprite = Add<UISprite>(row.transform, "Icon");
			lost.countLabel = Add<UILabel>(row.transform, "Count");
			ItemLostPanel panel = Child(root, "ItemLost", false).AddComponent<ItemLostPanel>();
			panel.itemPrefab = row;
			panel.scrollView = Add<UIScrollView>(panel.transform, "Scroll");
			panel.grid = Add<UIGrid>(panel.scrollView.transform, "Grid");
			panel.crystalCount = Add<UILabel>(panel.transform, "Cost");
			GameObject resurrect = Button(panel.transform, "Resurrect", panel, "Resurrect");
			// What the end of a battle leaves for the panel (nothing in the scripts fills it yet).
			GameDataManager data = GameDataManager.Instance();
			data.lostItemsInBattle = new Dictionary<string, int> { { "Brick", 3 }, { "Ballista", 1 } };
			data.itemsToResurrect = new Dictionary<PlaceableItems, int> { { PlaceableItems.Brick, 3 }, { PlaceableItems.Ballista, 1 } };
			data.costForResurrect = 15;

			panel.gameObject.SetActive(true);
			ItemLostObject[] rows = panel.grid.GetComponentsInChildren<ItemLostObject>();
			Assert.Equal(new[] { "Brick:3", "Ballista:1" }, rows.Select(r => r.sprite.spriteName + ":" + r.countLabel.text));
			Assert.Equal("15", panel.crystalCount.text);

			Click(resurrect);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "BuildLoader"));
			Assert.Equal("Build", GameDataManager.Instance().NextScene);
			Assert.Equal(5, NetworkAccount.Instance.GetCurrenceyBalance());
			Assert.Equal(3, NetworkAccount.Instance.GetCurrentQtyOfPlaceableItem(PlaceableItems.Brick));
			Assert.Equal(1, NetworkAccount.Instance.GetCurrentQtyOfPlaceableItem(PlaceableItems.Ballista));
			Assert.Empty(data.lostItemsInBattle);
			Assert.Equal(0, data.costForResurrect);
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- J23 ----

		BackgroundSelector shop;

		void BuildBackgroundShop()
		{
			GameObject cell = EngineHost.NewPrefab("BackgroundCell");
			BackgroundCellObject c = cell.AddComponent<BackgroundCellObject>();
			c.costLabel = Add<UILabel>(cell.transform, "Cost");
			c.titleLabel = Add<UILabel>(cell.transform, "Title");
			c.bgPreview = Add<UISprite>(cell.transform, "Preview");
			c.costSprite = Child(cell.transform, "CostIcon");
			c.equipped = Child(cell.transform, "Equipped", false);
			c.buyButton = Child(cell.transform, "Buy");
			c.equipButton = Child(cell.transform, "Equip", false);
			c.unequipButton = Child(cell.transform, "Unequip", false);
			shop = Child(root, "Backgrounds", false).AddComponent<BackgroundSelector>();
			shop.currencyLabel = Add<UILabel>(shop.transform, "Crystals");
			shop.scrollView = Add<UIScrollView>(shop.transform, "Scroll");
			shop.grid = Add<UIGrid>(shop.scrollView.transform, "Grid");
			shop.bgPreviewPrefab = cell;
			shop.previewPanel = Child(shop.transform, "PreviewPanel", false);
			shop.previewTexture = Add<UITexture>(shop.previewPanel.transform, "Texture");
		}

		static UITexture Background()
		{
			UITexture texture = null;
			EngineHost.Build(() =>
			{
				texture = new GameObject("Background").AddComponent<UITexture>();
				texture.gameObject.AddComponent<ChangeBackground>().thisTexture = texture;
			});
			EngineHost.RunFrames(1);
			return texture;
		}

		[Fact]
		public void J23_a_background_is_bought_equipped_and_shown_behind_the_screen()
		{
			Texture2D snow = new Texture2D(4, 4) { name = "bg_snow" };
			EngineHost.Build(() =>
			{
				AssetBundleManager bundles = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
				bundles.AssetsDownloaded = true;
				bundles.assets["bg_snow"] = snow;
			});
			string[] names = AssetBundlingConstants.assetBundleNames;
			AssetBundlingConstants.assetBundleNames = new[] { "bg_forest", "bg_snow" };
			try
			{
				OnBuild(15);
				BuildBackgroundShop();
				shop.gameObject.SetActive(true);
				EngineHost.RunFrames(1);
				BackgroundCellObject[] cells = shop.grid.GetComponentsInChildren<BackgroundCellObject>();
				Assert.Equal(new[] { "bg_forest", "bg_snow" }, cells.Select(c => c.titleLabel.text));
				Assert.Equal("10", cells[1].costLabel.text);
				Assert.Equal("15", shop.currencyLabel.text);

				cells[1].BuyPressed();
				Assert.True(EngineHost.RunUntil(() => cells[1].equipButton.activeSelf));
				Assert.False(cells[1].buyButton.activeSelf);
				Assert.Equal("5", shop.currencyLabel.text);
				cells[0].BuyPressed();
				EngineHost.RunSeconds(1);
				Assert.True(cells[0].buyButton.activeSelf);
				Assert.Equal(5, NetworkAccount.Instance.GetCurrenceyBalance());

				cells[0].EquipPressed();
				cells[1].EquipPressed();
				Assert.True(cells[1].equipped.activeSelf && cells[1].unequipButton.activeSelf);
				Assert.False(cells[0].equipped.activeSelf);
				cells[1].PreviewPressed();
				Assert.Same(snow, shop.previewTexture.mainTexture);
				Assert.True(shop.previewPanel.activeSelf);
				Assert.Same(snow, Background().mainTexture);

				cells[1].UnequipPressed();
				Assert.False(cells[1].equipped.activeSelf);
				Assert.Null(Background().mainTexture);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				AssetBundlingConstants.assetBundleNames = names;
			}
		}

		// ---- J24 ----

		[Fact]
		public void J24_a_trophy_title_chosen_from_the_list_sets_the_title_and_avatar()
		{
			OnBuild();
			EngineHost.Build(() => new GameObject("TrophyManager").AddComponent<TrophyManager>());
			EngineHost.RunFrames(1);
			Trophy trophy = TrophyManager.achievements[1];
			PlayerPrefs.SetString("UnlockedTitles", "Recruit,X,,Veteran," + trophy.Name);

			GameObject row = EngineHost.NewPrefab("TitleRow");
			TitleObject title = row.AddComponent<TitleObject>();
			title.label = Add<UILabel>(row.transform, "Label");
			title.bg = Child(row.transform, "Background");
			TitleSelectController select = null;
			EngineHost.Build(() =>
			{
				select = Child(root, "Titles").AddComponent<TitleSelectController>();
				select.titleObjectPrefab = row;
				select.scrollView = Add<UIScrollView>(select.transform, "Scroll");
				select.grid = Add<UIGrid>(select.scrollView.transform, "Grid");
				select.panelShow = Child(select.transform, "Dropdown");
				select.arrowButton = Add<UISprite>(select.transform, "Arrow");
				select.titleLabel = Add<UILabel>(select.transform, "Title");
				select.avatar = Add<UISprite>(select.transform, "Avatar");
			});
			EngineHost.RunFrames(1);
			Assert.Equal("Recruit", select.titleLabel.text);
			Assert.False(select.panelShow.activeSelf);

			select.ArrowButtonPressed();
			TitleObject[] rows = select.grid.GetComponentsInChildren<TitleObject>(true);
			Assert.Equal(new[] { "Recruit", "Veteran", trophy.Name }, rows.Select(r => r.label.text));
			Assert.Equal(new[] { true, true, false }, rows.Select(r => r.bg.activeSelf));

			rows[2].Pressed();
			Assert.Equal(trophy.Name, select.titleLabel.text);
			Assert.Equal(trophy.spriteName, select.avatar.spriteName);
			Assert.False(select.panelShow.activeSelf);

			rows[1].Pressed();
			Assert.Equal("Veteran", PlayerPrefs.GetString("PlayerTitle"));
			Assert.Equal(trophy.spriteName, PlayerPrefs.GetString("PlayerAvatar"));
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
