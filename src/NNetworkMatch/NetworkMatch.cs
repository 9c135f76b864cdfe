using UnityEngine;
using System.Collections;

using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using NEventSystem;

using AgoraGames.Hydra;
using System.Collections.Generic;
using NorraRel;

using NTimeline;
using AgoraGames.Hydra.Models;


using NNetworkAccount;
using TNet;

namespace NNetworkMatch
{
    public class NetworkMatch : NListeningComponent.ListeningComponent
    {
        #region Singleton
        static NetworkMatch networkMatch;
        public static NetworkMatch GetNetworkMatch()
        {
            return NetworkMatch.networkMatch;
        }

        public AgoraGames.Hydra.Models.Match GetCurrentMatch()
        {
            return match;
        }

        public bool IsFriendMatch()
        {
            if (match == null)
            {
                return true;
            }
            else if (match.Template.Slug.Equals(NetworkAccount.Instance.TwoPlayerFriendMatch))
            {
                return true;
            }

            return false;
        }


        void Awake()
        {
            GameObject go;

            NetworkMatch.networkMatch = this;

            sentMessages = new Dictionary<int, EventMessage>();
            receiveBuffer = new Dictionary<int, EventMessage>();
            StartCoroutine(GetIPs());
            UpdateStatus("network awake");

            hydraConn = FindObjectOfType<MM_HydraConnector>();
            if (hydraConn == null)
            {
                go = new GameObject("HydraConnector");
                hydraConn = go.AddComponent<MM_HydraConnector>();
                go = null;
            }
            photonConn = FindObjectOfType<MM_PhotonConnector>();
            if (photonConn == null)
            {
                go = new GameObject("HydraConnector");
                photonConn = go.AddComponent<MM_PhotonConnector>();
                go = null;
            }
        }
        #endregion
        #region Methods


        IEnumerator GetIPs()
        {
            TNet.Tools.ResolveIPs();
            yield return null;
        }


        void EnterMatchmakingQuickPlay()
        {
            networkStatus.text = "Entering matchmaking...";
            photonConn.StartMatchmaking(false);

            FlurryAnalytics.Instance().LogEvent("Elo-MatchMaking_Started");
            FlurryAnalytics.Instance().LogTimedEvent("Elo-MatchMaking_Time");
        }


        void StartingMatchWithPlayer(AgoraGames.Hydra.Models.Match m)
        {
            NUtilities.Util.LogDebug(NUtilities.ELogTag.NETWORK_MATCH,"Entering Friend Match");
            NetworkAccount.Instance.PendingInviteMatch = null;
                    
            //if we already have connections created on photon
            if (m.CurrentPlayers.Count >= 1)
            {
                NEventSystem.EventSystem.GlobalFire(this.gameObject, new NetworkStatusMessage(string.Format("Joining room {0}...", m.Name)));   
                
                if(TNManager.isConnected)
                {
                    TNManager.Disconnect();    
                }
                
                match = m;
                JoinMatch(false, false);
            }
            else
            {
                match = m;
                NEventSystem.EventSystem.GlobalFire(this.gameObject, new NetworkStatusMessage(string.Format("Creating room {0}...", match.Name)));
                
                if(TNManager.isConnected)
                {
                    TNManager.Disconnect();    
                }
                
                JoinMatch(false, false);
            }
        }

        void DelayJoinMatch()
        {
            JoinMatch(false, false);
        }

        bool Match_PlayerJoined(MatchPlayerNotificationArgs args)
        {
            UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_Entered").Replace("<USERNAME>", args.Player.Identity.UserName));
            if (args.Player.Identity.UserName.Equals(Client.Instance.MyAccount.Identity.UserName))
                return true;

            NEventSystem.EventSystem.GlobalFire(this.gameObject, new NetworkStatusMessage(string.Format("Creating room {0}...", match.Name)));
            if(TNManager.isConnected)
            {
                TNManager.Disconnect();    
            }
            
            args.Match.PlayerJoined -= Match_PlayerJoined;
            match = args.Match;
            JoinMatch(false, true);
            return true;
        }

        public void PeerBytesMessage(byte[] data)
        {
            OnByteMessage(data, 1);
        }

        public void PunsBytesMessage(byte[] data)
        {
            OnByteMessage(data, 2);
        }
        
        public void PunsMessage(NEventSystem.EventMessage punsMsg)
        {
            OnByteMessage(null, 2, punsMsg);
        }

        IEnumerator CheckForMissingMessages(int networkOrder)
        {
            yield return new WaitForSeconds(0.5f);

            if (receiveBuffer != null && receiveBuffer.Count > 0)
            {
                
                for (int i = 0; i < networkOrder; i++)
                {
                    
                    if (!receiveBuffer.ContainsKey(i))
                    {
                        NUtilities.Util.Log("Requesting resend {0}", i);

                        // look ahead for the end of the run of missing messages to resend
                        int last = i + 1;
                        while (last < networkOrder && !receiveBuffer.ContainsKey(last))
                        {
                            last++;
                        }
                        Debug.LogError("Missing Packet: " + i);
                        EventSystem.GlobalFire(this.gameObject, new RequestResendMessage(i, last - i));
                        
                        i = last;
                    }
                }
            }
            yield return new WaitForSeconds(0.1f);
            isCheckingForMissingPacket = false;
        }

        void ReceiveMessage(EventMessage message)
        {

            if (receiveBuffer == null)
            {
                receiveBuffer = new Dictionary<int, EventMessage>();
            }
            
            receiveBuffer.Add(message.NetworkOrder, message);
            receivedNetworkOrder = Math.Max(receivedNetworkOrder, message.NetworkOrder);
            EventSystem.GetByRemoteId(message.EventSystemId).Fire(this.gameObject, message);
        }

        private void OnByteMessage(byte[] data, bool reliable)
        {
            OnByteMessage(data);
        }

        private void OnByteMessage(byte[] data, int connectionType = 0, EventMessage msg = null)
        {
            // deserialize
            EventMessage message = null;
            if(msg != null)
            {
                message = msg;
            }
            else
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new EventMessageBinder();
                MemoryStream memstream = new MemoryStream(data);
                message = (EventMessage)formatter.Deserialize(memstream);
                memstream = null;
                formatter = null;
            }
            
            message.Remote = true;

            // ignore duplicate messages
            if (receivedEvents.ContainsKey(message.NetworkOrder))
            {
                return;
            }

            receivedEvents[message.NetworkOrder] = true;
            
            try
            {
                if (message.GetType() != typeof(NGridBuilding.BuildingStateMessage))
                {
                }
            }
            catch
            {
                Debug.LogError("Message Type Error - Not Event Message Type: " + connectionType);
                return;
            }
            
            if (message.GetType() != typeof(NGridBuilding.BuildingStateMessage))
            {
                if (connectionType == 2)
                {
                    NUtilities.Util.Log("PUNS: Received message {0} {1}", message.NetworkOrder, message);
                    if (!networkTypeLabel.text.Equals("Puns - R"))
                    {
                        networkTypeLabel.text = "Puns - R";
                    }
                }
                else if(connectionType == 1)
                {
                    NUtilities.Util.Log("Peer: Received message {0} {1}", message.NetworkOrder, message);
                    if (!networkTypeLabel.text.Equals("P2P - R"))
                    {
                        networkTypeLabel.text = "P2P - R";
                    }
                }
                else
                {
                    NUtilities.Util.Log("Hydra: Received message {0} {1}", message.NetworkOrder, message);
                    if (!networkTypeLabel.text.Equals("Hydra - R"))
                    {
                        networkTypeLabel.text = "Hydra - R";
                    }
                }
            }
            

            // send to event system
            ReceiveMessage(message);
        }

        public void UpdateStatus(string newStatus)
        {
            this.status = newStatus;
            UpdateGameLabel();
        }

        void UpdateGameLabel()
        {
            if(networkStatusDetailed != null)
            {
                networkStatusDetailed.text = status;
            }
            
            if (gameLabel == null)
                return;
            


            if (Client.Instance != null && Client.Instance.MyProfile != null && Client.Instance.MyProfile.Account != null && Client.Instance.MyProfile.Account.Identity != null)
            {
                gameLabel.text = "[" + Client.Instance.MyProfile.Account.Identity.UserName + " " + Client.Instance.MyProfile.Account.Presence.ToString() + ":" + this.status + "]";
            }

            if (match == null)
            {
                gameLabel.text += "---";
                return;
            }

            gameLabel.text += match.Name;

            if (match.RealtimeSession != null)
            {
                List<string> userNames = new List<string>();
                foreach (var x in match.RealtimeSession.Players)
                {
                    userNames.Add(x.Value.Identity.UserName);
                }

                if (userNames.Count > 1)
                {
                    gameLabel.text += string.Format(" - {0} vs. {1}", userNames[0],
                        userNames[1]);
                }
                else if (match.RealtimeSession.Players.Count > 0)
                {
                    gameLabel.text += string.Format(" - {0}", userNames[0]);
                }
            }
        }

        private void JoinMatch(bool forceRetry = true, bool useHydraRealtime = true)
        {
            UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_Attempt"));
            NUtilities.Util.LogDetail(NUtilities.ELogTag.NETWORK_MATCH, "JoinMatch");
            match.Join(delegate(AgoraGames.Hydra.Request joinRequest)
            {

                NUtilities.Util.LogDetail(NUtilities.ELogTag.NETWORK_MATCH, "JoinMatch - Join finished");

                if (joinRequest.HasError())
                {
                    UpdateStatus("errors joining match: " + joinRequest.ErrorMessage);
                    NUtilities.Util.Log(joinRequest.ErrorMessage.ToString());
                    RestartMatchMaking();
                    
                }
                else
                {   
                    if(NetworkAccount.Instance.customMatch != null)
                    {
                        UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_SuccessFriend"));
                    }
                    else
                    {
                        UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_Success"));
                    }
                    
                    NUtilities.Util.Log("No Errors found onf Join Match");
                    UpdateGameLabel();
                    
                    if (useHydraRealtime)
                    {
                        Debug.LogError("Using Hydra Realtime");
                        JoinSession();
                    }
                    else
                    {
                        enterMatchTime = System.DateTime.Now;
                        inMatchmaking = true;
                        NUtilities.Util.LogDetail(NUtilities.ELogTag.NETWORK_MATCH,"Player Connected");
                        Debug.LogError("Player Count pre Match: " + match.CurrentPlayers.Count);
                        if (match.CurrentPlayers.Count >=2 && !matchStarted)
                        {

                            if(NetworkAccount.Instance.customMatch != null)
                            {
                                if(PunsNetworkManager.Instance().isConnected == false)
                                {
                                    PunsNetworkManager.Instance().JoinRoom(match.Data["room"].ToString(), CustomGameSetupPostPuns);
                                }
                            }
                            else
                            {
                                UpdateGameLabel();
                                NUtilities.Util.LogDetail(NUtilities.ELogTag.NETWORK_MATCH,"Detected 2 players on player connect");

                                pingStart = System.DateTime.Now;

                                UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_Arrived"));
                                
                                Invoke("CheckPhotonSessionAndRestart", 10f); //insurance that nothing is broken
                                EventSystem.GlobalFire(this.gameObject, new PingMessage(EEventType.PING, NetworkAccount.Instance.Username));
                            }
                        }
                        else
                        {
                            
                                UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_Sending"));

                                //Sends PUNs event to subscribers
                                if(NetworkAccount.Instance.customMatch != null)
                                {
                                    return;
                                }
                                PunsNetworkManager.Instance().SendHydraMatch();
                        }
                    }
                }
            });
        }
        
        private void CustomGameSetupPostPuns()
        {
            UpdateGameLabel();
            NUtilities.Util.LogDetail(NUtilities.ELogTag.NETWORK_MATCH,"Detected 2 players on player connect");

            pingStart = System.DateTime.Now;

            UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_Arrived"));

            Invoke("CheckPhotonSessionAndRestart", 10f); //insurance that nothing is broken
            EventSystem.GlobalFire(this.gameObject, new PingMessage(EEventType.PING, NetworkAccount.Instance.Username));
        }

        public void CancelMatchMaking()
        {
            UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_Cancel"));

            LeaveSession();
            

            if (match != null)
            {
                if(currentMatchMakingRequest != null)
                {
                    AgoraGames.Hydra.Client.Instance.MatchMaking.Cancel(currentMatchMakingRequest, delegate(Request request)
                    {
                        if (request.HasError())
                        {
                            Debug.Log("CANCEL ERROR: " + request.ErrorMessage);
                        }
                        currentMatchMakingRequest = null;
                    });
                }
                
                match.Leave(delegate(AgoraGames.Hydra.Request request)
                {
                    if (request.HasError())
                    {
                        Debug.Log("LEAVE ERROR: " + request.ErrorMessage);
                    }     
                    UpdateGameLabel();
                });
                match = null;

            }
            else
            {
                if(currentMatchMakingRequest != null)
                {
                    AgoraGames.Hydra.Client.Instance.MatchMaking.Cancel(currentMatchMakingRequest, delegate(Request request)
                    {
                        if (request.HasError())
                        {
                            Debug.Log("CANCEL ERROR: " + request.ErrorMessage);
                        }
                        currentMatchMakingRequest = null;
                    });
                }
                
                UpdateGameLabel();
            }
        }
        
        public void RestartMatchMaking()
        {
            UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_Restart"));

            LeaveSession();
            

            if (match != null)
            {
                if(currentMatchMakingRequest != null)
                {
                    AgoraGames.Hydra.Client.Instance.MatchMaking.Cancel(currentMatchMakingRequest, delegate(Request request)
                    {
                        currentMatchMakingRequest = null;
                    });
                }
                
                match.Leave(delegate(AgoraGames.Hydra.Request request)
                {
                        NetworkAccount.Instance.ReLogin(delegate (bool reLoginSuccess) 
                        {
                            Invoke("EnterMatchmakingQuickPlay", 2f);
                            UpdateGameLabel();
                        });    
                });
                match = null;

            }
            else
            {
                if(currentMatchMakingRequest != null)
                {
                    AgoraGames.Hydra.Client.Instance.MatchMaking.Cancel(currentMatchMakingRequest, delegate(Request request)
                    {
                        currentMatchMakingRequest = null;
                    });
                }
                NetworkAccount.Instance.ReLogin(delegate (bool reLoginSuccess) 
                {
                    Invoke("EnterMatchmakingQuickPlay", 1.5f);
                    UpdateGameLabel();
                }); 
            }
            
            
        }
        
        private void CheckPhotonSessionAndRestart()
        {
            if (PhotonNetwork.room.playerCount < 2 && !matchStarted)
            {
                LeaveSession();
                match = null;
                
                Invoke("EnterMatchmakingQuickPlay", 2f);
            }
        }
        
        private void CheckSessionAndRestart()
        {
            if (match.RealtimeSession.Players.Count < 2 && !matchStarted)
            {
                LeaveSession();
                match.Leave(delegate(AgoraGames.Hydra.Request request)
                {
                    NetworkAccount.Instance.ReLogin(delegate (bool reLoginSuccess) 
                    {
                        Invoke("EnterMatchmakingQuickPlay", 2f);
                        UpdateGameLabel();

                    });                        
                });
                match = null;
            }
        }
        
        private void MatchmakingComplete(MatchMakingRequest mmRequest)
        {
            UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_Complete"));
        }

        void Update()
        {
        }
        
        
        void OnMatchmakingTick(object sender, EventMessage message)
        {
            networkStatus.text = "Looking for an opponent";
            
            tickCycle++;
            if (tickCycle > 3)
            {
                tickCycle = 0;
            }
            for (int i = 0; i < tickCycle; i++)
            {
                networkStatus.text += '.';
            }
            timeWithoutTick = 0f;
            Debug.Log("Match Making Tick");
        }
                

        private void MatchmakingTick(MatchMakingRequest mmRequest)
        {
            networkStatus.text = "Looking for an opponent";
            
            tickCycle++;
            if (tickCycle > 3)
            {
                tickCycle = 0;
            }
            for (int i = 0; i < tickCycle; i++)
            {
                networkStatus.text += '.';
            }
            timeWithoutTick = 0f;
            Debug.Log("Match Making Tick");
        }

        private void MatchmakingTimeout(MatchMakingRequest mmRequest)
        {
            networkStatus.text = "Could not find a match. Retrying...";
            UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_Timeout"));
            NUtilities.Util.Log("Match Making Timeout");
            Client.Instance.MatchMaking.Cancel(mmRequest, delegate(Request request2)
            {

            });
            
            NetworkAccount.Instance.ReLogin(delegate (bool reLoginSuccess) 
                {
                    Invoke("EnterMatchmakingQuickPlay", 2f);
                });                        
            
        }
        
        private void MatchmakingCancel(MatchMakingRequest mmRequest)
        {
            UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_Cancel"));
            NUtilities.Util.Log("Match Making Cancelled");
        }
        private void JoinSession()
        {
            NUtilities.Util.LogDetail(NUtilities.ELogTag.NETWORK_MATCH, "JoinSession");
            match.JoinSession();
            if (match.RealtimeSession != null)
            {
                UpdateStatus("joining session: realtime session found");
                NUtilities.Util.LogDetail(NUtilities.ELogTag.NETWORK_MATCH,"JoinSession realtime session not null");
                match.RealtimeSession.Joined += OnJoinSession;
                match.RealtimeSession.PlayerConnected += OnPlayerConnect;
                match.RealtimeSession.MessageRecieved += OnByteMessage;
            }
            else
            {
                UpdateStatus("joining session: realtime session not found");
            }
        }

        private void LeaveSession()
        {
            UpdateStatus("leaving session");
            NUtilities.Util.LogDetail(NUtilities.ELogTag.NETWORK_MATCH, "LeaveSession");
            PunsNetworkManager.Instance().ResetPuns();

            receiveBuffer = null;
            sentMessages = null;

            if (match != null && match.RealtimeSession != null)
            {
                NUtilities.Util.LogDetail(NUtilities.ELogTag.NETWORK_MATCH, "LeaveSession: match not null and realtime session not null");
                match.RealtimeSession.Joined -= OnJoinSession;
                match.RealtimeSession.PlayerConnected -= OnPlayerConnect;
                match.RealtimeSession.MessageRecieved -= OnByteMessage;

                match.RealtimeSession.LeaveSession();
            }
        }

        private void OnJoinSession(bool success)
        {
            UpdateStatus("session joined");

            enterMatchTime = System.DateTime.Now;

            inMatchmaking = true;

            string update = string.Format("In room {0}: ", match.Name);
            foreach (var x in match.RealtimeSession.Players)
            {
                update += x.Value.Identity.UserName;
                update += " ";
            }

            NEventSystem.EventSystem.GlobalFire(this.gameObject, new NetworkStatusMessage(update));

            NUtilities.Util.LogDetail(NUtilities.ELogTag.NETWORK_MATCH, "OnJoinSession");

            UpdateGameLabel();

            enterMatchTime = System.DateTime.Now;
            

            if (match.RealtimeSession.Players.Count >=2 && !matchStarted)
            {
                NUtilities.Util.LogDetail(NUtilities.ELogTag.NETWORK_MATCH,"Detected 2 players on join session");
            }

            if(NetworkAccount.Instance.customMatch == null)
            {
                StartCoroutine("SessionJoinCheck");
            }
            
        }

        private void OnPlayerConnect(AgoraGames.Hydra.RealtimePlayer player)
        {
            UpdateStatus("player connected: " + player.Identity.UserName);
            NUtilities.Util.LogDetail(NUtilities.ELogTag.NETWORK_MATCH, "OnPlayerConnect");

            if (match.RealtimeSession.Players.Count >=2 && !matchStarted)
            {
                StopCoroutine("SessionJoinCheck");
                UpdateGameLabel();
                NUtilities.Util.LogDetail(NUtilities.ELogTag.NETWORK_MATCH,"Detected 2 players on player connect");

                pingStart = System.DateTime.Now;
                
                EventSystem.GlobalFire(this.gameObject, new PingMessage(EEventType.PING, NetworkAccount.Instance.Username));
            }
        }

        private IEnumerator SessionJoinCheck()
        {
            int waitfor = 10;
            string dots = ".";
            string msg = "session joined";

            for(int i = 0; i < waitfor; i++)
            {
                if(i < 3)
                {
                    msg += dots;
                    UpdateStatus(msg);
                }
                else if (i == 3)
                {
                    msg = "Pending Player Connection";
                    UpdateStatus(msg);
                }
                else if(i > 3 && i < 8)
                {
                    msg += dots;
                    UpdateStatus(msg);
                }
                else
                {
                    UpdateStatus(LocalizationController.Instance().LocalizedString("LOC_KEY_MM_Restart"));
                }

                yield return new WaitForSeconds(1f);
            }

            if(match.RealtimeSession.Players.Count < 2 && !matchStarted)
            {
                if(currentMatchMakingRequest == null)
                {
                    UpdateStatus("Reconnecting to Matchmaking...");
                    NetworkAccount.Instance.ReLogin(delegate (bool reLoginSuccess) 
                    {
                        Invoke("EnterMatchmakingQuickPlay", 2f);
                    });
                }
                else
                {
                    currentMatchMakingRequest.CancelRequest();
                    currentMatchMakingRequest = null;
                    UpdateStatus("Reconnecting to Matchmaking...");
                    NetworkAccount.Instance.ReLogin(delegate (bool reLoginSuccess) 
                    {
                        Invoke("EnterMatchmakingQuickPlay", 2f);
                    });
                }


                
            }
        }
        
        IEnumerator ForceDelaySend(EventMessage message)
        {
            yield return new WaitForSeconds(0.1f);
            SendNetworkMessage(message);
        }
        
        private void Send(byte[] message, bool important = false)
        {
            if (PhotonNetwork.room == null)
            {
                Debug.Log("PUNS Room is Null");
            }

            if (PhotonNetwork.room != null && PhotonNetwork.playerList.Length >= 2)
            {
                PunsNetworkManager.Instance().SendPunsData(message, important);
                if (!networkTypeLabel.text.Equals("PUNS - S"))
                {
                    networkTypeLabel.text = "PUNS - S";
                }
            }
            else if (TNManager.isConnected && PeerNetworkManager.GetAllClientsCount() >= 2)
            {
                BinaryWriter writer = TNManager.BeginSend(TNet.Packet.Broadcast);
                writer.Write(message.Length);
                writer.Write(message);
                TNManager.EndSend(); 
                
                if (!networkTypeLabel.text.Equals("P2P - S"))
                {
                    networkTypeLabel.text = "P2P - S";
                }
            }
            
            else if(match != null && match.RealtimeSession != null) 
            {
                if (TNManager.isConnected)
                {
                    foreach(TNet.Player player in TNManager.players)
                    {
                        NUtilities.Util.Log("!!!Not Using Peer!! - " + player.name);
                    }
                }
                if (!networkTypeLabel.text.Equals("Hydra - S"))
                {
                    networkTypeLabel.text = "Hydra - S";
                }
                
                match.RealtimeSession.SendOther(message, true);
            }
            else
            {
                NUtilities.Util.Log("!!!No Case for Sending Data!!");
            }
        }

        private void SendNetworkMessage(EventMessage message)
        {
            if (lastSent != null)
            {
                lastSent.text = message.NetworkOrder.ToString() + " " + ((NEventSystem.EEventType)message.EventType).ToString();
            }

            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();

            message.Username = NetworkAccount.Instance.Username;
            
            formatter.Serialize(stream, message);

            if (message.EventType != (int)EEventType.HEARTBEAT)
            {
                if (lastSentPacket + 1 < message.NetworkOrder)
                {
                    StartCoroutine(ForceDelaySend(message));
                }
                else
                {
                    Send(stream.GetBuffer(), true);
                    lastSentPacket = message.NetworkOrder;
                }
            }
            else
            {
                Send(stream.GetBuffer(), false);
                lastSentPacket= message.NetworkOrder;
            }
            
            stream.Dispose();
            stream = null;
            formatter = null;
            if (sentCount != null)
            {
                sentCount.text = networkOrder.ToString();
            }
        }

        private void OnEvent(object sender, EventMessage message)
        {
            if (message.Remote)
            {
                return;
            }

            if (sentMessages == null)
            {
                sentMessages = new Dictionary<int, EventMessage>();
            }

            try
            {
                sentMessages.Add(message.NetworkOrder, message);
                SendNetworkMessage(message);
            }
            catch
            {
                Debug.LogError("Failed adding to sentMessages, Might be duplicate Key, Sending anyways");
                SendNetworkMessage(message);
            }
        }

        IEnumerator WaitSend(EventMessage message)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(this.minFakeLag,this.maxFakeLag));
            NUtilities.Util.Log("{0}: Sending {1}", message.NetworkOrder, (EEventType) message.EventType);

            if (lastSent != null)
            {
                lastSent.text = message.NetworkOrder.ToString();
            }

            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            message.Username = NetworkAccount.Instance.Username;
            formatter.Serialize(stream, message);

            Send(stream.GetBuffer());
            stream = null;
            formatter = null;

            if (sentCount != null)
            {
                sentCount.text = message.NetworkOrder.ToString();
            }

            yield return null;
        }

        private void OnNewEventSystem(object sender, EventMessage message)
        {
            EventSystemMessage eventSystemMessage = (EventSystemMessage)message;
            
            for (int i = 0; i < reflectedEvents.Count; i++)
            {
                eventSystemMessage.EventSystem.Listen((int)reflectedEvents[i], OnEvent, true);
            }
        }

        private void OnDestroyEventSystem(object sender, EventMessage message)
        {
            EventSystemDestroyMessage eventSystemMessage = (EventSystemDestroyMessage)message;
            for (int i = 0; i < reflectedEvents.Count; i++)
            {
                eventSystemMessage.EventSystem.StopListening((int)reflectedEvents[i], OnEvent);
            }
        }

        private void OnPing(object sender, EventMessage message)
        {
            if (!message.Remote)
            {
                return;
            }

            EventSystem.GlobalFire(this.gameObject, new PingMessage(EEventType.PING_REPLY, NetworkAccount.Instance.Username,TNet.Tools.externalAddress.ToString(),TNet.Tools.localAddress.ToString()));
            NUtilities.Util.Log("OnPing: start match");
            StartMatch();
        }

        private void OnPingReply(object sender, EventMessage message)
        {
            CancelInvoke("CheckPhotonSessionAndRestart");

            if (!message.Remote)
            {
                return;
            }

            PingMessage pingReply = (PingMessage)message;

            if(pingReply != null)
            {   
                if(pingReply.Username != null && pingReply.IPAddress != null)
                {
                    NUtilities.Util.Log("Ping DATA: " + pingReply.Username + " at " + pingReply.IPAddress + " / Local: " + pingReply.IPAddressLocal);
                    if(TNet.Tools.externalAddress.ToString().Equals(pingReply.IPAddress))
                    {
                        NUtilities.Util.Log("Peer: Connecting Local");
                        otherPlayerIP = pingReply.IPAddressLocal;
                    }
                    else
                    {
                        NUtilities.Util.Log("Peer: Connecting External");
                        otherPlayerIP = pingReply.IPAddress;
                    }
                }
                else
                {
                    NUtilities.Util.Log("Ping DATA: Error no DATA");
                }
            }
            else
            {
                Debug.LogError("PingReply Obj is null");
            }
            
            NUtilities.Util.Log("OnPingReply: start match");
            StartMatch();

            DateTime now = System.DateTime.Now;
            
            float elapsedSeconds = (float)(now - pingStart).TotalMilliseconds / (2f * 1000f);
            
            Timeline.Instance.CurrentTime = elapsedSeconds;
        }
        
        void ConnectToClient()
        {
            if (!TNManager.isConnected && peerTimeoutAttempts > 0)
            {
                NUtilities.Util.Log("Trying to Connect To Client: " + otherPlayerIP);
                Invoke("ConnectToClient", peerConnectionDelay);
                TNManager.Connect(otherPlayerIP + ":" + gameServerPort);
                peerTimeoutAttempts--;
            }
            else if(peerTimeoutAttempts == 0)
            {
                NUtilities.Util.Log("Timeout Peer Retry");
            }
            else
            {
                NUtilities.Util.Log("Is Connected to Client Already");   
            }
        }

        void ConnectToSelf()
        {
            if (!TNManager.isConnected && peerTimeoutAttempts > 0)
            {
                NUtilities.Util.Log("Trying to Connect To Self");
                Invoke("ConnectToSelf", peerConnectionDelay);
                TNManager.Connect(TNet.Tools.localAddress.ToString() + ":" + gameServerPort);
                peerTimeoutAttempts--;
            }
            else if(peerTimeoutAttempts == 0)
            {
                NUtilities.Util.Log("Timeout Peer Retry");
            }
            else
            {
                NUtilities.Util.Log("Is Connected to Self Already");   
            }

        }

        void StartMatch()
        {
            
            if (!inMatchmaking)
            {
                Debug.Log("Already Started Match");
                return;
            }
            
            if(PunsNetworkManager.Instance().isHost)
            {
                PhotonNetwork.room.open = false;
            }
            NetworkAccount.Instance.blockDestoriesCount = 0;
            UpdateStatus("starting game");
            if (PlayerPrefs.GetInt("Everyplay", 0) == 1)
            {
                SocialManager.StartVideoReplay();
            }

            var building = NGridBuilding.GridBuilding.PlayerBuilding;
            var itemDict = GameDataManager.Instance().placeableItemsDictionary;
            var itemsUsed = new Dictionary<PlaceableItems, int>();
            foreach (var block in building.Blocks)
            {
                NGridBlocks.GridBlock gridBlock = block.Value;
                PlaceableItems item = GameDataManager.BlockTypeToPlaceableItems(gridBlock.BlockType);
                ItemModel itemModel = itemDict[item];

                if (itemModel.isCraftable)
                {
                    if (itemsUsed.ContainsKey(item))
                        itemsUsed[item]++;
                    else
                        itemsUsed[item] = 1;
                }
            }
            
            if (IsFriendMatch())
            {
                Debug.LogError("Friend Match Not removing items");
            }
            else
            {
                NetworkAccount.Instance.ReducePlaceableItemBluk(itemsUsed, UpdateUserData);
            }

            inMatchmaking = false;

            if (!PunsNetworkManager.Instance().isHost) 
            {
                match.Load(delegate(AgoraGames.Hydra.Request request)
                {
                    if (request.HasError())
                    {
                        Debug.Log("Error: " + request.ErrorMessage);
                    }
                    else
                    {
                        StartPreload();    
                    }

                });
            } 
            else
            {
                StartPreload();
            }
        }
        
        private void StartPreload()
        {
            var names = new List<string>();
            var ids = new List<string>();

            elo1 = "1200";
            elo2 = "1200";

            introManager.playerOneTitleLabel.text = string.Empty;
            introManager.playerOneRankLabel.text = string.Empty;
            introManager.playerTwoTitleLabel.text = string.Empty;
            introManager.playerTwoRankLabel.text = string.Empty;

            foreach (var p in match.CurrentPlayers)
            {
                if (p.Identity.UserName.Equals(NetworkAccount.Instance.Username))
                {
                    try
                    {
                        names.Insert(0, p.Identity.UserName);
                        ids.Insert(0, p.Id);
                    }
                    catch
                    {
                        ids.Add(p.Id);
                        names.Add(p.Identity.UserName);
                    }
                }
                else
                {
                    ids.Add(p.Id);
                    names.Add(p.Identity.UserName);
                }
            }

            introManager.playerOneTitleLabel.text = "Loading";
            introManager.playerTwoTitleLabel.text = "Loading";
            introManager.playerOneRankLabel.gameObject.SetActive(false);
            introManager.playerTwoRankLabel.gameObject.SetActive(false);

            preloadCount = 0;

            Client.Instance.Profile.Load(ids[0], delegate(Profile profile, AgoraGames.Hydra.Request request)
            {

                if (request.HasError())
                {
                    Debug.Log("Error: " + request.ErrorMessage);
                }

                try
                {
                    if (profile != null)
                    {
                        introManager.playerOneTitleLabel.text = profile["data.inventory.PlayerTitle"].ToString();
                        introManager.playerOneRankLabel.text = string.Empty + LevelManager.GetLevelValue(int.Parse(profile["data.inventory.PlayerRank"].ToString()));
                        elo1 = string.Empty + profile["matches." + NetworkAccount.Instance.TwoPlayerRegularMatch + ".rank"].ToString();
                        try
                        {
                            foreach (Trophy t in TrophyManager.achievements)
                            {
                                if (t.Name.Equals(profile["data.inventory.PlayerTitle"].ToString()))
                                {
                                    introManager.playerOneBanner.spriteName = t.spriteName;
                                    break;
                                }
                            }
                        }
                        catch
                        {
                            Debug.Log("Error P with Achievement Image");
                        }
                    }
                    else
                    {
                        Debug.Log("Error Remote Profile Player1 is Null");
                        if (names[0] == Client.Instance.MyAccount.Identity.UserName)
                        {
                            introManager.playerOneTitleLabel.text = PlayerPrefs.GetString("PlayerTitle", "Recruit");
                            introManager.playerOneRankLabel.text = LevelManager.GetLevelValue(0).ToString();
                        }
                        else
                        {
                            introManager.playerOneTitleLabel.gameObject.SetActive(false);
                            introManager.playerOneRankLabel.gameObject.SetActive(false);
                        }
                    }
                }
                catch
                {
                    Debug.Log("Error: Getting Rank info for Player1");
                    if (names[0] == Client.Instance.MyAccount.Identity.UserName)
                    {
                        introManager.playerOneTitleLabel.text = PlayerPrefs.GetString("PlayerTitle", "Recruit");
                        introManager.playerOneRankLabel.text = LevelManager.GetLevelValue(0).ToString();
                    }
                    else
                    {
                        introManager.playerOneTitleLabel.gameObject.SetActive(false);
                        introManager.playerOneRankLabel.gameObject.SetActive(false);
                    }
                }
            });

            Client.Instance.Profile.Load(ids[1], delegate(Profile profile, AgoraGames.Hydra.Request request)
            {

                if (request.HasError())
                {
                    Debug.Log("Error: " + request.ErrorMessage);
                }
                try
                {
                    if (profile != null)
                    {
                        introManager.playerTwoTitleLabel.text = profile["data.inventory.PlayerTitle"].ToString();
                        introManager.playerTwoRankLabel.text = string.Empty + LevelManager.GetLevelValue(int.Parse(profile["data.inventory.PlayerRank"].ToString()));
                        elo2 = string.Empty + profile["matches." + NetworkAccount.Instance.TwoPlayerRegularMatch + ".rank"].ToString();
                        try
                        {
                            foreach (Trophy t in TrophyManager.achievements)
                            {
                                if (t.Name.Equals(profile["data.inventory.PlayerTitle"].ToString()))
                                {
                                    introManager.playerTwoBanner.spriteName = t.spriteName;
                                    break;
                                }
                            }
                        }
                        catch
                        {
                            Debug.Log("Error P2 with Achievement Image");
                        }
                    }
                    else
                    {
                        Debug.Log("Error Remote Profile Player2 is Null");
                        if (names[1] != null)
                        {

                            introManager.playerTwoTitleLabel.text = "....";
                            introManager.playerTwoRankLabel.text = "...";
                        }
                        else
                        {
                            introManager.playerTwoTitleLabel.gameObject.SetActive(false);
                            introManager.playerTwoRankLabel.gameObject.SetActive(false);
                        }
                    }
                }
                catch
                {
                    Debug.Log("Error: Getting Rank info for Player2");
                    if (names[1] == Client.Instance.MyAccount.Identity.UserName)
                    {
                        introManager.playerTwoTitleLabel.text = PlayerPrefs.GetString("PlayerTitle", "Recruit");
                        introManager.playerTwoRankLabel.text = LevelManager.GetLevelValue(0).ToString();
                    }
                    else
                    {
                        introManager.playerTwoTitleLabel.gameObject.SetActive(false);
                        introManager.playerTwoRankLabel.gameObject.SetActive(false);
                    }
                }
            });

            Invoke("SendEloData", 5f);

            introManager.playerOneLabel.text = names[0];
            introManager.playerTwoLabel.text = names[1];
            introManager.gameObject.SetActive(true);

            LevelManager.ExpEarnedThisGame = 0;
            LevelManager.blocksCounted.Clear();

            if (matchMakingPopup != null)
            {
                matchMakingPopup.gameObject.SetActive(false);
            }
            
            PreLoadStartMatch();
        }
        
        void SendEloData()
        {
            Dictionary<string,string> prams = new Dictionary<string, string>();

            prams.Add("Player1",elo1);
            prams.Add("Player1Ping",PhotonNetwork.GetPing().ToString());
            prams.Add("Player2",elo2);

            FlurryAnalytics.Instance().LogEvent("Battle_ELO", prams, false);
        }

        void UpdateUserData()
        {
            NetworkAccount.Instance.UpdateUserData(null);
        }

        void PreLoadStartMatch()
        {
            EventSystem.GlobalFire(this.gameObject, EEventType.START_MATCH);
            StartCoroutine("SendHeartbeats");
            
            StopCoroutine("WaitForDisconnect");
            StartCoroutine("WaitForDisconnect");
            introManager.StartIntro(StartMatch2);
        }
        
        void StartMatch2()
        {
            matchStarted = true;

            inMatchmaking = false;

            NUtilities.Util.Log("Sending START_MATCH");
            FlurryAnalytics.Instance().EndTimedEvent("Elo-MatchMaking_Time");
            FlurryAnalytics.Instance().LogEvent("Elo-MatchMaking_Completed");
        }

        IEnumerator SendHeartbeats()
        {
            
            while (true)
            {
                yield return new WaitForSeconds(heartbeatFrequency);

                EventSystem.GlobalFire(this.gameObject, new HeartbeatMessage(Timeline.Instance.CurrentTime, PhotonNetwork.GetPing()));

                if (PhotonNetwork.connectedAndReady)
                {
                    this.currentPing = PhotonNetwork.GetPing();
                }
            }
        }

        void OnHeartbeat(object sender, EventMessage message)
        {
            if (!message.Remote)
            {
                return;
            }

            HeartbeatMessage timeMessage = (HeartbeatMessage)message;

            if (Timeline.Instance.CurrentTime < timeMessage.GameTime)
            {
                Timeline.Instance.CurrentTime = timeMessage.GameTime;
            }

            try
            {
                this.opponentPing = timeMessage.GetPlayerPing;
            }
            catch
            {
            }
            desyncText.gameObject.SetActive(false);
            StopCoroutine("WaitForDisconnect");
            StartCoroutine("WaitForDisconnect");

            StopCoroutine("WaitForDesync");
            StartCoroutine("WaitForDesync");
        }
        
        public int GetOpponentPing()
        {
            if (desyncText.gameObject.activeSelf)
            {
                return this.opponentPing;
            }
            return this.opponentPing;
        }

        public int GetMyPing()
        {
            return this.currentPing;
        }

        private void NoAction()
        {

        }
        
        IEnumerator WaitForDesync()
        {
            yield return new WaitForSeconds(20f);
            if (!NCompletionPopup.CompletionPopup.isVisible)
            {
                desyncText.gameObject.SetActive(true);
                this.opponentPing = 2000;
            }
            else
            {
                desyncText.gameObject.SetActive(false);
            }
        }

        IEnumerator WaitForDisconnect() //when other player disconnects
        {

            yield return new WaitForSeconds(disconnectTime);
            NUtilities.Util.Log("Disconnect detected!");
            bool iDroppedConnection = false;
            bool lostPlayer = false;

            if (PhotonNetwork.room != null && PhotonNetwork.playerList.Length < 2)
            {
                lostPlayer = true;
            }
            else if (TNManager.isConnected && PeerNetworkManager.GetAllClientsCount() < 2)
            {
                lostPlayer = true;
            }
            else if (match.CurrentPlayers.Count < 2 && match.RealtimeSession != null)
            {
                lostPlayer = true;
            }
            else
            {
                NUtilities.Util.Log("Needed Heartbeat but player is connected.");
            }
            
            

            if (!NCompletionPopup.CompletionPopup.isVisible && lostPlayer)
            {
                Debug.LogError("Player Dropped Connection");

#if !UNITY_WP8
                NPlayScreen.PlayScreen.Instance.ShowLeaveMessage();
#endif

            }
            else if (!NCompletionPopup.CompletionPopup.isVisible)
            {
                NUtilities.Util.Log("Needed Heartbeat but been too long, resetting.");

                StopCoroutine("WaitForDisconnect");
                StartCoroutine("WaitForDisconnect");

                if(!PhotonNetwork.connectedAndReady)
                {
                    this.currentPing = 2000;
                    retryDisconnect += 1;

                    if (retryDisconnect >= 1)
                    {
                        iDroppedConnection = true;
                    }

                }
                else
                {
                    currentPing = PhotonNetwork.GetPing();
                }
            }

            if (iDroppedConnection)
            {

                TimeSpan ts = TimeSpan.FromSeconds(Timeline.Instance.CurrentTime);
                var timeString =  String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                Dictionary<string, string> prams = new Dictionary<string, string>();
                prams.Add("Time",timeString);
                switch (Application.internetReachability)
                {
                    case NetworkReachability.ReachableViaLocalAreaNetwork:
                        prams.Add("ConnectionStatus", "Wifi");
                        break;

                    case NetworkReachability.ReachableViaCarrierDataNetwork:
                        prams.Add("ConnectionStatus", "Cell");
                        break;

                    default:
                        prams.Add("ConnectionStatus", "None");
                        break;
                }
                FlurryAnalytics.Instance().LogEvent("Dropped_Game",prams, false);
                GetNetworkMatch().EndMatch(NetworkAccount.Instance.Username, false, null);

                FlurryAnalytics.Instance().LogEvent("Online_Matches_Lost", prams, false);
                BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Error_Disconnect"), NoAction, null, false, false, null);
                
                //go straight to the list of games Match Ends without a winner
                OpponentLeftMatch();
                PunsNetworkManager.Instance().ResetPuns();
                NSceneLoader.SceneLoader.Instance.LoadScene("Build");
            }
        }

        void OnRequestResend(object sender, EventMessage eventMessage)
        {
            if (!eventMessage.Remote)
            {
                return;
            }

            RequestResendMessage resendMessage = (RequestResendMessage)eventMessage;
            StartCoroutine(ResendMessages(resendMessage.FirstResendMessage, resendMessage.NumberToResend));
        }

        IEnumerator ResendMessages(int firstResendMessage, int numberToResend)
        {
            for (int i = firstResendMessage; i < firstResendMessage + numberToResend; i++)
            {
                if (sentMessages.ContainsKey(i))
                {
                    SendNetworkMessage(sentMessages[i]);
                }

                yield return null;
            }
        }
        #endregion

        #region Listening Component
        private MatchMakingRequest currentMatchMakingRequest;
        private int tickCycle;
        private float timeWithoutTick;
        private int preloadCount;
        private bool isJoiningMatch;

        [SerializeField]
        private UILabel gameLabel;
        [SerializeField]
        private List<EEventType> reflectedEvents;
        [SerializeField]
        private UILabel receivedCount;
        [SerializeField]
        private UILabel lastReceived;
        [SerializeField]
        private UILabel sentCount;
        [SerializeField]
        private UILabel lastSent;
        [SerializeField]
        private UILabel networkTypeLabel;
        [SerializeField]
        private UILabel networkStatus;
        [SerializeField]
        private UILabel networkStatusDetailed;
        [SerializeField]
        private float minFakeLag;
        [SerializeField]
        private float maxFakeLag;
        [SerializeField]
        private float heartbeatFrequency;
        
        public IntroManager introManager;
        public GameObject matchMakingPopup;
        public UILabel desyncText;
        private Match match = null;
        public bool matchStarted = false;
        
        private string otherPlayerIP = string.Empty;
        private float peerConnectionDelay = 20f;
        private int peerTimeoutAttempts = 5;

        private DateTime pingStart, enterMatchTime;

        private float tickTimeout = 5f;

        public int networkOrder = 0;
        public int receivedNetworkOrder = 0;

        /// <summary>
        /// Prevents duplicate messages when using multiple network types.
        /// </summary>
        public Dictionary<int, bool> receivedEvents;
        private Dictionary<int, EventMessage> sentMessages;
        private Dictionary<int, EventMessage> receiveBuffer;

        private static DateTime minimumMatchDate = new DateTime(2014, 9, 22, 18, 0, 0);
        private static float disconnectTime = 30f;
        private int breakCount = 5;
        private int currentPing = -1;
        private int opponentPing = -1;
        private string status = string.Empty;
        private MM_HydraConnector hydraConn;
        private MM_PhotonConnector photonConn;

        public static int gameServerPort = 8021;

        private int retryDisconnect = 0;

        private bool isCheckingForMissingPacket = false;

        int lastSentPacket = 0;

        private static AgoraGames.Hydra.Client.HydraRequestHandler lq;
        private static AgoraGames.Hydra.Client.HydraRequestHandler lr;
        private static AgoraGames.Hydra.Client.HydraRequestHandler ls;

        private string elo1, elo2;
        public static bool inMatchmaking = false;

        protected override void OnEnable()
        {
            base.OnEnable();

            NEventSystem.EventSystem.GlobalFire(this.gameObject, new NetworkStatusMessage("Retrieving list of rooms..."));
            if(NetworkAccount.Instance.customMatch == null)
            {
                EnterMatchmakingQuickPlay();
            }
            else
            {
                //Custom Match Found
                StartingMatchWithPlayer(NetworkAccount.Instance.customMatch);
            }
        }
        
        private void OnMatchmakingComplete(object sender, EventMessage message)
        {
            UpdateStatus("Player has been found!");

            Match m = photonConn.GetCurrentMatch();
            
            if (m != null)
            {
                NUtilities.Util.Log("Matched via MatchMaking Starting Join Process");

                match = m;
                NEventSystem.EventSystem.GlobalFire(this.gameObject, new NetworkStatusMessage(string.Format("Creating room {0}...", match.Name)));
                JoinMatch(false, false);
            }
            else
            {
                NUtilities.Util.Log("Matched via MatchMaking but is now NULL -- will retry in 2 seconds");
                Invoke("EnterMatchmakingQuickPlay", 2f);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            LeaveSession();
        }

        protected override void Start()
        {
            base.Start();
            receivedEvents = new Dictionary<int, bool>();
        }

        protected override void Listen()
        {
            for (int i = 0; i < reflectedEvents.Count; i++)
            {
                foreach (var eventSystem in EventSystem.LocalEventSystems)
                {
                    if (eventSystem.Value == null)
                        continue;
                    eventSystem.Value.Listen((int)reflectedEvents[i], OnEvent, true);
                }
            }

            EventSystem.GlobalListen(EEventType.NEW_EVENT_SYSTEM, OnNewEventSystem);
            EventSystem.GlobalListen(EEventType.DESTROY_EVENT_SYSTEM, OnDestroyEventSystem);
            EventSystem.GlobalListen(EEventType.PING, OnPing);
            EventSystem.GlobalListen(EEventType.PING_REPLY, OnPingReply);
            EventSystem.GlobalListen(EEventType.HEARTBEAT, OnHeartbeat);
            EventSystem.GlobalListen(EEventType.REQUEST_RESEND, OnRequestResend);
            EventSystem.GlobalListen(EEventType.MATCHMAKING_COMPLETE, OnMatchmakingComplete);
            EventSystem.GlobalListen(EEventType.MATCHMAKING_TICK, OnMatchmakingTick);
        }

        protected override void StopListening()
        {
            for (int i = 0; i < reflectedEvents.Count; i++)
            {
                foreach (var eventSystem in EventSystem.LocalEventSystems)
                {
                    eventSystem.Value.StopListening((int)reflectedEvents[i], OnEvent);
                }
            }

            EventSystem.GlobalStopListening(EEventType.NEW_EVENT_SYSTEM, OnNewEventSystem);
            EventSystem.GlobalStopListening(EEventType.DESTROY_EVENT_SYSTEM, OnDestroyEventSystem);
            EventSystem.GlobalStopListening(EEventType.PING, OnPing);
            EventSystem.GlobalStopListening(EEventType.PING_REPLY, OnPingReply);
            EventSystem.GlobalStopListening(EEventType.HEARTBEAT, OnHeartbeat);
            EventSystem.GlobalStopListening(EEventType.REQUEST_RESEND, OnRequestResend);
            EventSystem.GlobalStopListening(EEventType.MATCHMAKING_COMPLETE, OnMatchmakingComplete);
            EventSystem.GlobalStopListening(EEventType.MATCHMAKING_TICK, OnMatchmakingTick);
        }
        #endregion
        
        public void OpponentLeftMatch()
        {
            StopCoroutine("WaitForDisconnect");
        }
        
        public delegate void EndMatchCallback(float oldElo, float newElo); 
        public void EndMatch(string username, bool victory, EndMatchCallback callback)
        {
            UpdateStatus("ending game");
            if (match != null)
            {
                List<MatchPlayer> victors = new List<MatchPlayer>();
                List<MatchPlayer> losers = new List<MatchPlayer>();

                for (int i = 0; i < match.Players.Count; i++)
                {
                    MatchPlayer player = match.Players[i];

                    // if username and vitory then won || if not username and not victory then won
                    if ((username == player.Identity.UserName && victory)
                        || (username != player.Identity.UserName && !victory))
                    {
                        victors.Add(player);
                    }
                    else
                    {
                        losers.Add(player);
                    }
                }

                float oldElo = NetworkAccount.Instance.Elo;
                
                
                MatchResult result = new MatchResult(victors, losers, false);

                match.Complete(result, delegate(AgoraGames.Hydra.Request completeRequest)
                {
                    if (completeRequest.HasError())
                    {
                        NUtilities.Util.Log("Match completion error!");
                    }

                    Client.Instance.MyProfile.Load(delegate(AgoraGames.Hydra.Request loadRequest)
                    {
                        if(callback != null)
                        {
                            callback(oldElo, NetworkAccount.Instance.Elo);
                        }
                    });
                });
            }
        }

        public AgoraGames.Hydra.Models.MatchPlayer GetMatchPlayer(string username)
        {
            for (int i = 0; i < match.Players.Count; i++)
            {
                AgoraGames.Hydra.Models.MatchPlayer player = match.Players[i];

                if (player.Identity.UserName == username)
                {
                    return player;
                }
            }

            return null;
        }

        public void StoreBuildingData(string buildingData)
        {
            AgoraGames.Hydra.Commands commands = new AgoraGames.Hydra.Commands();

            string updateKey;
            if (match.Players[0].Identity.UserName == NetworkAccount.Instance.Username)
            {
                updateKey = "data.Player0Building";
            }
            else
            {
                updateKey = "data.Player1Building";
            }

            commands.SetValue(updateKey, buildingData);
            match.Update(commands, delegate(AgoraGames.Hydra.Request req)
            {
                if (req.HasError())
                {
                    NUtilities.Util.Log("Error storing building in match");
                }
                else
                {
                    NUtilities.Util.Log("Successfully stored building in match");
                }
            });
        }

        public void StoreMatchData(List<Dictionary<string, string>> actionList)
        {
            AgoraGames.Hydra.Commands commands = new AgoraGames.Hydra.Commands();

            string updateKey;
            if (match.Players[0].Identity.UserName == NetworkAccount.Instance.Username)
            {
                updateKey = "data.Player0Actions.";
            }
            else
            {
                updateKey = "data.Player1Actions.";
            }

            for (int i = 0; i < actionList.Count; i++)
            {
                foreach (var action in actionList[i])
                {
                    commands.SetValue(updateKey + i.ToString() + "." + action.Key, action.Value);
                }
            }

            match.Update(commands, delegate(AgoraGames.Hydra.Request req)
            {
                if (req.HasError())
                {
                    NUtilities.Util.Log("Error storing match data");
                }
                else
                {
                    NUtilities.Util.Log("Successfully stored match data");
                }
            });
        }

        public int GetNumPlayers()
        {
            return match.Players.Count;
        }
    }
}
