// Stand-in for the Unity engine: Social and the local user of UnityEngine.SocialPlatforms. There is
// no game service here, so sign-in fails.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string userName { get; }
		string id { get; }
		void Authenticate(Action<bool> callback);
	}

	class LocalUser : ILocalUser
	{
		public string userName { get { return ""; } }
		public string id { get { return "0"; } }

		public void Authenticate(Action<bool> callback)
		{
			Debug.Log("[Social] Authenticate: not signed in");
			EngineHost.Post(() => callback(false));
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static readonly ILocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }
	}
}
