// Stand-in for the AgoraGames Hydra SDK models: accounts, profiles, friends, leaderboards, broadcast channels, matches.
using System;
using System.Collections.Generic;
using System.Linq;
using AgoraGames.Hydra.Networking;

namespace AgoraGames.Hydra.Models
{
	public enum Presence { Offline, Online }

	public class Identity
	{
		public string UserName;
		public string Email;

		public Identity(string userName) { UserName = userName; }
		internal Identity(AccountRecord a) { UserName = a.UserName; Email = a.Email; }
	}

	public class Account
	{
		internal readonly AccountRecord record;

		internal Account(AccountRecord a)
		{
			record = a;
			Identity = new Identity(a);
		}

		public string Id { get { return record.Id; } }
		public Identity Identity { get; private set; }
		public List<string> Sessions { get { return record.Sessions; } }
		public Presence Presence { get { return record.Sessions.Count > 0 ? Presence.Online : Presence.Offline; } }

		public void SetPassword(string password, Client.HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				if (string.IsNullOrEmpty(password)) return Request.Fail("Password is blank", ErrorCode.InvalidArgument);
				record.Password = password;
				return Request.Ok();
			}, handler);
		}

		// A new user name must be free; a field that the identity leaves null stays as stored.
		public void UpdateIdentity(Identity identity, Client.HydraRequestHandler handler)
		{
			string name = identity.UserName, email = identity.Email;
			HydraServer.Answer(() =>
			{
				name = name ?? record.UserName;
				AccountRecord other = HydraServer.FindByName(name);
				if (string.IsNullOrEmpty(name) || (other != null && other != record)) return Request.Fail("Username is taken", ErrorCode.AlreadyExists);
				record.UserName = name;
				record.Email = email ?? record.Email;
				Identity = new Identity(record);
				return Request.Ok();
			}, handler);
		}

		public void Link(FacebookAuth auth, Client.HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				if (auth == null || string.IsNullOrEmpty(auth.AccessToken)) return Request.Fail("Facebook token is invalid", ErrorCode.InvalidCredentials);
				record.FacebookToken = auth.AccessToken;
				return Request.Ok();
			}, handler);
		}
	}

	// A copy of a player's stored values, read by dotted key; Load refreshes it, Update edits it on the server.
	public class Profile
	{
		internal readonly AccountRecord record;
		Dictionary<string, object> data;

		internal Profile(AccountRecord a)
		{
			record = a;
			Account = new Account(a);
			data = HydraServer.Copy(a.Data);
		}

		public Account Account { get; private set; }
		public string Id { get { return record.Id; } }

		// null when nothing is stored under the key; a dictionary for a key with keys below it
		public object this[string key] { get { return HydraServer.Get(data, key); } }

		/// <summary>
		/// Reloads from HydraServer's local store after HydraServer.Latency seconds; the real SDK
		/// fetches the profile from the Hydra service.
		/// </summary>
		public void Load(Client.HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				data = HydraServer.Copy(record.Data);
				Account = new Account(record);
				return Request.Ok();
			}, handler);
		}

		public void Update(Commands commands, Client.HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				HydraServer.Apply(record.Data, commands);
				data = HydraServer.Copy(record.Data);
				return Request.Ok();
			}, handler);
		}
	}

	public class Friend
	{
		public string Id;
		public Identity Identity;
		public bool IsMutualFriend;
		public Presence Presence;
	}

	public class AwardedAchievement
	{
		public string Id;
	}

	public class LeaderboardOptions
	{
		public int Page;
		public int PageSize = 25;

		public LeaderboardOptions SetPage(int page) { Page = page; return this; }
	}

	public class LeaderboardEntry
	{
		public int Rank;
		public double Score;
		public Profile Profile;
	}

	public class BroadcastMessage
	{
		public string Id;
		public object Data;
	}

	public class BroadcastChannel
	{
		public string Id;
		public string Name;
		internal List<BroadcastMessage> messages;

		public delegate void BroadcastMessagesHandler(List<BroadcastMessage> messages, Request request);

		public void AllMessages(BroadcastMessagesHandler handler)
		{
			// Hands back a copy of the messages this object already holds, through
			// EngineHost.Post, with no fetch; the real SDK loads them from the Hydra service.
			UnityEngine.EngineHost.Post(() => handler(new List<BroadcastMessage>(messages), Request.Ok()));
		}
	}

	public class MatchTemplate
	{
		public string Slug;
	}

	public class MatchPlayer
	{
		public string Id;
		public Identity Identity;
		internal MatchPlayer(AccountRecord a) { Id = a.Id; Identity = new Identity(a); }
	}

	public class MatchResult
	{
		public List<MatchPlayer> Victors;
		public List<MatchPlayer> Losers;
		public bool Draw;

		public MatchResult(List<MatchPlayer> victors, List<MatchPlayer> losers, bool draw)
		{
			Victors = victors;
			Losers = losers;
			Draw = draw;
		}
	}

	public class MatchPlayerNotificationArgs
	{
		public MatchPlayer Player;
		public Match Match;
	}

	public delegate bool MatchPlayerNotificationHandler(MatchPlayerNotificationArgs args);

	// One live object per match id for this client; its values are the server's as last loaded,
	// joined or updated. Data is the match's data part, which commands address as "data.<key>".
	public class Match
	{
		public enum Access { Public, Private }

		internal readonly MatchRecord record;
		Dictionary<string, object> data;

		internal Match(MatchRecord m)
		{
			record = m;
			data = HydraServer.Copy(m.Data);
			HydraServer.liveMatches[m.Id] = this;
		}

		internal static Match Live(MatchRecord m)
		{
			Match live;
			return HydraServer.liveMatches.TryGetValue(m.Id, out live) ? live : new Match(m);
		}

		public string Id { get { return record.Id; } }
		public string Name { get { return record.Name; } }
		public MatchTemplate Template { get { return new MatchTemplate { Slug = record.Template }; } }
		public Dictionary<string, object> Data { get { return HydraServer.Get(data, "data") as Dictionary<string, object> ?? new Dictionary<string, object>(); } }
		public List<MatchPlayer> Players { get { return PlayersOf(record.Players); } }
		public List<MatchPlayer> CurrentPlayers { get { return PlayersOf(record.Players.Where(p => !record.Left.Contains(p))); } }
		public RealtimeSession RealtimeSession { get; private set; }

		public event MatchPlayerNotificationHandler PlayerJoined;

		static List<MatchPlayer> PlayersOf(IEnumerable<string> ids)
		{
			return ids.Select(id => new MatchPlayer(HydraServer.Data.Accounts[id])).ToList();
		}

		AccountRecord Me()
		{
			return Client.Instance.Me();
		}

		public void Load(Client.HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				data = HydraServer.Copy(record.Data);
				return Request.Ok();
			}, handler);
		}

		public void Join(Client.HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				AccountRecord me = Me();
				if (me == null) return Request.Fail("Not logged in", ErrorCode.NotLoggedIn);
				if (record.Completed) return Request.Fail("Match is completed", ErrorCode.InvalidArgument);
				if (record.Access == "Private" && !record.Players.Contains(me.Id) && !record.Invited.Contains(me.Id)) return Request.Fail("Match is private", ErrorCode.InvalidArgument);
				if (!record.Players.Contains(me.Id)) record.Players.Add(me.Id);
				record.Left.Remove(me.Id);
				record.Invited.Remove(me.Id);
				data = HydraServer.Copy(record.Data);
				return Request.Ok();
			}, handler);
		}

		public void Leave(Client.HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				AccountRecord me = Me();
				if (me == null || !record.Players.Contains(me.Id)) return Request.Fail("Not in this match", ErrorCode.NotFound);
				if (!record.Left.Contains(me.Id)) record.Left.Add(me.Id);
				return Request.Ok();
			}, handler);
		}

		public void Update(Commands commands, Client.HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				HydraServer.Apply(record.Data, commands);
				data = HydraServer.Copy(record.Data);
				return Request.Ok();
			}, handler);
		}

		// Stores the result once; each player's Elo for the template ("matches.<template>.rank") and wins/losses change.
		public void Complete(MatchResult result, Client.HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				if (record.Completed) return Request.Fail("Match is already completed", ErrorCode.InvalidArgument);
				record.Completed = true;
				HydraServer.Rate(record.Template, result.Victors.Select(p => p.Id).ToList(), result.Losers.Select(p => p.Id).ToList(), result.Draw);
				return Request.Ok();
			}, handler);
		}

		public void JoinSession()
		{
			if (RealtimeSession == null) RealtimeSession = new RealtimeSession(this);
			RealtimeSession.Connect();
		}

		internal void OtherJoined(AccountRecord a)
		{
			UnityEngine.EngineHost.Post(() =>
			{
				if (PlayerJoined != null) PlayerJoined(new MatchPlayerNotificationArgs { Player = new MatchPlayer(a), Match = this });
				if (RealtimeSession != null) RealtimeSession.Connected(a);
			});
		}
	}

	public class MatchMakingRequest
	{
		public delegate void MatchMakingRequestHandler(MatchMakingRequest request);

		internal string template;
		float started, lastTick;

		public bool IsCompleted { get; private set; }
		public bool Found { get; private set; }
		public Match Match { get; private set; }

		public event MatchMakingRequestHandler Tick;

		public const float TimeoutSeconds = 60f;

		internal MatchMakingRequest(string template)
		{
			this.template = template;
			started = lastTick = UnityEngine.Time.time;
			HydraServer.pending.Add(this);
			UnityEngine.EngineHost.Post(Poll);
		}

		// Once a second while waiting: tick, or give up after TimeoutSeconds.
		void Poll()
		{
			if (IsCompleted) return;
			if (UnityEngine.Time.time - lastTick >= 1f)
			{
				lastTick = UnityEngine.Time.time;
				if (Tick != null) Tick(this);
			}
			if (UnityEngine.Time.time - started >= TimeoutSeconds)
			{
				Finish(null);
				return;
			}
			UnityEngine.EngineHost.Post(Poll);
		}

		/// <summary>
		/// Pairs only with a player that HydraServer.Matchmake queued for this template, who
		/// becomes the match's creator; the real service matches against other players online.
		/// </summary>
		internal void TryMatch()
		{
			AccountRecord me = Client.Instance.Me();
			if (IsCompleted || me == null) return;
			string other = HydraServer.TakeWaiting(template);
			if (other == null) return;
			MatchRecord m = HydraServer.NewMatch(template, HydraServer.FindByName(other));
			m.Players.Add(me.Id);
			HydraServer.Save();
			Finish(Match.Live(m));
		}

		void Finish(Match match)
		{
			HydraServer.pending.Remove(this);
			IsCompleted = true;
			Found = match != null;
			Match = match;
		}

		public void CancelRequest()
		{
			if (!IsCompleted) Finish(null);
		}
	}
}
