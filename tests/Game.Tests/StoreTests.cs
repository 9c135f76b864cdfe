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
		// The store lists only the ids that start with the game's product filter.
		static readonly string UnibillInventory = "{\"items\":[{\"id\":\"" + TelraNex.Config.GarlarelConfig.ProductFilterString + "crystals500.pack\",\"name\":\"Crystal Pile\",\"description\":\"500|A pile of crystals\",\"price\":\"$4.99\"}]}";

		[Fact]
		public void J21_RefusedPurchaseKeepsCrystalsAndAllowedOneAddsThem()
		{
			EngineHost.RegisterPrefab("unibillInventory", new TextAsset(UnibillInventory));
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
