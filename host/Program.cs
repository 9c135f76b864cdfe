// The example that does the engine's part: it registers the scenes of the start path, loads
// StartUp and runs the frame loop for a set simulated time, printing the log and each scene loaded.
// The one thing it does as the player is the first launch's click on the store notice's OK.
using System;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			float seconds = args.Length > 0 ? float.Parse(args[0]) : 60;
			Scenes.RegisterAll();
			EngineHost.SceneLoaded += name => Console.WriteLine("== scene " + name);
			EngineHost.LoadScene("StartUp");
			bool clicked = false;
			for (float t = 0; t < seconds && !EngineHost.QuitRequested; t += EngineHost.Step)
			{
				GameObject ok = GameObject.Find("LoginScreen/StoreNoticeWindow/OkButton");
				if (ok != null && !clicked) { clicked = true; UICamera.Click(ok, Vector2.zero); }
				EngineHost.Frame();
			}
			if (NGridBuilding.GridBuilding.PlayerBuilding != null)
				Console.WriteLine("== the player's tower: " + NGridBuilding.GridBuilding.PlayerBuilding);
			Console.WriteLine("== ran " + Time.time.ToString("F1") + " s, " + Time.frameCount + " frames; scene " + Application.loadedLevelName);
			return 0;
		}
	}
}
