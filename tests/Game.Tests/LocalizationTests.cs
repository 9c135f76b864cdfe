using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LocalizationTests : GameTest
	{
		[Fact]
		public void J43_LocalizedLabelShowsTheEnglishTextOfItsKey()
		{
			UILabel known = null;
			UILabel missing = null;
			EngineHost.Build(() =>
			{
				var a = new GameObject("LoadingLabel");
				known = a.AddComponent<UILabel>();
				EngineHost.Set(a.AddComponent<LocalizedLabel>(), "StringKey", "LOC_KEY_Loading");

				var b = new GameObject("MissingLabel");
				missing = b.AddComponent<UILabel>();
				missing.text = "LOC_KEY_NotInTheTable";
				EngineHost.Set(b.AddComponent<LocalizedLabel>(), "enteredTextIsKey", true);
			});
			EngineHost.RunFrames(1);

			Assert.Equal("English", Application.systemLanguage.ToString());
			Assert.Equal("en-US", LocalizationController.Instance().SelectedLanguage);
			Assert.Equal("Loading...", known.text);
			Assert.Equal("LOC_KEY_NotInTheTable", missing.text);
		}
	}
}
