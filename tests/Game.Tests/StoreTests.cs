using NNetworkAccount;
using TelraNex;
using UnityEngine;
using static Host.Scenes;
using Xunit;

namespace Game.Tests
{
	/// <summary>J21: buying crystals in the store. The store answers unpaid unless the test lets a purchase through.</summary>
	public class StoreTests : GameTest
	{
		[Fact]
		public void J21_RefusedPurchaseKeepsCrystalsAndAllowedOneAddsThem()
		{
			GameObject cell = EngineHost.NewPrefab("StoreCell");
			cell.AddComponent<UISprite>();
			StoreCellController cellController = cell.AddComponent<StoreCellController>();
			cellController.itemSprite = Add<UISprite>(cell.transform, "Icon");
			cellController.itemTitleLabel = Add<UILabel>(cell.transform, "Title");
			cellController.itemMarketingLabel = Add<UILabel>(cell.transform, "Marketing");
			cellController.priceLabel = Add<UILabel>(cell.transform, "Price");

			NetworkAccount account = null;
			GameObject grid = null;
			EngineHost.Build(() =>
			{
				new GameObject("GameDataManager").AddComponent<GameDataManager>();
				account = new GameObject("User").AddComponent<NetworkAccount>();
				var go = new GameObject("Store");
				FFIAPManager store = go.AddComponent<FFIAPManager>();
				store.grid = grid = Child(go.transform, "Grid", false);
				store.storeItemPrefab = cell;
				store.clickCatcher = Child(go.transform, "ClickCatcher", false);
				store.storeWindow = Child(go.transform, "Window", false);
				store.currencyBalanceLabel = Add<UILabel>(go.transform, "Balance");
				store.workingPanel = Child(go.transform, "Working", false);
				store.workingLabel = Add<UILabel>(go.transform, "WorkingLabel");
			});
			bool loggedIn = false;
			account.CreateAccount("buyer", "secret", ok => loggedIn = ok);
			Assert.True(EngineHost.RunUntil(() => loggedIn));
			Assert.True(EngineHost.RunUntil(() => GarlarelInAppLib.Instance.productInventory.Count() == 5));

			FFIAPManager.Instance.ShowStore();
			EngineHost.RunSeconds(0.5f);
			// The packs of the shipped inventory (Resources unibillInventory), in its order.
			Assert.Equal(5, grid.GetComponentsInChildren<StoreCellController>().Length);
			StoreCellController item = grid.GetComponentInChildren<StoreCellController>();
			Assert.Equal("Crystal Handful", item.itemTitleLabel.text);
			Assert.Equal("$0.99", item.priceLabel.text);
			int before = account.GetCurrenceyBalance();

			item.BuyButtonPressed();
			EngineHost.RunSeconds(6);
			Assert.Equal(before, account.GetCurrenceyBalance());

			Unibiller.AllowNextPurchase();
			item.BuyButtonPressed();
			Assert.True(EngineHost.RunUntil(() => account.GetCurrenceyBalance() == before + 100));
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
