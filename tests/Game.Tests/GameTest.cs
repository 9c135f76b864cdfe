using System;
using System.IO;
using UnityEngine;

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
