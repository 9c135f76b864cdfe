/*
 * Drives the Wins and crafting trophies through TrophyManager and NetworkAccount, then opens the
 * trophy window. Wins are fed in steps of 1 and 9, and two Stone items are crafted and collected.
 * Each step checks unlock state, progress fractions or the AchievementPoints total the panel
 * shows.
 */
using System.Collections.Generic;
using NNetworkAccount;
using NorraRel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>J27: a trophy's progress reaches its count, it unlocks, its popup shows and the trophy window counts it.</summary>
	public class TrophyTests : GameTest
	{
		[Fact]
		public void J27_WinsFillTheTrophyUntilItUnlocks()
		{
			PlayerPrefs.SetInt("TutorialBuildDone", 1);
			StartToBuild();
			NetworkAccount account = NetworkAccount.Instance;

			// One win unlocks achievements[0] and leaves achievements[1] at 0.1, so its target is
			// 10 wins.
			TrophyManager.UpdateProgress(TrophyManager.TrophyType.Wins, 1);
			Assert.True(TrophyManager.achievements[0].Unlocked);
			Assert.Equal(0.1f, TrophyManager.achievements[1].currentProgress);
			Assert.False(TrophyManager.achievements[1].Unlocked);
			EngineHost.RunSeconds(5);

			// The earlier 1 plus 9 makes 10 wins, which reaches achievements[1]'s target but not
			// achievements[2]'s.
			TrophyManager.UpdateProgress(TrophyManager.TrophyType.Wins, 9);
			Assert.True(TrophyManager.achievements[1].Unlocked);
			Assert.False(TrophyManager.achievements[2].Unlocked);
			Assert.Equal(TrophyManager.achievements[1].Name, BBPopUpManager.Instance.controller.trophyLabel.text);
			Assert.Equal(TrophyManager.achievements[0].Points + TrophyManager.achievements[1].Points, PlayerPrefs.GetInt("AchievementPoints"));

			// Collected crafted items count toward the crafting trophies; each item type once toward CraftEachTrophy.
			bool ready = false;
			// The callbacks are chained so the slot exists before the 10 stone arrive, and ready
			// turns true only after both.
			account.AddCraftingSlot(() => account.AddBlukCraftingResources(new Dictionary<CraftingResources, int> { { CraftingResources.Stone, 10 } }, () => ready = true));
			Assert.True(EngineHost.RunUntil(() => ready));
			for(int craft = 0; craft < 2; craft++)
			{
				bool collected = false;
				// CraftItem's callback collects the first crafting slot straight away.
				account.CraftItem(PlaceableItems.Stone, () => account.ProccessCraftingSlots(account.GetCurrentCraftingSlots()[0], () => collected = true, true));
				Assert.True(EngineHost.RunUntil(() => collected));
			}
			Assert.Equal(20, PlayerPrefs.GetInt("CraftTrophy"));
			Assert.True(TrophyManager.achievements[11].Unlocked);
			// Both crafts were Stone, which counts once, so achievements[25] stands at 0.1.
			Assert.Equal(0.1f, TrophyManager.achievements[25].currentProgress);

			OpenMenu();
			MenuButton("Trophy");
			AchievementPanel panel = Object.FindObjectOfType<AchievementPanel>();
			Assert.Equal(PlayerPrefs.GetInt("AchievementPoints").ToString(), panel.pointsLabel.text);
			// The panel grid holds one child per trophy.
			Assert.Equal(TrophyManager.achievements.Count, panel.grid.transform.childCount);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
