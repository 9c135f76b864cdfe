/*
 * Runs two-player Elo matchmaking over Photon and relays game data between the paired clients.
 * StartMatchMaking leads into JoinRandomRoom calls against an SQL lobby, each filtered by an Elo
 * window that widens as photonConnector.tickCycle grows; once the window list is used up and a
 * join still fails, the client creates its own room advertising its Elo. In a full room the joiner
 * creates a Hydra match, while the host fires tick events until HydraMatchToJoin receives a match
 * id sent through SendHydraMatch. Invoke timers such as FailSafeConnections restart the sequence
 * if a step stalls, and ResetPuns cancels them and clears the shared flags. Game data travels as
 * serialized EventMessage bytes in Photon event 0 and is handed to NetworkMatch.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using AgoraGames.Hydra;
using AgoraGames.Hydra.Models;
using AgoraGames.Hydra.Services;
using ExitGames.Client.Photon;
using UnityEngine;
using NEventSystem;
using NNetworkAccount;
using NNetworkMatch;
using NUtilities;

public class PunsNetworkManager : Photon.PunBehaviour
{
	const string roomName = "GameRoom";
	const string eloGameType = "elolobby";
	/// <summary>
	/// Filled on the first received packet by GotEventMessagePacket and reused after that.
	/// </summary>
	private NetworkMatch networkMatch;

	public int PlayersInLobby
	{
		get{return PhotonNetwork.countOfPlayers;}
	}

	private static PunsNetworkManager punsNetworkManager;

	public string currentRoomName;
	public bool isConnected;
	public bool isHost;
	public bool isInLobby;
	public bool isEloMatching;
	private MM_PhotonConnector photonConnector;

	/// <summary>
	/// Returns the component most recently set in Awake, so it is null before any instance has
	/// awoken.
	/// </summary>
	public static PunsNetworkManager Instance()
	{
		return punsNetworkManager;
	}
	
	void Awake()
	{
		punsNetworkManager = this;
	}

	// Use this for initialization
	void Start () 
	{
		PhotonNetwork.OnEventCall += this.PacketProcessor;
	}

	/// <summary>
	/// On resume only, reconnects when a Hydra account exists, Photon is not ready and the account
	/// has more than one session.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if(AgoraGames.Hydra.Client.Instance.MyAccount != null &&
		   !pauseStatus &&
		   PhotonNetwork.connectedAndReady == false &&
		   AgoraGames.Hydra.Client.Instance.MyAccount.Sessions.Count > 1)
		{
			ConnectToPhoton();
		}
	}

	void FailSafeConnections()
	{
		StartCoroutine("FailSafeSequence");
	}

	/// <summary>
	/// Order matters here: reset and disconnect, wait 2 s, reconnect, then allow 8 s in total
	/// before matchmaking restarts on the new connection.
	/// </summary>
	IEnumerator FailSafeSequence()
	{
		ResetPuns();
		NetworkMatch.GetNetworkMatch().UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_Timed"));
		PhotonNetwork.Disconnect();
		yield return new WaitForSeconds(2);
		ConnectToPhoton();
		NetworkMatch.GetNetworkMatch().UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_Reconnecting"));
		
		yield return new WaitForSeconds(6);
		NetworkMatch.GetNetworkMatch().UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_Started"));
		yield return new WaitForSeconds(2);
		CustomMatchMakingElo();
	}

	/// <summary>
	/// The "1.0" string is the Photon game version, so only clients using the same string are
	/// matched together.
	/// </summary>
	public void ConnectToPhoton()
	{
		PhotonNetwork.sendRate = 20;
		PhotonNetwork.sendRateOnSerialize = 20;
		PhotonNetwork.MaxResendsBeforeDisconnect = 30;
		PhotonNetwork.ConnectUsingSettings("1.0");
		PhotonNetwork.JoinLobby(TypedLobby.Default);
	}

	public void StartMatchMaking(MM_PhotonConnector con)
	{
		photonConnector = con;

		// When a reconnect is needed, matchmaking is delayed 8 s to give the connection time to
		// come up.
		if(!PhotonNetwork.connectedAndReady && AgoraGames.Hydra.Client.Instance.MyAccount.Sessions.Count > 1)
		{
			Debug.LogError("Photon may have timed out");
			NetworkMatch.GetNetworkMatch().UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_Connect"));
			ConnectToPhoton();
			Invoke("CustomMatchMakingElo",8);
		}
		else
		{
			CustomMatchMakingElo();
		}
	}

	void CustomMatchMakingElo()
	{
		isEloMatching = true;
		JoinEloRoom();
	}
	
	void JoinEloRoom()
	{

		string[] MM_LocalizationFindText = { LocalizationController.Instance().LocalizedString("LOC_KEY_MM1"),LocalizationController.Instance().LocalizedString("LOC_KEY_MM2"),LocalizationController.Instance().LocalizedString("LOC_KEY_MM3"),LocalizationController.Instance().LocalizedString("LOC_KEY_MM4"),LocalizationController.Instance().LocalizedString("LOC_KEY_MM5")};
		
		// anyone can join this room if they have my elo 
		NetworkMatch.GetNetworkMatch().UpdateStatus(MM_LocalizationFindText[Mathf.Min(photonConnector.tickCycle, MM_LocalizationFindText.Length - 1)]);
		string eloPath = "matches." + NetworkAccount.Instance.TwoPlayerRegularMatch +".rank";

		int elo;
		// A missing or unparsable rank falls back to an Elo of 1000.
		try{elo = Mathf.RoundToInt( float.Parse(Client.Instance.MyProfile[eloPath].ToString()));}
		catch{elo = 1000;}
		int lowElo = 0;
		int highElo = 99999;
		// Past the end of eloDistribution the window stays 0 to 99999 and accepts any room.
		if (photonConnector.tickCycle < GameDataManager.Instance().eloDistribution.Count)
		{
			try{
				lowElo = elo - GameDataManager.Instance().eloDistribution[photonConnector.tickCycle];
				highElo = elo + GameDataManager.Instance().eloDistribution[photonConnector.tickCycle];
			}catch{
				Debug.LogError("Couldnt find ELO in index... check server data");
			}
		}

		TypedLobby lobby = new TypedLobby(eloGameType, LobbyType.SqlLobby);

		// For Elo 1200 and a distribution entry of 50 this yields "C0 > 1150 AND C0 < 1250 AND C1
		// = 1"; the bounds are strict, so an exact 1150 is excluded.
		string query = "C0 > " + lowElo + " AND C0 < " + highElo + " AND C1 = 1";

		PhotonNetwork.JoinRandomRoom(null, 2,MatchmakingMode.FillRoom,lobby,query);
		// This timer is cancelled in OnPhotonRandomJoinFailed or OnJoinedRoom; if neither cancels
		// it within 8 s, the fail-safe restart runs.
		Invoke("FailSafeConnections",8);
	}
	
	void CreateEloRoom()
	{
		FlurryAnalytics.Instance().LogEvent( "Elo-MatchMaking_RoomCreated" );
		NetworkMatch.GetNetworkMatch().UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MMB"));
		
		
		string eloPath = "matches." + NetworkAccount.Instance.TwoPlayerRegularMatch +".rank";
		int elo;
		try{elo = Mathf.RoundToInt( float.Parse(Client.Instance.MyProfile[eloPath].ToString()));}
		catch{elo = 1000;}
		
		// C0 carries this player's Elo and C1 is set to 1, matching the lobby query that
		// JoinEloRoom sends.
		RoomOptions roomOptions = new RoomOptions()
		{
			isOpen = true,
			isVisible = true,
			maxPlayers = 2,
			customRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "C0", elo }, { "C1", 1 }, },
			customRoomPropertiesForLobby = new [] { "C0","C1"}
		};
		TypedLobby sqlLobby = new TypedLobby(eloGameType, LobbyType.SqlLobby);
		PhotonNetwork.CreateRoom(null, roomOptions, sqlLobby);
	}
	
	
	/// <summary>
	/// With three distribution entries, failures at ticks 0, 1 and 2 each retry after 3 s with the
	/// next window; the attempt at tick 3 has no window limit, and its failure creates a room
	/// instead.
	/// </summary>
	void OnPhotonRandomJoinFailed()
	{
		if (isEloMatching)
		{
			CancelInvoke("FailSafeConnections");
			if (photonConnector.tickCycle < GameDataManager.Instance().eloDistribution.Count)
			{
				EventSystem.GlobalFire(this, EEventType.MATCHMAKING_TICK);
				photonConnector.tickCycle++;
				Invoke("JoinEloRoom",3);
			}
			else
			{
				CreateEloRoom();
			}
		}
	}


	void RetryJoinRoomPhoton()
	{
		PhotonNetwork.JoinRandomRoom(null, 2);
	}

	/// <summary>
	/// Clears every pending timer and match reference and closes the current room first, so it does
	/// not stay open to other players once this client leaves.
	/// </summary>
	public void ResetPuns()
	{
		CancelInvoke("RetryJoinRoomPhoton");
		CancelInvoke("FailSafeConnections");
		CancelInvoke("FireTick");
		NetworkAccount.Instance.customMatch = null;
		NetworkAccount.Instance.PendingInviteMatch = null;
		TNManager.Disconnect();
		isEloMatching = false;
		isConnected = false;
		isHost = false;
		currentRoomName = null;

		if(PhotonNetwork.room != null){
			PhotonNetwork.room.open = false;
			PhotonNetwork.LeaveRoom();
		}
	}

	/// <summary>
	/// Outside the lobby it returns null and retries every 2 s; a name created by a retry is stored
	/// in currentRoomName but not returned to the first caller.
	/// </summary>
	public string CreateNewRoom()
	{
		if (!isInLobby)
		{
			StartCoroutine(RetryRoom());
			return null;
		}

		// The Guid "N" format adds 32 hex digits, making each room name unique.
		currentRoomName = roomName + Guid.NewGuid().ToString("N");
		PhotonNetwork.CreateRoom(
		currentRoomName,false,true,2);
		isConnected = true;


		Debug.Log("PUNS Created a Room");
		return currentRoomName;
	}

	void OnJoinedLobby()
	{
		base.OnJoinedLobby();
		Debug.Log("PUNS in Lobby");
		isInLobby = true;
	}

	System.Collections.IEnumerator RetryRoom()
	{
		yield return new WaitForSeconds(2);
		CreateNewRoom();
	}

	/// <summary>
	/// Held until OnJoinedRoom, which runs it once in place of the matchmaking steps.
	/// </summary>
	Action customRoomCallback;
	public void JoinRoom(string room, Action callback = null)
	{
		if (!isInLobby)
		{
			StartCoroutine(RetryJoinRoom(room));
			return;
		}

		customRoomCallback = callback;

		PhotonNetwork.JoinRoom(room);
	}

	/// <summary>
	/// The retry calls JoinRoom without a callback, so a callback passed while not yet in the lobby
	/// is not kept.
	/// </summary>
	System.Collections.IEnumerator RetryJoinRoom(string room)
	{
		yield return new WaitForSeconds(2);
		JoinRoom(room);
	}

	void Update () 
	{
	}

	/// <summary>
	/// ResetPuns clears both isEloMatching and customMatch, so a room created after a reset is left
	/// straight away.
	/// </summary>
	void OnCreatedRoom()
	{
		// if we are not in eloMatch, we need to make sure that we are in the right scene
		if (!isEloMatching && NetworkAccount.Instance.customMatch == null)
		{
			Debug.LogError("Created Room but no longer match making");
			PhotonNetwork.LeaveRoom();
			return;
		}

		Debug.Log("PUNS Room is Created!");
		isHost = true;
	}

	void OnJoinedRoom()
	{

		// We joined, but we are no longer match making
		if (!isEloMatching && NetworkAccount.Instance.customMatch == null)
		{
			Debug.LogError("Joined Room but no longer match making");
			PhotonNetwork.LeaveRoom();
			return;
		}

		Debug.LogError("PUNS Connected to Room: " + (PhotonNetwork.playerList.Length));
		isConnected = true;
	
		if (customRoomCallback != null)
		{
			customRoomCallback();
			customRoomCallback = null;
			return;
		}

		if (photonConnector)
		{
			
			// isHost, set true in OnCreatedRoom, separates the room creator from the client that
			// joined it.
			if (!isHost)
			{
				if(photonView != null)
				{
					if(PhotonNetwork.room.playerCount >= 2)
					{
						FlurryAnalytics.Instance().LogEvent("Elo-MatchMaking_PlayerFound");
						CancelInvoke("FailSafeConnections");
						
						NetworkMatch.GetNetworkMatch().UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_MayFound"));
						// A fresh 8 s fail-safe covers the Hydra request; its callback cancels it
						// on both success and error.
						Invoke("FailSafeConnections",8);
						
						
						Client.Instance.Match.CreateNew(
							NetworkAccount.Instance.TwoPlayerRegularMatch,
							AgoraGames.Hydra.Models.Match.Access.Public, (AgoraGames.Hydra.Models.Match match, Request req) => {
								
								CancelInvoke("FailSafeConnections");
								if (req.HasError()) {
									Debug.LogError("Failed Match Setup: " + req.ErrorMessage);
									FailSafeConnections();
									return;
								}
								photonConnector.CurrentMatch = match;
								EventSystem.GlobalFire(this, EEventType.MATCHMAKING_COMPLETE);
							}
						);
					}
					else
					{
						FlurryAnalytics.Instance().LogEvent("Elo-MatchMaking_JoinedEmptyRoom");
						NetworkMatch.GetNetworkMatch().UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_Fail"));
						// A room with fewer than two players is abandoned, and matchmaking
						// restarts after 2 s.
						ResetPuns();
						Invoke("CustomMatchMakingElo",2);
					}
				}
				else
				{
					Debug.LogError("RPC call is null?!?!?");
				}
			}
			else
			{
				EventSystem.GlobalFire(this, EEventType.MATCHMAKING_TICK);
				// The host fires a tick each second until HydraMatchToJoin cancels FireTick or
				// ResetPuns runs.
				InvokeRepeating("FireTick",1,1);
			}
		}
	}
	
	void FireTick()
	{
		EventSystem.GlobalFire(this, EEventType.MATCHMAKING_TICK);
	}
	
	/// <summary>
	/// Sends only the match id to the other players, who load the full match in HydraMatchToJoin.
	/// </summary>
	public void SendHydraMatch()
	{
		photonView.RPC("HydraMatchToJoin", PhotonTargets.Others, new object[] {photonConnector.CurrentMatch.Id});
	}
	
	[RPC]
	private void HydraMatchToJoin(string matchId)
	{
		CancelInvoke("FireTick");
		// On a load error the match is not set and MATCHMAKING_COMPLETE is not fired.
		Client.Instance.Match.Load(matchId, (AgoraGames.Hydra.Models.Match match, Request req) => {
			
			if (req.HasError()) {
				Debug.LogError("Failed Load Match: " + req.ErrorMessage);
				return;
			}
			
			photonConnector.CurrentMatch = match;
			EventSystem.GlobalFire(this, EEventType.MATCHMAKING_COMPLETE);
		});
	}
	
	
	/// <summary>
	/// Sent reliably as event code 0, added to the room cache and delivered to the other players
	/// only.
	/// </summary>
	public void SendPunsData(Byte[] data, bool important = false)
	{
		RaiseEventOptions raiseEventOptions = new RaiseEventOptions() { CachingOption = EventCaching.AddToRoomCache, InterestGroup = 0, TargetActors = null,
			Receivers =  ExitGames.Client.Photon.ReceiverGroup.Others, SequenceChannel = 0 };
		
		PhotonNetwork.RaiseEvent(0, data, true, raiseEventOptions);
	}
	
	System.Collections.IEnumerator QuickResend(Byte[] data)
	{
		int quickTry = 2;    while (quickTry > 0)
		{
			yield return new WaitForSeconds(0.1f);
			PhotonNetwork.RaiseEvent(0, data, true, RaiseEventOptions.Default);
			quickTry--;
		}
	}
	
	/// <summary>
	/// Every received event is passed on, whatever its code, and its content is cast to a byte
	/// array.
	/// </summary>
	private void PacketProcessor(byte eventCode, object content, int sender)
	{
		GotEventMessagePacket((Byte[])content);
	}
	
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
	}
	
	private void GotEventMessagePacket(Byte[] packet)
	{
		if (networkMatch == null)
		{
			networkMatch = NetworkMatch.GetNetworkMatch();
			if (networkMatch == null)
			{
				Util.Log("PUNS: Couldn't find NetworkMatch");
				return;
			}
		}

		BinaryFormatter bf=new BinaryFormatter(); 
		// Deserialization goes through EventMessageBinder rather than the formatter's default type
		// lookup.
		bf.Binder = new EventMessageBinder();
		
		MemoryStream ms=new MemoryStream(packet);
		
		EventMessage eventMessage = (EventMessage)bf.Deserialize(ms);

		ms = null;
		bf = null;

		if (packet == null)
		{
			Util.Log("PUNS: No Data");
			return;
		}

		try
		{
			if (eventMessage == null)
				Util.Log("PUNS: message is null");
		}
		catch
		{
			Util.Log("Error: Problem with PUNS Data");
		}
		
		// Drops any message whose username matches the local account.
		if (!eventMessage.Username.Equals(NetworkAccount.Instance.Username))
		{
			networkMatch.PunsMessage(eventMessage);
		}

		packet = null;
	}
}
