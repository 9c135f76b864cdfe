using System;
using System.IO;
using AgoraGames.Hydra;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Each test starts the engine afresh, on a new data folder, with the host's scenes.</summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

		protected GameTest()
		{
			EngineHost.Reset(DataFolder);
			Host.Scenes.RegisterAll();
			// A static of the game's that a new process starts without.
			MenuManager.otherMenuOpen = false;
		}

		/// <summary>Starts the game as the host does and runs to the build screen: a saved login
		/// (made here when a user is named) logs in, none makes a guest after the store notice.</summary>
		protected static void StartToBuild(string user = null)
		{
			StartGame(user);
			ToBuild();
		}

		protected static void StartGame(string user)
		{
			if(user != null)
			{
				HydraServer.AddPlayer(user, "secret");
				HydraServer.SetOnline(user, false);
				PlayerPrefs.SetInt("FirstLaunchCheck", 1);
				PlayerPrefs.SetString("SavedUsername", user);
				PlayerPrefs.SetString("SavedPassword", "secret");
			}
			EngineHost.LoadScene("StartUp");
		}

		protected static void ToBuild(float settle = 2)
		{
			bool clicked = false;
			Assert.True(EngineHost.RunUntil(() =>
			{
				GameObject ok = GameObject.Find("LoginScreen/StoreNoticeWindow/OkButton");
				if(ok != null && ok.transform.parent.gameObject.activeSelf && !clicked)
				{
					clicked = true;
					UICamera.Click(ok, Vector2.zero);
				}
				return Application.loadedLevelName == "Build";
			}, 20));
			EngineHost.RunSeconds(settle);
		}

		/// <summary>A tap on the object at a path.</summary>
		protected static void Click(string path)
		{
			UICamera.Click(GameObject.Find(path), Vector2.zero);
		}

		/// <summary>Opens the build screen's side menu with its back button and waits for it to slide in.</summary>
		protected static MenuManager OpenMenu()
		{
			Click("BuildScreenUIRoot/Back");
			EngineHost.RunSeconds(0.5f);
			return MenuManager.instance;
		}

		/// <summary>A button of the open side menu, by name (Crafting, Friends, Leaderboard, Store, Codex, Trophy, Settings, HelpShift).</summary>
		protected static void MenuButton(string name)
		{
			Click("BuildScreenUIRoot/Menu/MainPanel/" + name);
		}

		/// <summary>A new run of the player on the same data folder.</summary>
		protected void Restart()
		{
			EngineHost.Reset(DataFolder);
			Host.Scenes.RegisterAll();
		}

		public void Dispose()
		{
			EngineHost.Reset();
			try { Directory.Delete(DataFolder, true); } catch (IOException) { }
		}
	}
}
