/*
 * Loads the start-up scene and waits for the login screen. It then checks that an English system
 * language selects en-US, that the status label shows its English text, that a key missing from
 * the table comes back unchanged, and that a sound request starts its clip on an audio source.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LocalizationTests : GameTest
	{
		[Fact]
		public void J43_LocalizedLabelShowsTheEnglishTextOfItsKey()
		{
			EngineHost.LoadScene("StartUp");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login", 5));
			EngineHost.RunFrames(1);

			Assert.Equal("English", Application.systemLanguage.ToString());
			Assert.Equal("en-US", LocalizationController.Instance().SelectedLanguage);
			Assert.Equal("Connecting...", GameObject.Find("LoginScreen/Status").GetComponent<UILabel>().text);
			Assert.Equal("LOC_KEY_NotInTheTable", LocalizationController.Instance().LocalizedString("LOC_KEY_NotInTheTable"));

			// A sound effect plays its clip.
			CSSoundManager.Instance.playSound(CSSoundManager.Sounds.CATAPULT_FIRE);
			Assert.Contains(SoundManager.Instance.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "catapult_fire_var_3");
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
