// Stands in for Photon PUN's room, lobby and player types and ExitGames' Hashtable.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
	}
}

public enum LobbyType
{
	Default,
	SqlLobby
}

public enum MatchmakingMode
{
	FillRoom
}

public enum PhotonTargets
{
	All,
	Others,
	MasterClient
}

/// <summary>Why a connection failed or ended; the scripts only print it.</summary>
public enum DisconnectCause
{
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby("", LobbyType.Default);

	public string name;
	public LobbyType type;

	public TypedLobby(string name, LobbyType type)
	{
		this.name = name;
		this.type = type;
	}

	public override bool Equals(object obj)
	{
		TypedLobby other = obj as TypedLobby;
		return other != null && other.name == name && other.type == type;
	}

	public override int GetHashCode() { return (name ?? "").GetHashCode() ^ (int)type; }
}

public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	public int maxPlayers;
	public ExitGames.Client.Photon.Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby;
}

/// <summary>The game's assembly holds ReceiverGroup and EventCaching (ExitGames.Client.Photon),
/// so these two take the enum values the scripts give.</summary>
public class RaiseEventOptions
{
	public static readonly RaiseEventOptions Default = new RaiseEventOptions();

	public Enum CachingOption;
	public byte InterestGroup;
	public int[] TargetActors;
	public Enum Receivers;
	public byte SequenceChannel;
}

public class PhotonPlayer
{
	public readonly bool isLocal;
	public int ID;
	public string name;
	public bool isMasterClient;

	public PhotonPlayer(bool isLocal, int actorID, string name)
	{
		this.isLocal = isLocal;
		ID = actorID;
		this.name = name;
	}
}

public class RoomInfo
{
	public string name;
	public int maxPlayers;
	public bool visible;
	public ExitGames.Client.Photon.Hashtable customProperties;
	internal string[] propertiesListedInLobby;
	internal TypedLobby lobby;
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int nextActor = 1;

	public int playerCount { get { return players.Count; } }
}

public class Room : RoomInfo
{
	public bool open;

	internal Room(string name, RoomOptions options, TypedLobby lobby)
	{
		this.name = name;
		this.lobby = lobby;
		maxPlayers = options.maxPlayers;
		open = options.isOpen;
		visible = options.isVisible;
		customProperties = options.customRoomProperties ?? new ExitGames.Client.Photon.Hashtable();
		propertiesListedInLobby = options.customRoomPropertiesForLobby;
	}

	/// <summary>The players in the room, the client among them once it joined.</summary>
	public IList<PhotonPlayer> Players { get { return players.AsReadOnly(); } }
}
