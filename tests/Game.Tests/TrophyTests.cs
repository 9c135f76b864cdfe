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

			TrophyManager.UpdateProgress(TrophyManager.TrophyType.Wins, 1);
			Assert.True(TrophyManager.achievements[0].Unlocked);
			Assert.Equal(0.1f, TrophyManager.achievements[1].currentProgress);
			Assert.False(TrophyManager.achievements[1].Unlocked);
			EngineHost.RunSeconds(5);

			TrophyManager.UpdateProgress(TrophyManager.TrophyType.Wins, 9);
			Assert.True(TrophyManager.achievements[1].Unlocked);
			Assert.False(TrophyManager.achievements[2].Unlocked);
			Assert.Equal(TrophyManager.achievements[1].Name, BBPopUpManager.Instance.controller.trophyLabel.text);
			int points = TrophyManager.achievements[0].Points + TrophyManager.achievements[1].Points;
			Assert.Equal(points, PlayerPrefs.GetInt("AchievementPoints"));

			OpenMenu();
			MenuButton("Trophy");
			AchievementPanel panel = Object.FindObjectOfType<AchievementPanel>();
			Assert.Equal(points.ToString(), panel.pointsLabel.text);
			Assert.Equal(TrophyManager.achievements.Count, panel.grid.transform.childCount);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
