// Stand-in for the AgoraGames Hydra SDK services: accounts, profiles, leaderboards, friends, broadcast channels, matches, matchmaking.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using AgoraGames.Hydra.Models;

namespace AgoraGames.Hydra.Services
{
	public class CheckUsernameResponse
	{
		// true when the name is free
		public bool Result;
	}

	public class AccountsService
	{
		public delegate void CheckUsernameHandler(CheckUsernameResponse response, Request request);

		public void CheckUsername(string username, CheckUsernameHandler handler)
		{
			CheckUsernameResponse response = new CheckUsernameResponse();
			HydraServer.Answer(() =>
			{
				if (string.IsNullOrEmpty(username)) return Request.Fail("Username is blank", ErrorCode.InvalidArgument);
				response.Result = HydraServer.FindByName(username) == null;
				return Request.Ok();
			}, r => handler(response, r));
		}

		// Stores a new account; Client.Login starts its session.
		public void Create(string username, string password, Client.HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)) return Request.Fail("Username or password is blank", ErrorCode.InvalidArgument);
				if (HydraServer.FindByName(username) != null) return Request.Fail("Username is taken", ErrorCode.AlreadyExists);
				HydraServer.CreateAccount(username, password);
				return Request.Ok();
			}, handler);
		}

		// "Mails" a one-time code to the account with this e-mail (logged; HydraServer.RecoveryCode for tests).
		public void RecoverAccount(string email, Client.HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				AccountRecord a = HydraServer.FindByEmail(email);
				if (a == null) return Request.Fail("No account with this e-mail", ErrorCode.NotFound);
				a.RecoveryCode = HydraServer.NewId();
				UnityEngine.Debug.Log("[Hydra] recovery code for " + email + ": " + a.RecoveryCode);
				return Request.Ok();
			}, handler);
		}
	}

	public class ProfilesService
	{
		public delegate void ProfileHandler(Profile profile, Request request);

		// By account id or user name.
		public void Load(string idOrName, ProfileHandler handler)
		{
			Profile profile = null;
			HydraServer.Answer(() =>
			{
				AccountRecord a = HydraServer.Find(idOrName);
				if (a == null) return Request.Fail("No such profile", ErrorCode.NotFound);
				profile = new Profile(a);
				return Request.Ok();
			}, r => handler(profile, r));
		}
	}

	// A board ranks the players that have its value, as the server's board settings name it; a "-weekly" or "-monthly" board ranks its base board's value.
	public class LeaderboardsService
	{
		public delegate void LeaderboardEntriesListHandler(List<LeaderboardEntry> entries, Request request);

		static readonly Dictionary<string, string> boards = new Dictionary<string, string>
		{
			{ "elo", "stats.elo" }, { "overall-wins", "stats.wins" }, { "rank", "data.inventory.PlayerRank" },
			{ "achievement-points", "data.inventory.AchievementPoints" }, { "ap", "data.inventory.AchievementPoints" }
		};

		static string Stat(string slug)
		{
			string board = slug.Replace("-weekly", "").Replace("-monthly", ""), key;
			return boards.TryGetValue(board, out key) ? key : "stats." + board;
		}

		static List<LeaderboardEntry> Ranked(string slug)
		{
			string key = Stat(slug);
			List<LeaderboardEntry> all = new List<LeaderboardEntry>();
			foreach (AccountRecord a in HydraServer.Data.Accounts.Values)
			{
				object v = HydraServer.Get(a.Data, key);
				if (v != null) all.Add(new LeaderboardEntry { Score = Convert.ToDouble(v), Profile = new Profile(a) });
			}
			all = all.OrderByDescending(e => e.Score).ToList();
			for (int i = 0; i < all.Count; i++) all[i].Rank = i + 1;
			return all;
		}

		void Answer(Func<List<LeaderboardEntry>> pick, LeaderboardEntriesListHandler handler)
		{
			List<LeaderboardEntry> entries = null;
			HydraServer.Answer(() =>
			{
				if (Client.Instance.Me() == null) return Request.Fail("Not logged in", ErrorCode.NotLoggedIn);
				entries = pick();
				return Request.Ok();
			}, r => handler(entries ?? new List<LeaderboardEntry>(), r));
		}

		public void Show(string slug, LeaderboardOptions options, LeaderboardEntriesListHandler handler)
		{
			Answer(() => Ranked(slug).Skip(options.Page * options.PageSize).Take(options.PageSize).ToList(), handler);
		}

		public void AroundMe(string slug, LeaderboardOptions options, LeaderboardEntriesListHandler handler)
		{
			Answer(() =>
			{
				List<LeaderboardEntry> all = Ranked(slug);
				int mine = all.FindIndex(e => e.Profile.Id == Client.Instance.Me().Id);
				if (mine < 0) return new List<LeaderboardEntry>();
				return all.Skip(Math.Max(0, mine - options.PageSize / 2)).Take(options.PageSize).ToList();
			}, handler);
		}

		public void Friends(string slug, LeaderboardOptions options, LeaderboardEntriesListHandler handler)
		{
			Answer(() =>
			{
				AccountRecord me = Client.Instance.Me();
				return Ranked(slug).Where(e => e.Profile.Id == me.Id || me.Friends.Contains(e.Profile.Id)).Take(options.PageSize).ToList();
			}, handler);
		}
	}

	public class FriendsService
	{
		public delegate void FriendsListHandler(List<Friend> friends, Request request);

		public void All(FriendsListHandler handler)
		{
			List<Friend> friends = new List<Friend>();
			HydraServer.Answer(() =>
			{
				AccountRecord me = Client.Instance.Me();
				if (me == null) return Request.Fail("Not logged in", ErrorCode.NotLoggedIn);
				foreach (string id in me.Friends)
				{
					AccountRecord f = HydraServer.Data.Accounts[id];
					friends.Add(new Friend { Id = f.Id, Identity = new Identity(f), IsMutualFriend = f.Friends.Contains(me.Id), Presence = f.Sessions.Count > 0 ? Presence.Online : Presence.Offline });
				}
				return Request.Ok();
			}, r => handler(friends, r));
		}

		// The players who have added this one as a friend.
		public void Followers(FriendsListHandler handler)
		{
			List<Friend> followers = new List<Friend>();
			HydraServer.Answer(() =>
			{
				AccountRecord me = Client.Instance.Me();
				if (me == null) return Request.Fail("Not logged in", ErrorCode.NotLoggedIn);
				foreach (AccountRecord f in HydraServer.Data.Accounts.Values.Where(a => a.Friends.Contains(me.Id)))
					followers.Add(new Friend { Id = f.Id, Identity = new Identity(f), IsMutualFriend = me.Friends.Contains(f.Id), Presence = f.Sessions.Count > 0 ? Presence.Online : Presence.Offline });
				return Request.Ok();
			}, r => handler(followers, r));
		}

		// By user name.
		public void Add(string username, Client.HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				AccountRecord me = Client.Instance.Me(), f = HydraServer.FindByName(username);
				if (me == null) return Request.Fail("Not logged in", ErrorCode.NotLoggedIn);
				if (f == null || f == me) return Request.Fail("No such player", ErrorCode.NotFound);
				if (!me.Friends.Contains(f.Id)) me.Friends.Add(f.Id);
				return Request.Ok();
			}, handler);
		}

		public void Remove(string username, Client.HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				AccountRecord me = Client.Instance.Me(), f = HydraServer.FindByName(username);
				if (me == null) return Request.Fail("Not logged in", ErrorCode.NotLoggedIn);
				if (f == null || !me.Friends.Remove(f.Id)) return Request.Fail("Not a friend", ErrorCode.NotFound);
				return Request.Ok();
			}, handler);
		}
	}

	// Channels are JSON files beside the stand-in: "gamedata" is gamedata.json, one message whose Data is its content (with the values a test set through HydraServer.SetChannelValue).
	public class BroadcastNotificationsService
	{
		public delegate void BroadcastChannelHandler(BroadcastChannel channel, Request request);

		public void Get(string name, BroadcastChannelHandler handler)
		{
			BroadcastChannel channel = null;
			HydraServer.Answer(() =>
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Hydra", name + ".json");
				if (!File.Exists(file)) return Request.Fail("No channel " + name, ErrorCode.NotFound);
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
				{
					channel = new BroadcastChannel { Id = name, Name = name };
					Dictionary<object, object> data = (Dictionary<object, object>)Nested(doc.RootElement);
					Dictionary<string, string> set;
					if (HydraServer.channelValues.TryGetValue(name, out set))
						foreach (var v in set) Put(data, v.Key.Split('.'), v.Value);
					channel.messages = new List<BroadcastMessage> { new BroadcastMessage { Id = name + "-1", Data = data } };
				}
				return Request.Ok();
			}, r => handler(channel, r));
		}

		static void Put(Dictionary<object, object> data, string[] path, string value)
		{
			for (int i = 0; i < path.Length - 1; i++)
			{
				if (!(data.ContainsKey(path[i]) && data[path[i]] is Dictionary<object, object>)) data[path[i]] = new Dictionary<object, object>();
				data = (Dictionary<object, object>)data[path[i]];
			}
			data[path[path.Length - 1]] = value;
		}

		// Objects become Dictionary<object, object>; every other value its text, as the readers parse it.
		static object Nested(JsonElement e)
		{
			if (e.ValueKind == JsonValueKind.Object)
			{
				Dictionary<object, object> d = new Dictionary<object, object>();
				foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Nested(p.Value);
				return d;
			}
			return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
		}
	}

	public class MatchesService
	{
		public delegate void MatchHandler(Match match, Request request);

		// Another player invited this client (HydraServer.Invite): Player is who invited, Match the match to join.
		public event MatchPlayerNotificationHandler Invited;

		// The match has this client's player in it.
		public void CreateNew(string template, Match.Access access, MatchHandler handler)
		{
			Match match = null;
			HydraServer.Answer(() =>
			{
				AccountRecord me = Client.Instance.Me();
				if (me == null) return Request.Fail("Not logged in", ErrorCode.NotLoggedIn);
				MatchRecord m = HydraServer.NewMatch(template, me);
				m.Access = access.ToString();
				match = Match.Live(m);
				return Request.Ok();
			}, r => handler(match, r));
		}

		public void Load(string id, MatchHandler handler)
		{
			Match match = null;
			HydraServer.Answer(() =>
			{
				MatchRecord m;
				if (id == null || !HydraServer.Data.Matches.TryGetValue(id, out m)) return Request.Fail("No such match", ErrorCode.NotFound);
				match = Match.Live(m);
				return Request.Ok();
			}, r => handler(match, r));
		}

		// Asks another player to join (the test playing them answers with HydraServer.JoinMatch).
		public void Invite(Match match, string username, Client.HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				AccountRecord f = HydraServer.FindByName(username);
				if (f == null) return Request.Fail("No such player", ErrorCode.NotFound);
				if (!match.record.Invited.Contains(f.Id)) match.record.Invited.Add(f.Id);
				return Request.Ok();
			}, handler);
		}

		internal void Invite(MatchRecord m, AccountRecord from)
		{
			AccountRecord me = Client.Instance.Me();
			if (me != null && !m.Invited.Contains(me.Id)) m.Invited.Add(me.Id);
			HydraServer.Save();
			Match match = Match.Live(m);
			UnityEngine.EngineHost.Post(() =>
			{
				if (Invited != null) Invited(new MatchPlayerNotificationArgs { Player = new MatchPlayer(from), Match = match });
			});
		}
	}

	public class MatchMakingService
	{
		public delegate void MatchMakingRequestHandler(MatchMakingRequest request, Request result);

		// Found when another player waits for the same template (HydraServer.Matchmake); polled by IsCompleted/Found, with Tick, Complete, Timeout.
		public void Submit(string template, Dictionary<string, object> criteria, MatchMakingRequestHandler handler)
		{
			MatchMakingRequest request = null;
			HydraServer.Answer(() =>
			{
				if (Client.Instance.Me() == null) return Request.Fail("Not logged in", ErrorCode.NotLoggedIn);
				request = new MatchMakingRequest(template);
				return Request.Ok();
			}, r =>
			{
				handler(request, r);
				if (request != null) request.TryMatch();
			});
		}

		public void Cancel(MatchMakingRequest request, Client.HydraRequestHandler handler)
		{
			HydraServer.Answer(() =>
			{
				if (request == null) return Request.Fail("No request", ErrorCode.InvalidArgument);
				request.CancelRequest();
				return Request.Ok();
			}, handler);
		}
	}
}
