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
		}
	}
}
