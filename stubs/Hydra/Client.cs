// Stand-in for the AgoraGames Hydra SDK: the client object, requests and commands (the server is in HydraServer.cs).
using System;
using System.Collections.Generic;
using AgoraGames.Hydra.Models;
using AgoraGames.Hydra.Services;

namespace AgoraGames.Hydra
{
	public enum ErrorCode { None, InvalidCredentials, NotFound, AlreadyExists, NotLoggedIn, InvalidArgument }

	public class Request
	{
		string error;
		ErrorCode code;

		internal Request(string error = null, ErrorCode code = ErrorCode.None)
		{
			this.error = error;
			this.code = code;
		}

		public bool HasError() { return error != null; }
		public string ErrorMessage { get { return error; } }
		public bool IsHydraError { get { return code != ErrorCode.None; } }
		public ErrorCode HydraErrorCode
		{
			get
			{
				if (!IsHydraError) throw new InvalidOperationException("not a service error");
				return code;
			}
		}

		internal static Request Ok() { return new Request(); }
		internal static Request Fail(string error, ErrorCode code) { return new Request(error, code); }
	}

	// Edits of stored values under dotted keys ("data.deviceID"), applied in order by the server.
	public class Commands
	{
		internal readonly List<KeyValuePair<string, object>> sets = new List<KeyValuePair<string, object>>();
		internal readonly List<KeyValuePair<string, double>> increments = new List<KeyValuePair<string, double>>();

		public Commands SetValue(string key, object value) { sets.Add(new KeyValuePair<string, object>(key, value)); return this; }
		public Commands IncrementValue(string key, double amount) { increments.Add(new KeyValuePair<string, double>(key, amount)); return this; }
	}

	public class FacebookAuth
	{
		public string AccessToken;
		public FacebookAuth(string accessToken) { AccessToken = accessToken; }
	}

	public class RealtimePlayer
	{
		public string Id;
		public Identity Identity;
	}

	public class Client
	{
		public delegate void HydraRequestHandler(Request request);

		static Client instance;
		public static Client Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new Client();
				}
				return instance;
			}
		}

		// A session whose process is gone ends (a restart, EngineHost.Reset, does the same).
		static Client()
		{
			UnityEngine.EngineHost.Resetting += () => { Drop(); HydraServer.Forget(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => Drop();
		}

		static void Drop()
		{
			if (instance != null) instance.EndSessionNow();
			instance = null;
		}

		public bool IsInitialized { get { return true; } }
		public Account MyAccount { get; internal set; }
		public Profile MyProfile { get; internal set; }

		public readonly AccountsService Account = new AccountsService();
		public readonly ProfilesService Profile = new ProfilesService();
		public readonly LeaderboardsService Leaderboards = new LeaderboardsService();
		public readonly FriendsService Friends = new FriendsService();
		public readonly BroadcastNotificationsService BroadcastNotifications = new BroadcastNotificationsService();
		public readonly MatchesService Match = new MatchesService();
		public readonly MatchMakingService MatchMaking = new MatchMakingService();

		internal string SessionId;

		/// <summary>
		/// Checks the name, in any case, and the password against the accounts in HydraServer's
		/// local store, answering after HydraServer.Latency seconds; the real SDK sends them to the
		/// Hydra service.
		/// </summary>
		public void Login(string username, string password, HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				AccountRecord a = HydraServer.FindByName(username);
				if (a == null || a.Password != password)
				{
					return Request.Fail("Invalid username or password", ErrorCode.InvalidCredentials);
				}
				StartSession(a);
				return Request.Ok();
			}, handler);
		}

		// Logs in with the code that RecoverAccount gave to the account's e-mail.
		public void LoginRecovery(string email, string code, HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				AccountRecord a = HydraServer.FindByEmail(email);
				if (a == null || string.IsNullOrEmpty(code) || a.RecoveryCode != code)
				{
					return Request.Fail("Invalid recovery code", ErrorCode.InvalidCredentials);
				}
				a.RecoveryCode = null;
				StartSession(a);
				return Request.Ok();
			}, handler);
		}

		void StartSession(AccountRecord a)
		{
			EndSessionNow();
			SessionId = HydraServer.NewId();
			a.Sessions.Add(SessionId);
			HydraServer.Save();
			MyAccount = new Account(a);
			MyProfile = new Profile(a);
			UnityEngine.Debug.Log("[Hydra] logged in as " + a.UserName);
		}

		void EndSessionNow()
		{
			if (MyAccount != null && SessionId != null)
			{
				MyAccount.record.Sessions.Remove(SessionId);
				HydraServer.Save();
			}
			SessionId = null;
		}

		public void EndSession(HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				if (SessionId == null)
				{
					return Request.Fail("No session", ErrorCode.NotLoggedIn);
				}
				EndSessionNow();
				return Request.Ok();
			}, handler);
		}

		public void Logout()
		{
			EndSessionNow();
			MyAccount = null;
			MyProfile = null;
		}

		internal AccountRecord Me()
		{
			return MyAccount == null ? null : MyAccount.record;
		}
	}
}
