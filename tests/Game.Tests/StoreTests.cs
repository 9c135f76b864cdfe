using NNetworkAccount;
using TelraNex;
using UnityEngine;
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
			PlayerPrefs.SetInt("TutorialBuildDone", 1);
			StartToBuild();
			NetworkAccount account = NetworkAccount.Instance;
			Assert.True(EngineHost.RunUntil(() => GarlarelInAppLib.Instance.productInventory.Count() == 1));

			Click("BuildScreenUIRoot/StoreButton");
			EngineHost.RunSeconds(0.5f);
			StoreCellController item = GameObject.Find("Store/StoreWindow/Grid").GetComponentInChildren<StoreCellController>();
			Assert.Equal("Crystal Pile", item.itemTitleLabel.text);
			int before = account.GetCurrenceyBalance();

			UICamera.Click(item.transform.Find("Buy").gameObject, Vector2.zero);
			EngineHost.RunSeconds(6);
			Assert.Equal(before, account.GetCurrenceyBalance());

			Unibiller.AllowNextPurchase();
			UICamera.Click(item.transform.Find("Buy").gameObject, Vector2.zero);
			Assert.True(EngineHost.RunUntil(() => account.GetCurrenceyBalance() == before + 500));
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
