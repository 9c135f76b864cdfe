using System.Collections.Generic;
using NNetworkAccount;
using NorraRel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>J27: a trophy's progress reaches its count, it unlocks and its popup shows.</summary>
	public class TrophyTests : GameTest
	{
		[Fact]
		public void J27_WinsFillTheTrophyUntilItUnlocks()
		{
			NetworkAccount account = null;
			EngineHost.Build(() =>
			{
				account = new GameObject("User").AddComponent<NetworkAccount>();
				new GameObject("TrophyManager").AddComponent<TrophyManager>();
				new GameObject("GameManagers").AddComponent<GameDataManager>();
			});
			bool loggedIn = false;
			account.CreateAccount("winner", "secret", ok => loggedIn = ok);
			Assert.True(EngineHost.RunUntil(() => loggedIn));

			TrophyManager.UpdateProgress(TrophyManager.TrophyType.Wins, 1);
			Assert.True(TrophyManager.achievements[0].Unlocked);
			Assert.Equal(0.1f, TrophyManager.achievements[1].currentProgress);
			Assert.False(TrophyManager.achievements[1].Unlocked);
			EngineHost.RunSeconds(5);

			TrophyManager.UpdateProgress(TrophyManager.TrophyType.Wins, 9);
			Assert.True(TrophyManager.achievements[1].Unlocked);
			Assert.False(TrophyManager.achievements[2].Unlocked);
			Assert.Equal(TrophyManager.achievements[1].Name, BBPopUpManager.Instance.controller.trophyLabel.text);
			Assert.Equal(TrophyManager.achievements[0].Points + TrophyManager.achievements[1].Points, PlayerPrefs.GetInt("AchievementPoints"));

			// Collected crafted items count toward the crafting trophies; each item type once toward CraftEachTrophy.
			bool ready = false;
			account.AddCraftingSlot(() => account.AddBlukCraftingResources(new Dictionary<CraftingResources, int> { { CraftingResources.Stone, 10 } }, () => ready = true));
			Assert.True(EngineHost.RunUntil(() => ready));
			for(int craft = 0; craft < 2; craft++)
			{
				bool collected = false;
				account.CraftItem(PlaceableItems.Stone, () => account.ProccessCraftingSlots(account.GetCurrentCraftingSlots()[0], () => collected = true, true));
				Assert.True(EngineHost.RunUntil(() => collected));
			}
			Assert.Equal(20, PlayerPrefs.GetInt("CraftTrophy"));
			Assert.True(TrophyManager.achievements[11].Unlocked);
			Assert.Equal(0.1f, TrophyManager.achievements[25].currentProgress);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
