// The scenes of the start path as the engine would load them: the objects whose scripts each
// scene runs, with the references those scripts read. The tests build their objects through the
// same registrations.
using NBuildVersion;
using NNetworkAccount;
using NSceneLoader;
using NUtilities;
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		public static void RegisterAll()
		{
			EngineHost.RegisterScene("StartUp", StartUp);
		}

		/// <summary>The first scene: the managers that live through every scene, and the loader.</summary>
		public static void StartUp()
		{
			var global = new GameObject("GlobalData");
			global.AddComponent<Persistent>();
			BuildVersion version = global.AddComponent<BuildVersion>();
			EngineHost.Set(version, "majorVersion", 1);
			EngineHost.Set(version, "buildDate", "2026-12-14");

			var managers = new GameObject("GameManagers");
			managers.AddComponent<Persistent>();
			managers.AddComponent<SceneLoader>();
			managers.AddComponent<GameDataManager>();

			var user = new GameObject("User");
			user.AddComponent<Persistent>();
			user.AddComponent<NetworkAccount>();

			new GameObject("StartUpLoader").AddComponent<StartUpLoader>();
		}
	}
}
