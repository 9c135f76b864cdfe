// Stand-in for the Hydra backend server: accounts, profiles, friends, matches kept in hydra.json under the data folder; test calls for a second player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using AgoraGames.Hydra.Models;

namespace AgoraGames.Hydra
{
	internal class AccountRecord
	{
		public string Id, UserName, Password, Email, RecoveryCode, FacebookToken;
		public List<string> Sessions = new List<string>();
		public List<string> Friends = new List<string>();
		public Dictionary<string, object> Data = new Dictionary<string, object>();
	}

	internal class MatchRecord
	{
		public string Id, Name, Template, Access;
		public bool Completed;
		public List<string> Players = new List<string>();
		public List<string> Left = new List<string>();
		public List<string> Invited = new List<string>();
		public Dictionary<string, object> Data = new Dictionary<string, object>();
	}

	internal class Store
	{
		public int NextId = 1;
		public Dictionary<string, AccountRecord> Accounts = new Dictionary<string, AccountRecord>();
		public Dictionary<string, MatchRecord> Matches = new Dictionary<string, MatchRecord>();
	}

	public static class HydraServer
	{
		static Store store;
		static string storePath;
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
		// players that a test put in matchmaking, by template
		static readonly List<KeyValuePair<string, string>> waiting = new List<KeyValuePair<string, string>>();
		// what this client sent to each other player over a realtime session
		static readonly Dictionary<string, List<byte[]>> sent = new Dictionary<string, List<byte[]>>();
		internal static readonly Dictionary<string, Match> liveMatches = new Dictionary<string, Match>();
		internal static readonly List<MatchMakingRequest> pending = new List<MatchMakingRequest>();
		// values that a test set in a broadcast channel's message, by channel and dotted key
		internal static readonly Dictionary<string, Dictionary<string, string>> channelValues = new Dictionary<string, Dictionary<string, string>>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "hydra.json"); } }

		internal static Store Data
		{
			get
			{
				if (store == null || storePath != FilePath)
				{
					storePath = FilePath;
					store = File.Exists(storePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(storePath), options) : new Store();
					foreach (AccountRecord a in store.Accounts.Values) a.Data = Plain(a.Data);
					foreach (MatchRecord m in store.Matches.Values) m.Data = Plain(m.Data);
				}
				return store;
			}
		}

		internal static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, options));
		}

		internal static void Forget()
		{
			store = null;
			Latency = 0;
			waiting.Clear();
			sent.Clear();
			liveMatches.Clear();
			pending.Clear();
			channelValues.Clear();
		}

		internal static string NewId()
		{
			return (Data.NextId++).ToString("x8");
		}

		/// <summary>Seconds the server takes to answer a request made from now on; a test may set it.</summary>
		public static float Latency;

		// Runs the server's work and hands the answer to the caller on a later frame, Latency seconds on.
		internal static void Answer(Func<Request> work, Client.HydraRequestHandler done)
		{
			EngineHost.After(Latency, () =>
			{
				Request r = work();
				if (!r.HasError()) Save();
				if (done != null) done(r);
			});
		}

		internal static AccountRecord FindByName(string name)
		{
			if (name == null) return null;
			return Data.Accounts.Values.FirstOrDefault(a => string.Equals(a.UserName, name, StringComparison.OrdinalIgnoreCase));
		}

		internal static AccountRecord FindByEmail(string email)
		{
			if (string.IsNullOrEmpty(email)) return null;
			return Data.Accounts.Values.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
		}

		// An account id or a user name.
		internal static AccountRecord Find(string idOrName)
		{
			AccountRecord a;
			if (idOrName != null && Data.Accounts.TryGetValue(idOrName, out a)) return a;
			return FindByName(idOrName);
		}

		internal static AccountRecord CreateAccount(string username, string password)
		{
			AccountRecord a = new AccountRecord { Id = NewId(), UserName = username, Password = password };
			Data.Accounts[a.Id] = a;
			return a;
		}

		// ---- values under dotted keys ----

		internal static object Get(Dictionary<string, object> data, string key)
		{
			object node = data;
			foreach (string part in key.Split('.'))
			{
				Dictionary<string, object> d = node as Dictionary<string, object>;
				if (d == null || !d.TryGetValue(part, out node)) return null;
			}
			return node;
		}

		internal static void Set(Dictionary<string, object> data, string key, object value)
		{
			string[] parts = key.Split('.');
			Dictionary<string, object> d = data;
			for (int i = 0; i < parts.Length - 1; i++)
			{
				object next;
				if (!d.TryGetValue(parts[i], out next) || !(next is Dictionary<string, object>))
				{
					next = new Dictionary<string, object>();
					d[parts[i]] = next;
				}
				d = (Dictionary<string, object>)next;
			}
			if (value == null) d.Remove(parts[parts.Length - 1]);
			else d[parts[parts.Length - 1]] = value;
		}

		internal static void Apply(Dictionary<string, object> data, Commands commands)
		{
			foreach (var s in commands.sets) Set(data, s.Key, Value(JsonSerializer.SerializeToElement(s.Value)));
			foreach (var inc in commands.increments)
			{
				object old = Get(data, inc.Key);
				double sum = (old == null ? 0 : Convert.ToDouble(old)) + inc.Value;
				Set(data, inc.Key, sum == Math.Floor(sum) ? (object)(long)sum : sum);
			}
		}

		internal static Dictionary<string, object> Copy(Dictionary<string, object> data)
		{
			return Plain(JsonSerializer.SerializeToElement(data));
		}

		static Dictionary<string, object> Plain(Dictionary<string, object> data)
		{
			return data == null ? new Dictionary<string, object>() : Copy(data);
		}

		static Dictionary<string, object> Plain(JsonElement e)
		{
			return (Dictionary<string, object>)Value(e);
		}

		internal static object Value(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> d = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Value(p.Value);
				return d;
			case JsonValueKind.Array:
				return e.EnumerateArray().Select(Value).ToList();
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				if (e.TryGetInt64(out l)) return l;
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		// ---- for tests: a second player ----

		/// <summary>Makes an account for another player, online; returns its id.</summary>
		public static string AddPlayer(string username, string password = "password")
		{
			AccountRecord a = FindByName(username) ?? CreateAccount(username, password);
			if (a.Sessions.Count == 0) a.Sessions.Add(NewId());
			Save();
			return a.Id;
		}

		public static void SetOnline(string username, bool online)
		{
			AccountRecord a = FindByName(username);
			a.Sessions.Clear();
			if (online) a.Sessions.Add(NewId());
			Save();
		}

		/// <summary>Sets a stored value of a player's profile ("data.inventory.PlayerTitle", "stats.elo").</summary>
		public static void SetValue(string username, string key, object value)
		{
			Apply(FindByName(username).Data, new Commands().SetValue(key, value));
			Save();
		}

		/// <summary>Sets a value of a broadcast channel's message, in place of its file's ("gamedata", "Settings.StartingCrystals").</summary>
		public static void SetChannelValue(string channel, string key, string value)
		{
			if (!channelValues.ContainsKey(channel)) channelValues[channel] = new Dictionary<string, string>();
			channelValues[channel][key] = value;
		}

		/// <summary>The player adds another as a friend (mutual once both have added each other).</summary>
		public static void Befriend(string username, string friendName)
		{
			AccountRecord a = FindByName(username), f = FindByName(friendName);
			if (!a.Friends.Contains(f.Id)) a.Friends.Add(f.Id);
			Save();
		}

		/// <summary>The recovery code that RecoverAccount "mailed" to this address.</summary>
		public static string RecoveryCode(string email)
		{
			AccountRecord a = FindByEmail(email);
			return a == null ? null : a.RecoveryCode;
		}

		/// <summary>The player enters matchmaking for a template; a pending or later request of this client finds them.</summary>
		public static void Matchmake(string username, string template)
		{
			waiting.Add(new KeyValuePair<string, string>(username, template));
			foreach (MatchMakingRequest r in pending.ToList()) r.TryMatch();
		}

		internal static string TakeWaiting(string template)
		{
			int i = waiting.FindIndex(w => w.Value == template);
			if (i < 0) return null;
			string name = waiting[i].Key;
			waiting.RemoveAt(i);
			return name;
		}

		/// <summary>The player invites this client to a new match of the template; the client's Match.Invited fires.</summary>
		public static string Invite(string username, string template)
		{
			MatchRecord m = NewMatch(template, FindByName(username));
			Save();
			Client.Instance.Match.Invite(m, FindByName(username));
			return m.Id;
		}

		/// <summary>The player joins a match (NetworkMatch.GetCurrentMatch().Id): PlayerJoined fires, and PlayerConnected on a joined realtime session.</summary>
		public static void JoinMatch(string username, string matchId)
		{
			AccountRecord a = FindByName(username);
			MatchRecord m = Data.Matches[matchId];
			if (!m.Players.Contains(a.Id)) m.Players.Add(a.Id);
			m.Left.Remove(a.Id);
			Save();
			Match live;
			if (liveMatches.TryGetValue(matchId, out live)) live.OtherJoined(a);
		}

		/// <summary>A value of a match as the server keeps it ("data.room"), for the other player.</summary>
		public static object MatchValue(string matchId, string key)
		{
			return Get(Data.Matches[matchId].Data, key);
		}

		/// <summary>The other player sets a value of a match ("data.room").</summary>
		public static void SetMatchValue(string matchId, string key, object value)
		{
			Apply(Data.Matches[matchId].Data, new Commands().SetValue(key, value));
			Save();
		}

		/// <summary>The player sends bytes over the match's realtime session to this client.</summary>
		public static void SendMessage(string username, string matchId, byte[] data)
		{
			Match live;
			if (liveMatches.TryGetValue(matchId, out live) && live.RealtimeSession != null) live.RealtimeSession.Receive(data);
		}

		/// <summary>What this client sent to the player over realtime sessions.</summary>
		public static List<byte[]> Received(string username)
		{
			List<byte[]> l;
			if (!sent.TryGetValue(username.ToLower(), out l)) sent[username.ToLower()] = l = new List<byte[]>();
			return l;
		}

		// Elo with K = 32 from 1200, under "matches.<template>.rank", copied to "stats.elo"; wins and losses counted.
		internal static void Rate(string template, List<string> victors, List<string> losers, bool draw)
		{
			string key = "matches." + template + ".rank";
			double w = victors.Count == 0 ? 1200 : victors.Average(id => Rank(id, key));
			double l = losers.Count == 0 ? 1200 : losers.Average(id => Rank(id, key));
			long change = (long)Math.Round(32 * ((draw ? 0.5 : 1) - 1 / (1 + Math.Pow(10, (l - w) / 400))));
			foreach (string id in victors) Score(id, template, key, change, draw ? null : "wins");
			foreach (string id in losers) Score(id, template, key, -change, draw ? null : "losses");
		}

		static double Rank(string id, string key)
		{
			object v = Get(Data.Accounts[id].Data, key);
			return v == null ? 1200 : Convert.ToDouble(v);
		}

		static void Score(string id, string template, string key, long change, string count)
		{
			Dictionary<string, object> data = Data.Accounts[id].Data;
			long rank = (long)Rank(id, key) + change;
			Commands c = new Commands().SetValue(key, rank).SetValue("stats.elo", rank);
			if (count != null) c.IncrementValue("matches." + template + "." + count, 1).IncrementValue("stats." + count, 1);
			Apply(data, c);
		}

		internal static MatchRecord NewMatch(string template, AccountRecord creator)
		{
			MatchRecord m = new MatchRecord { Id = NewId(), Template = template, Access = "Public" };
			m.Name = template + "-" + m.Id;
			m.Players.Add(creator.Id);
			Data.Matches[m.Id] = m;
			return m;
		}
	}
}
