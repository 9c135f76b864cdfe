// Stands in for Photon PUN's PhotonNetwork: the client's calls, answered by the in-process game
// server (PhotonServer) on a later frame, with the callbacks sent to the scripts as PUN sends them.
using System;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Each client call checks the state at once and returns whether it was accepted, then posts its
/// work through EngineHost so that the in-process server changes the rooms and sends the callbacks
/// afterwards.
/// </summary>
public static class PhotonNetwork
{
	public delegate void EventCallback(byte eventCode, object content, int senderId);

	public static EventCallback OnEventCall;
	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;
	public static int MaxResendsBeforeDisconnect = 5;

	public static bool connected { get { return PhotonServer.connected; } }
	/// <summary>
	/// In this stub this is the same as connected, unlike PUN, where it stays false until the
	/// client is ready for operations.
	/// </summary>
	public static bool connectedAndReady { get { return PhotonServer.connected; } }
	public static bool inRoom { get { return PhotonServer.room != null; } }
	public static Room room { get { return PhotonServer.room; } }
	public static PhotonPlayer[] playerList { get { return inRoom ? room.players.ToArray() : new[] { PhotonServer.local }; } }
	public static PhotonPlayer[] otherPlayers { get { return inRoom ? room.players.Where(p => !p.isLocal).ToArray() : new PhotonPlayer[0]; } }
	public static int countOfPlayers { get { return (connected ? 1 : 0) + PhotonServer.Rooms.Sum(r => r.players.Count(p => !p.isLocal)); } }

	/// <summary>Round trip to the server: a frame each way.</summary>
	public static int GetPing() { return Mathf.RoundToInt(2 * EngineHost.Step * 1000); }

	/// <summary>
	/// The game version is ignored in this stub, unlike PUN, which keeps clients of different game
	/// versions apart.
	/// </summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connected) return false;
		EngineHost.Post(() =>
		{
			PhotonServer.connected = true;
			PhotonServer.Send("OnConnectedToPhoton");
			PhotonServer.EnterLobby(TypedLobby.Default);
		});
		return true;
	}

	public static void Disconnect()
	{
		EngineHost.Post(() =>
		{
			if (!connected) return;
			PhotonServer.Leave();
			PhotonServer.connected = false;
			PhotonServer.lobby = null;
			PhotonServer.Send("OnDisconnectedFromPhoton");
		});
	}

	public static bool JoinLobby(TypedLobby typedLobby)
	{
		if (!connected || inRoom) return false;
		EngineHost.Post(() => PhotonServer.EnterLobby(typedLobby ?? TypedLobby.Default));
		return true;
	}

	public static RoomInfo[] GetRoomList()
	{
		TypedLobby lobby = PhotonServer.lobby;
		return lobby == null ? new RoomInfo[0] : PhotonServer.Rooms.Where(r => r.visible && r.lobby.Equals(lobby)).ToArray();
	}

	public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers)
	{
		return CreateRoom(roomName, new RoomOptions { isVisible = isVisible, isOpen = isOpen, maxPlayers = maxPlayers }, null);
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!connected || inRoom) return false;
		TypedLobby lobby = typedLobby ?? PhotonServer.lobby ?? TypedLobby.Default;
		EngineHost.Post(() =>
		{
			if (roomName != null && PhotonServer.Rooms.Any(r => r.name == roomName))
			{
				PhotonServer.Send("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
				return;
			}
			Room created = PhotonServer.NewRoom(roomName ?? Guid.NewGuid().ToString(), roomOptions ?? new RoomOptions(), lobby);
			PhotonServer.Enter(created, PhotonServer.local);
			PhotonServer.Send("OnCreatedRoom");
			PhotonServer.Send("OnJoinedRoom");
		});
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (!connected || inRoom) return false;
		EngineHost.Post(() =>
		{
			Room found = PhotonServer.Rooms.FirstOrDefault(r => r.name == roomName);
			if (found == null || !found.open || found.playerCount >= found.maxPlayers && found.maxPlayers > 0)
			{
				PhotonServer.Send("OnPhotonJoinRoomFailed", new object[] { (short)(found == null ? 32758 : 32765), found == null ? "Game does not exist" : "Game closed or full" });
				return;
			}
			PhotonServer.Enter(found, PhotonServer.local);
			PhotonServer.Send("OnJoinedRoom");
		});
		return true;
	}

	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		return JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, MatchmakingMode.FillRoom, null, null);
	}

	/// <summary>Joins the fullest open room of the lobby that fits (for a SQL lobby: the filter
	/// over the room's lobby properties), else sends OnPhotonRandomJoinFailed.</summary>
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter)
	{
		if (!connected || inRoom) return false;
		TypedLobby lobby = typedLobby ?? PhotonServer.lobby ?? TypedLobby.Default;
		EngineHost.Post(() =>
		{
			Room found = PhotonServer.Rooms
				.Where(r => r.lobby.Equals(lobby) && r.open && r.visible && (r.maxPlayers == 0 || r.playerCount < r.maxPlayers))
				.Where(r => expectedMaxPlayers == 0 || r.maxPlayers == expectedMaxPlayers)
				.Where(r => expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(p => r.customProperties.ContainsKey(p.Key) && Equals(r.customProperties[p.Key], p.Value)))
				.Where(r => lobby.type != LobbyType.SqlLobby || SqlFilter.Matches(r, sqlLobbyFilter))
				.OrderByDescending(r => r.playerCount).FirstOrDefault();
			if (found == null)
			{
				PhotonServer.Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
				return;
			}
			PhotonServer.Enter(found, PhotonServer.local);
			PhotonServer.Send("OnJoinedRoom");
		});
		return true;
	}

	public static bool LeaveRoom()
	{
		if (!inRoom) return false;
		EngineHost.Post(() =>
		{
			if (!inRoom) return;
			PhotonServer.Leave();
			PhotonServer.Send("OnLeftRoom");
			if (connected) PhotonServer.EnterLobby(TypedLobby.Default);
		});
		return true;
	}

	/// <summary>
	/// The sendReliable argument is ignored in this stub, unlike PUN, which uses it to choose
	/// between reliable and unreliable sending.
	/// </summary>
	public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
	{
		if (!inRoom)
		{
			Debug.LogWarning("RaiseEvent failed: not in a room");
			return false;
		}
		options = options ?? RaiseEventOptions.Default;
		int receivers = options.Receivers == null ? 0 : Convert.ToInt32(options.Receivers);
		PhotonServer.Sent.Add(new PhotonServer.Message { Sender = PhotonServer.local, EventCode = eventCode, Content = eventContent });
		if (receivers == 1 || receivers == 2 && PhotonServer.local.isMasterClient)
			PhotonServer.Deliver(PhotonServer.local, eventCode, eventContent);
		return true;
	}
}
