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
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
