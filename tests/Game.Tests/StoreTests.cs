using NNetworkAccount;
using TelraNex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>J21: buying crystals in the store. The store answers unpaid unless the test lets a purchase through.</summary>
	public class StoreTests : GameTest
	{
		const string UnibillInventory = "{\"items\":[{\"id\":\"com.bluboxgames.crystals500.pack\",\"name\":\"Crystal Pile\",\"description\":\"500|A pile of crystals\",\"price\":\"$4.99\"}]}";

		static GameObject Child(GameObject parent, string name, bool active = true)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			go.SetActive(active);
			return go;
		}

		static UILabel Label(GameObject parent, string name)
		{
			return Child(parent, name).AddComponent<UILabel>();
		}

		[Fact]
		public void RefusedPurchaseKeepsCrystalsAndAllowedOneAddsThem()
		{
			EngineHost.RegisterPrefab("unibillInventory", new TextAsset(UnibillInventory));
			GameObject cell = EngineHost.NewPrefab("StoreCell");
			cell.AddComponent<UISprite>();
			StoreCellController cellController = cell.AddComponent<StoreCellController>();
			EngineHost.Set(cellController, "itemSprite", Child(cell, "Icon").AddComponent<UISprite>());
			EngineHost.Set(cellController, "itemTitleLabel", Label(cell, "Title"));
			EngineHost.Set(cellController, "itemMarketingLabel", Label(cell, "Marketing"));
			EngineHost.Set(cellController, "priceLabel", Label(cell, "Price"));

			NetworkAccount account = null;
			GameObject grid = null;
			EngineHost.Build(() =>
			{
				new GameObject("GameDataManager").AddComponent<GameDataManager>();
				account = new GameObject("User").AddComponent<NetworkAccount>();
				var go = new GameObject("Store");
				FFIAPManager store = go.AddComponent<FFIAPManager>();
				grid = Child(go, "Grid", false);
				EngineHost.Set(store, "grid", grid);
				EngineHost.Set(store, "storeItemPrefab", cell);
				EngineHost.Set(store, "clickCatcher", Child(go, "ClickCatcher", false));
				EngineHost.Set(store, "storeWindow", Child(go, "Window", false));
				EngineHost.Set(store, "currencyBalanceLabel", Label(go, "Balance"));
				EngineHost.Set(store, "workingPanel", Child(go, "Working", false));
				EngineHost.Set(store, "workingLabel", Label(go, "WorkingLabel"));
			});
			bool loggedIn = false;
			account.CreateAccount("buyer", "secret", ok => loggedIn = ok);
			Assert.True(EngineHost.RunUntil(() => loggedIn));
			Assert.True(EngineHost.RunUntil(() => GarlarelInAppLib.Instance.productInventory.Count() == 1));

			FFIAPManager.Instance.ShowStore();
			EngineHost.RunSeconds(0.5f);
			StoreCellController item = grid.GetComponentInChildren<StoreCellController>();
			Assert.Equal("Crystal Pile", item.itemTitleLabel.text);
			int before = account.GetCurrenceyBalance();

			item.BuyButtonPressed();
			EngineHost.RunSeconds(6);
			Assert.Equal(before, account.GetCurrenceyBalance());

			Unibiller.AllowNextPurchase();
			item.BuyButtonPressed();
			Assert.True(EngineHost.RunUntil(() => account.GetCurrenceyBalance() == before + 500));
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
