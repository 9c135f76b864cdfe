// Stand-in for the Google Play Games plug-in: PlayGamesPlatform. Nobody is signed in here, so each
// report answers false.
using System;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
					instance = new PlayGamesPlatform();
				return instance;
			}
		}

		public static void Activate()
		{
			Debug.Log("[PlayGames] Activate");
		}

		public void ReportProgress(string achievementId, double progress, Action<bool> callback)
		{
			Debug.Log("[PlayGames] ReportProgress " + achievementId + " " + progress + ": not signed in");
			Answer(callback);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("[PlayGames] ReportScore " + board + " " + score + ": not signed in");
			Answer(callback);
		}

		/// <summary>
		/// Always answers false, through EngineHost.Post; the real plug-in submits to Google Play
		/// and answers whether that succeeded.
		/// </summary>
		static void Answer(Action<bool> callback)
		{
			if (callback != null)
				EngineHost.Post(() => callback(false));
		}
	}
}
