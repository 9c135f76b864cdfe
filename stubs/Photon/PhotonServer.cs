// Stands in for the Photon game server (and the other players' clients): rooms and lobbies in this
// process for the one client of the game. A test hosts rooms, adds players and delivers their RPCs
// and events here, and reads what the client sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

public static class PhotonServer
{
	public class Message
	{
		public PhotonPlayer Sender;
		public string Rpc;
		public byte EventCode;
		/// <summary>The event's content, or the RPC's arguments.</summary>
		public object Content;
	}

	public static readonly List<Room> Rooms = new List<Room>();
	/// <summary>What the client sent to the room: its events and RPCs.</summary>
	public static readonly List<Message> Sent = new List<Message>();

	internal static bool connected;
	internal static TypedLobby lobby;
	internal static Room room;
	internal static PhotonPlayer local = new PhotonPlayer(true, -1, "");

	static PhotonServer()
	{
		EngineHost.Resetting += Reset;
	}

	static void Reset()
	{
		Rooms.Clear();
		Sent.Clear();
		connected = false;
		lobby = null;
		room = null;
		local = new PhotonPlayer(true, -1, "");
		PhotonNetwork.OnEventCall = null;
	}

	/// <summary>Another player creates a room (and so is its master client).</summary>
	public static Room HostRoom(string playerName, RoomOptions options, TypedLobby typedLobby)
	{
		Room hosted = NewRoom(Guid.NewGuid().ToString(), options, typedLobby ?? TypedLobby.Default);
		Enter(hosted, new PhotonPlayer(false, 0, playerName));
		return hosted;
	}

	/// <summary>Another player joins the client's room.</summary>
	public static PhotonPlayer AddPlayer(string playerName)
	{
		if (room == null) throw new InvalidOperationException("The client is in no room");
		var player = new PhotonPlayer(false, 0, playerName);
		Enter(room, player);
		EngineHost.Post(() => Send("OnPhotonPlayerConnected", player));
		return player;
	}

	public static void RemovePlayer(PhotonPlayer player)
	{
		Room from = Rooms.FirstOrDefault(r => r.players.Contains(player));
		if (from == null) return;
		Remove(from, player);
		if (from == room) EngineHost.Post(() => Send("OnPhotonPlayerDisconnected", player));
	}

	/// <summary>Another player raises an event; it reaches the client if they share a room.</summary>
	public static void RaiseEvent(PhotonPlayer sender, byte eventCode, object content)
	{
		EngineHost.Post(() => { if (room != null && room.players.Contains(sender)) Deliver(sender, eventCode, content); });
	}

	/// <summary>Another player calls an RPC on the client's PhotonViews.</summary>
	public static void RPC(PhotonPlayer sender, string methodName, params object[] parameters)
	{
		EngineHost.Post(() =>
		{
			if (room == null || !room.players.Contains(sender)) return;
			foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>()) Execute(view, methodName, parameters);
		});
	}

	internal static void Deliver(PhotonPlayer sender, byte eventCode, object content)
	{
		EngineHost.Post(() => { if (PhotonNetwork.OnEventCall != null) PhotonNetwork.OnEventCall(eventCode, content, sender.ID); });
	}

	/// <summary>Calls the view's [RPC] methods of that name, as an RPC arrives.</summary>
	internal static void Execute(PhotonView view, string methodName, object[] parameters)
	{
		foreach (UnityEngine.MonoBehaviour mb in view.GetComponents<UnityEngine.MonoBehaviour>())
			for (Type t = mb.GetType(); t != null; t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (m == null || !m.IsDefined(typeof(UnityEngine.RPC), true)) continue;
				try { m.Invoke(mb, parameters); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				break;
			}
	}

	/// <summary>Sends a callback to every script, by method name, as PUN does.</summary>
	internal static void Send(string method)
	{
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>()) go.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}

	internal static void Send(string method, object arg)
	{
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>()) go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
	}

	internal static void EnterLobby(TypedLobby typedLobby)
	{
		lobby = typedLobby;
		Send("OnJoinedLobby");
	}

	internal static Room NewRoom(string name, RoomOptions options, TypedLobby typedLobby)
	{
		var created = new Room(name, options, typedLobby);
		Rooms.Add(created);
		return created;
	}

	internal static void Enter(Room target, PhotonPlayer player)
	{
		player.ID = target.nextActor++;
		player.isMasterClient = target.players.Count == 0;
		target.players.Add(player);
		if (player.isLocal)
		{
			room = target;
			lobby = null;
		}
	}

	internal static void Leave()
	{
		if (room == null) return;
		Remove(room, local);
		room = null;
	}

	static void Remove(Room from, PhotonPlayer player)
	{
		from.players.Remove(player);
		if (from.players.Count == 0) Rooms.Remove(from);
		else if (!from.players.Any(p => p.isMasterClient)) from.players[0].isMasterClient = true;
	}
}

/// <summary>A SQL lobby's filter ("C0 > 900 AND C0 < 1100 AND C1 = 1"), evaluated over the
/// properties a room lists in the lobby.</summary>
static class SqlFilter
{
	public static bool Matches(Room room, string filter)
	{
		if (string.IsNullOrWhiteSpace(filter)) return true;
		foreach (string any in Regex.Split(filter, @"\s+OR\s+", RegexOptions.IgnoreCase))
			if (Regex.Split(any, @"\s+AND\s+", RegexOptions.IgnoreCase).All(c => Holds(room, c))) return true;
		return false;
	}

	static bool Holds(Room room, string clause)
	{
		Match m = Regex.Match(clause.Trim(), @"^(\w+)\s*(<=|>=|<>|!=|=|<|>)\s*'?([^']*?)'?$");
		if (!m.Success) throw new ArgumentException("Bad SQL lobby filter: " + clause);
		string key = m.Groups[1].Value;
		if (room.propertiesListedInLobby == null || !room.propertiesListedInLobby.Contains(key) || !room.customProperties.ContainsKey(key)) return false;
		string have = Convert.ToString(room.customProperties[key], CultureInfo.InvariantCulture);
		string want = m.Groups[3].Value;
		double a, b;
		int cmp = double.TryParse(have, NumberStyles.Float, CultureInfo.InvariantCulture, out a) && double.TryParse(want, NumberStyles.Float, CultureInfo.InvariantCulture, out b)
			? a.CompareTo(b) : string.CompareOrdinal(have, want);
		switch (m.Groups[2].Value)
		{
			case "=": return cmp == 0;
			case "<>": case "!=": return cmp != 0;
			case "<": return cmp < 0;
			case ">": return cmp > 0;
			case "<=": return cmp <= 0;
			default: return cmp >= 0;
		}
	}
}
