using System.Reflection;
using NNetworkAccount;
using NorraRel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>J27: a trophy's progress reaches its count, it unlocks and its popup shows.</summary>
	public class TrophyTests : GameTest
	{
		static string Trophy(int id, int count)
		{
			return "{\"id\":" + id + ",\"name\":\"Winner " + id + "\",\"desc\":\"Win <AMOUNT> matches\",\"spriteName\":\"trophy_wins\",\"type\":\"Wins\","
				+ "\"points\":10,\"countNeeded\":" + count + ",\"playerPref\":\"WinsTrophy\",\"level\":" + id + "}";
		}

		/// <summary>The popup prefab that BBPopUpManager loads: every window, label and sprite of its controller.</summary>
		static GameObject PopupPrefab()
		{
			GameObject root = EngineHost.NewPrefab("PersistentRoot");
			var go = new GameObject("PopUps");
			go.transform.SetParent(root.transform, false);
			BBPopUpUIController controller = go.AddComponent<BBPopUpUIController>();
			foreach (FieldInfo f in typeof(BBPopUpUIController).GetFields())
			{
				var child = new GameObject(f.Name);
				child.transform.SetParent(go.transform, false);
				if (f.FieldType == typeof(GameObject)) f.SetValue(controller, child);
				else if (f.FieldType == typeof(UILabel) || f.FieldType == typeof(UISprite)) f.SetValue(controller, child.AddComponent(f.FieldType));
				else if (f.FieldType == typeof(UISprite[])) f.SetValue(controller, new UISprite[0]);
			}
			return root;
		}

		[Fact]
		public void WinsFillTheTrophyUntilItUnlocks()
		{
			string trophies = "{\"data\":{\"trophies\":[" + Trophy(0, 1) + "," + Trophy(1, 2) + "," + Trophy(2, 5) + "," + Trophy(3, 10) + "," + Trophy(4, 25) + "]}}";
			EngineHost.RegisterPrefab("Data/trophies", new TextAsset(trophies));
			EngineHost.RegisterPrefab("Prefabs/UI/PersistentRoot", PopupPrefab());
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
			Assert.Equal(0.5f, TrophyManager.achievements[1].currentProgress);
			Assert.False(TrophyManager.achievements[1].Unlocked);
			EngineHost.RunSeconds(5);

			TrophyManager.UpdateProgress(TrophyManager.TrophyType.Wins, 1);
			Assert.True(TrophyManager.achievements[1].Unlocked);
			Assert.False(TrophyManager.achievements[2].Unlocked);
			Assert.Equal("Winner 1", BBPopUpManager.Instance.controller.trophyLabel.text);
			Assert.Equal(20, PlayerPrefs.GetInt("AchievementPoints"));
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
