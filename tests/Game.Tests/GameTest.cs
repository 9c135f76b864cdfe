using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using AgoraGames.Hydra;
using NEventSystem;
using NGridBuilding;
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

		/// <summary>A tower string of the cells given (x, y, block type id) and disguise 0.</summary>
		protected static string Tower(params int[] cells) { return Host.Scenes.Layout(cells); }

		/// <summary>The start path of a player past the build and craft tutorials to the build screen,
		/// the tower set there, then Play and the play popup's button (the first play, in the play
		/// tutorial, goes straight to practice), up to the battle scene.</summary>
		protected static void ToBattle(string tower, string button = "Practice", string user = null)
		{
			PlayerPrefs.SetInt("TutorialBuildDone", 1);
			PlayerPrefs.SetInt("TutorialCraftLoadStepDone", 1);
			PlayerPrefs.SetInt("ReloadPractice", 2);
			StartToBuild(user);
			GridBuilding.PlayerBuilding.FromString(tower, false);
			Click("BuildScreenUIRoot/Play");
			if (GameObject.Find("BuildScreenUIRoot/PlayPopup") != null) Click("BuildScreenUIRoot/PlayPopup/" + button);
			string scene = button == "Practice" ? "Practice" : "Play";
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == scene, 10));
		}

		/// <summary>Another player's message as that player's NetworkMatch relays it.</summary>
		protected static byte[] Relayed(string user, EventMessage message, int order)
		{
			message.Username = user;
			message.NetworkOrder = order;
			var stream = new MemoryStream();
			new BinaryFormatter().Serialize(stream, message);
			return stream.ToArray();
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
