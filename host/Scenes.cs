// The scenes of the start path as the engine would load them: the objects whose scripts each
// scene runs, with the references those scripts read. The tests build their objects through the
// same registrations.
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		public static void RegisterAll()
		{
			EngineHost.RegisterScene("StartUp", StartUp);
		}

		public static void StartUp()
		{
		}
	}
}
