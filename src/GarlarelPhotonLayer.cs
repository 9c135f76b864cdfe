/*
 * Wraps a Photon connection in one object that survives scene loads. It connects on Awake and
 * saves the joined room name in PlayerPrefs under "ActiveRoom". After a later connection it
 * rejoins that room if the room still appears in the room list. Photon calls back into
 * OnConnectedToPhoton, OnJoinedRoom, OnPhotonJoinRoomFailed and the other callbacks, which update
 * the public flags and invoke the Action handlers that other code assigns, while incoming events
 * pass through PacketProcessor to OnMessageHandler. After a disconnect that follows a lobby join,
 * Reconnect repeats every ReconnectTimeout seconds until connected or out of attempts, and Update
 * mirrors PhotonNetwork.connected into isConnected.
 */
using UnityEngine;
using System;
using System.Collections;
using NUtilities;
using System.Text;


public class GarlarelPhotonLayer : MonoBehaviour
{
	/// <summary>
	/// Severity passed to Log; only the three levels other than Log change how the text is shown.
	/// </summary>
	private enum LogLevel
	{
		Log,
		Warning,
		Error,
		Fatal
	}


	/// <summary>
	/// Set while the repeating Reconnect call runs; cleared by Reconnect or by Update once Photon
	/// reports a connection.
	/// </summary>
	public bool isReconnecting;
	/// <summary>
	/// Set after ReconnectAttemptMax failed tries and never cleared in this class, so
	/// OnDisconnectedFromPhoton starts no further automatic retries once it is true.
	/// </summary>
	public bool ReconnectFailed;
	
	public System.Action OnMaxClientsReachedHandler;
	public System.Action OnPhotonConnectFailedHandler;
	public System.Action OnRoomJoinedHandler;
	public System.Action OnRoomJoinFailedHandler;
	public System.Action OnRoomCreatedHandler;
	public System.Action<byte, object> OnMessageHandler;
	public System.Action OnReconnectToRoomHandler;
	public System.Action OnConnectedToLobbyHandler;

	public float VersionProtocol = 0.1f;
	public int ReconnectAttemptMax = 10;
	/// <summary>
	/// Seconds between Reconnect calls; with the defaults, tries run at 0, 10, … 90 s and the call
	/// at 100 s gives up.
	/// </summary>
	public float ReconnectTimeout = 10.0f;
	public int MaxClientsPerRoom = 2;
	public bool AutoReconnectToActiveGame = true;

	// For display only, we need this to be hooked up to an element for debugging
	public UITextList OutputPanel;

	public UIInput JoinRoomName; 

	/// <summary>
	/// True is reporting that player is connected to Photon network and is capable of using
	/// Photon network API (all events may potentially fail if the player is disconnected).
	/// </summary>
	public bool isConnected;

	/// <summary>
	/// True when player has joined the Photon lobby
	/// </summary>
	public bool isInLobby;

	/// <summary>
	/// True when player is in the Photon room
	/// </summary>
	public bool isInRoom;
	/// <summary>
	/// Set only in OnJoinedLobby; before the first lobby join, a disconnect starts no automatic
	/// reconnection.
	/// </summary>
	public bool allowReconnect;

	/// <summary>
	/// Current room ID the player is joined to
	/// </summary>
	public string CurrentRoom;

	RoomInfo activeRoom;

	/// <summary>
	/// When player is asking for the list of rooms, this list will be populated
	/// </summary>
	RoomInfo[] roomsList;

	PhotonNetwork.EventCallback messageRouteMethod;
	int reconnectCounter;
	/// <summary>
	/// Marks a join started from OnConnectedToPhoton, so OnJoinedRoom runs SyncStart instead of
	/// OnRoomJoinedHandler.
	/// </summary>
	bool isReconnectingToRoom;

	public bool GamePhotonRoomReady;
	/// <summary>
	/// Guards Update so GamePhotonRoomReady is raised once per room; cleared by LeaveRoom and
	/// OnJoinedLobby, while GamePhotonRoomReady itself is never reset here.
	/// </summary>
	bool isRoomReady;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		Connect();
	}

	void Log(string message, LogLevel level = LogLevel.Log)
	{
		// Warning, Error and Fatal wrap the text in the panel's colour markup, which [-] closes;
		// Log leaves the text unchanged.
		switch (level)
		{
		case LogLevel.Log:
			break;

		case LogLevel.Warning:
			message = "[FFFF00]" + message + "[-]";
			break;

		case LogLevel.Error:
			message = "[FF0000]" + message + "[-]";
			break;

		case LogLevel.Fatal:
			message = "[800000]" + message + "[-]";
			break;
		}

		// Without a panel, the text, markup included, goes to the Unity console.
		if (OutputPanel == null)
		{
			Debug.Log(message);
			return;
		}

		OutputPanel.Add(message);
	}

	public void SetPhotonMessageHandler(System.Action<byte, object> handler)
	{
		// A null handler is ignored, so the current one stays in place.
		if (handler != null)
		{
			this.OnMessageHandler = handler;
		}
	}

	void OnConnectedToPhoton()
	{
		Log(">>>>>>>>>>>>>>> Connection to photon successful");

		// An empty value means no room is saved; LeaveRoom deletes the key.
		string roomName = PlayerPrefs.GetString("ActiveRoom");
		if (!string.IsNullOrEmpty(roomName))
		{
			Log(" >>>>>>>>>>>>>>>>>>>>> This player is already in room: " + roomName);

			// doesRoomExist refreshes and scans the room list, so a saved room that is gone is not
			// joined, and its name stays saved.
			if (AutoReconnectToActiveGame && doesRoomExist(roomName))
			{
				isReconnectingToRoom = true;
				JoinRoom(roomName);
			}
		}
	}

	/// <summary>
	/// Installed as PhotonNetwork.OnEventCall by Connect; the sender id is dropped.
	/// </summary>
	void PacketProcessor(byte eventCode, object content, int sender)
	{
		if (OnMessageHandler != null)
		{
			OnMessageHandler(eventCode, content);
		}
	}

	public void LeaveRoom()
	{
		Debug.Log(">>>>>>>>>>>>>> Leaving Photon Room");
		PhotonNetwork.LeaveRoom();
		// Deleting the key stops OnConnectedToPhoton from rejoining this room after a later
		// connect.
		PlayerPrefs.DeleteKey("ActiveRoom");
		isRoomReady = false;
	}

	public void Connect()
	{
		try
		{
			// The event handler is installed only when ConnectUsingSettings returns true; a
			// SocketException is logged and not rethrown.
			if (PhotonNetwork.ConnectUsingSettings(VersionProtocol.ToString()))
			{
				Log("Connecting to Photon network");
				PhotonNetwork.OnEventCall = this.PacketProcessor;
			}
			else
			{
				Log("Failed to connect to Photon Network", LogLevel.Fatal);
			}
		}
		catch (System.Net.Sockets.SocketException ex)
		{
			Debug.LogError(ex);
		}	
	}
	
	public string CreateRoom(System.Action callback = null)
	{
		// A non-null callback replaces OnRoomCreatedHandler and stays set for later rooms.
		if (callback != null) this.OnRoomCreatedHandler = callback;

		if (!PhotonNetwork.inRoom)
		{
			System.Random random = new System.Random();

			string room = random.Next().ToString();

			Log("Create room: " + room);

			RoomOptions options = new RoomOptions();
			options.maxPlayers = MaxClientsPerRoom;
			options.isOpen = true;
			
			if (!PhotonNetwork.CreateRoom(room, options, TypedLobby.Default))
			{
				Log("Failed to create room: " + room + " the room already exists!", LogLevel.Error);
				return null;
			}
			else
			{
				// The name is saved at once, before OnCreatedRoom arrives, so a later connect can
				// rejoin it.
				CurrentRoom = room;
				PlayerPrefs.SetString("ActiveRoom", CurrentRoom);
				return CurrentRoom;
			}
		}
		else
		{
			Log("Attempted to create a room while being joined to a existing room!!!!!!", LogLevel.Error);
			return null;
		}
	}
	
	public void JoinRoom(string name)
	{
		joinPhotonRoom(name);
	}

	public void JoinRoomWithCallback(string name, System.Action callback = null)
	{
		// Unlike JoinRoom, this always replaces OnRoomJoinedHandler and clears it when callback is
		// null.
		OnRoomJoinedHandler = callback;
		joinPhotonRoom(name, callback);
	}
	
	void joinPhotonRoom(string name, System.Action callback = null)
	{
		
		if (!PhotonNetwork.inRoom)
		{
			Log("Joining room: " + name);
			if (!PhotonNetwork.JoinRoom(name))
			{
				Log("Failed to join room: " + name, LogLevel.Error);
			}
			
			// CurrentRoom and the saved name are set even when JoinRoom returns false;
			// OnPhotonJoinRoomFailed then uses CurrentRoom to report the failure.
			CurrentRoom = name;
			PlayerPrefs.SetString("ActiveRoom", CurrentRoom);
		}
		else
		{
			Log("Attempted to join a room while being joined to a existing room!!!!!!", LogLevel.Error);
		}
	}
	
	public void ListRooms()
	{
		roomsList = PhotonNetwork.GetRoomList();
	}
	
	/// <summary> 
	/// Sends the event packet over Photon PUN network.
	/// </summary> 
	/// <param name="message">EventPackage object with all necessary communicational payload</param>
	public void SendEvent(object message) 
	{
		// Every event is sent with code 0, unreliable, with default options.
		PhotonNetwork.RaiseEvent(0, message, false, RaiseEventOptions.Default);
	}

	/// <summary>
	/// Linear search of a freshly fetched room list for CurrentRoom; any exception, such as from a
	/// null list, is logged and yields null.
	/// </summary>
	RoomInfo getCurrentRoom()
	{
		ListRooms();

		try
		{
		Debug.Log(">>>>>>>>>>>>>>>>>> Searching for room");
		Debug.Log(">>>>>>>>>>>> " + roomsList.ToString());
			Debug.Log(">>>>>>>>>>>> " + ("" + roomsList.Length));
		for (int i=0; i<roomsList.Length; i++)
		{
			Debug.Log(">>>>>>>>>>>>>>>>>> " + roomsList[i].name + " == " + CurrentRoom);
		
			if (roomsList[i].name == CurrentRoom)
			{
				return roomsList[i];
			}
		}
		}
		catch (System.Exception ex)
		{
			Log("getCurrentRoom failed, possible empty room list", LogLevel.Log);
		}

		return null;
	}
	
	void OnReceivedRoomListUpdate()
	{
		Log("Got to room list update");
		roomsList = PhotonNetwork.GetRoomList();
		for (int i=0; i<roomsList.Length; i++)
		{
			Log(roomsList[i].name);
		}
	}
	
	void OnJoinedRoom()
	{
		isInRoom = true;
		// A rejoin skips OnRoomJoinedHandler and instead fires OnMaxClientsReachedHandler after
		// the 5 s wait in SyncStart.
		if (isReconnectingToRoom)
		{
			isReconnectingToRoom = false;
			StartCoroutine(SyncStart());
		}
		else
		{
			Log("Connected to Room " + CurrentRoom);
			if (OnRoomJoinedHandler != null)
			{
				OnRoomJoinedHandler();
			}
		}	
	}

	bool doesRoomExist(string roomId)
	{
		ListRooms();

		bool roomfound = false;
		for (int i=0; i<roomsList.Length; i++)
		{
			if (roomsList[i].name == roomId)
			{
				roomfound = true;
				break;
			}
		}
		return roomfound;
	}

	void OnPhotonJoinRoomFailed(object[] status)
	{
		RoomInfo currentRoom = null;

		bool foundRoom = false;
		// Scans the roomsList left by the last ListRooms or room list update; the list is not
		// refreshed here.
		for (int i=0; i<roomsList.Length; i++)
		{
			if (roomsList[i].name == CurrentRoom)
			{
				foundRoom = true;
				currentRoom = roomsList[i];
			}
		}

		// Full means playerCount equals maxPlayers, e.g. 2 of 2 with the default
		// MaxClientsPerRoom.
		if (currentRoom != null && currentRoom.playerCount == currentRoom.maxPlayers)
		{
			Log("Failed to join room " + CurrentRoom + ", the room is full");
			if (OnRoomJoinFailedHandler != null)
			{
				OnRoomJoinFailedHandler();
			}
			currentRoom = null;
			return;
		}

		// A room missing from the list also fires OnRoomJoinFailedHandler; a room that is found
		// but not full only logs.
		if (!foundRoom)
		{
			Log("Failed to join room " + CurrentRoom + ", the room no longer exists");
			if (OnRoomJoinFailedHandler != null)
			{
				OnRoomJoinFailedHandler();
			}
			currentRoom = null;

			return;
		}

		Log("Failed to join room " + CurrentRoom);
	}

	void OnJoinedLobby()
	{
		isInLobby = true;
		allowReconnect = true;
		isRoomReady = false;
		
		Log(">>>>>>>>>>>>>>>>>>> Joined Master Lobby");
		if (OnConnectedToLobbyHandler != null)
		{
			OnConnectedToLobbyHandler();
		}
	}

	void Start()
	{
	}


	void OnCreatedRoom()
	{
		Log(">>>>>>>>>>>>>>>>>>> Created room");

		if (OnRoomCreatedHandler != null)
		{
			OnRoomCreatedHandler();
		}
	}

	void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		Log("Failed to connect to photon, reason: " + cause.ToString());
		if (OnPhotonConnectFailedHandler != null)
		{
			OnPhotonConnectFailedHandler();
		}
	}

	void OnDisconnectedFromPhoton()
	{
		Log("Disconnected from photon attempting to reconnect...");

		if (!allowReconnect)
		{
			Log("Don't allow reconnect at all");
			return;
		}


		if (!isReconnecting && !ReconnectFailed)
		{
			isReconnecting = true;
			reconnectCounter = 0;
			// Only one repeating schedule runs: isReconnecting blocks further starts, and
			// ReconnectFailed blocks them for good.
			InvokeRepeating("Reconnect", 0, ReconnectTimeout);
		}
	}

	void Reconnect()
	{
		// A connection seen by Update ends reconnecting, but the repeating invoke is not cancelled
		// here, so later calls just return.
		if (isConnected)
		{
			isReconnecting = false;
			return;
		}

		if (reconnectCounter >= ReconnectAttemptMax)
		{
			// CancelInvoke with no argument stops every pending Invoke on this component.
			CancelInvoke();
			Log("Auto Reconnect failed, manual reconnect is required!");
			ReconnectFailed = true;
			isReconnecting = false;
			return;
		}

		Connect();
		// Counts each Connect call, whether or not it succeeded.
		reconnectCounter++;
	}

	public IEnumerator SyncStart()
	{
		yield return new WaitForSeconds(5.0f);

		if (OnMaxClientsReachedHandler != null)
		{
			OnMaxClientsReachedHandler();
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if (PhotonNetwork.connected)
		{
			isConnected = true;
			isReconnecting = false;

		}
		else
		{
			isConnected = false;
		}


		// Fires when exactly one other player is present; isRoomReady stops it repeating until
		// LeaveRoom or OnJoinedLobby clears the flag.
		if (PhotonNetwork.otherPlayers.Length == 1 && !isRoomReady)
		{
			isRoomReady = true;
			Debug.LogError("I would be starting the game in a Photon only situation");
			GamePhotonRoomReady = true;
		}


	}


}
