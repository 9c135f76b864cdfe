/*
 * Starts the game from the StartUp scene with RecoveryMode set and waits for Login. It then checks
 * that RecoveryMode was removed and that a non-empty ID is stored and survives a restart.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests : GameTest
	{
		[Fact]
		public void J1_StartKeepsADeviceIdAndLoadsLogin()
		{
			PlayerPrefs.SetString("RecoveryMode", "1");
			EngineHost.LoadScene("StartUp");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login", 5));
			Assert.False(PlayerPrefs.HasKey("RecoveryMode"));
			string id = PlayerPrefs.GetString("ID");
			Assert.NotEmpty(id);

			Restart();
			EngineHost.LoadScene("StartUp");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login", 5));
			Assert.Equal(id, PlayerPrefs.GetString("ID"));
		}
	}
}
