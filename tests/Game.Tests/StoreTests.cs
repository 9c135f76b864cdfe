using NNetworkAccount;
using TelraNex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>J21: buying crystals in the store. The store answers unpaid unless the test lets a purchase through.</summary>
	public class StoreTests : GameTest
	{
		[Fact]
		public void J21_RefusedPurchaseKeepsCrystalsAndAllowedOneAddsThem()
		{
			PlayerPrefs.SetInt("TutorialBuildDone", 1);
			StartToBuild();
			NetworkAccount account = NetworkAccount.Instance;
			Assert.True(EngineHost.RunUntil(() => GarlarelInAppLib.Instance.productInventory.Count() == 5));

			Click("BuildScreenUIRoot/StoreButton");
			EngineHost.RunSeconds(0.5f);
			// The packs of the shipped inventory (Resources unibillInventory), in its order.
			GameObject grid = GameObject.Find("Store/StoreWindow/Grid");
			Assert.Equal(5, grid.GetComponentsInChildren<StoreCellController>().Length);
			StoreCellController item = grid.GetComponentInChildren<StoreCellController>();
			Assert.Equal("Crystal Handful", item.itemTitleLabel.text);
			Assert.Equal("$0.99", item.priceLabel.text);
			int before = account.GetCurrenceyBalance();

			UICamera.Click(item.transform.Find("Buy").gameObject, Vector2.zero);
			EngineHost.RunSeconds(6);
			Assert.Equal(before, account.GetCurrenceyBalance());

			Unibiller.AllowNextPurchase();
			UICamera.Click(item.transform.Find("Buy").gameObject, Vector2.zero);
			Assert.True(EngineHost.RunUntil(() => account.GetCurrenceyBalance() == before + 100));
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
