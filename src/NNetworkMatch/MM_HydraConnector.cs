/*
 * Runs two-player matchmaking and joins the match through the Hydra client, and reports progress
 * through EventSystem.GlobalFire. StartMatchmaking submits a request asynchronously and stores it
 * when the callback returns. Update polls that request every frame. Once it has completed with a
 * match, Update joins that match once, and the join callback stores CurrentMatch and joins its
 * realtime session. When the session appears, Update hooks OnNetMessage to it, and when the match
 * lists two players it fires MATCHMAKING_COMPLETE. A set of boolean flags keeps each of these
 * steps from repeating across frames, and ResetHydraPlayerConnections clears them so the cycle can
 * run again.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NEventSystem;
using AgoraGames.Hydra;
using AgoraGames.Hydra.Models;
using static AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Networking;

namespace NNetworkMatch {
    public class MM_HydraConnector : MM_Connector
    {
        /// <summary>
        /// Assigned only in the submit callback. Update does nothing while this is null, and a
        /// failed join or a reset sets it back to null.
        /// </summary>
        private MatchMakingRequest matchmakeRequest = null;
        /// <summary>
        /// Stays null until the join callback stores the matched Match, and goes back to null only
        /// inside the asynchronous Leave callback.
        /// </summary>
        private Match CurrentMatch;
        private string netStatus;
        private string requestStatus;
        private int tickCycle = 0;
        private float tickTimeout = 5f;
        private float timeWithoutTick = 0f;
        private bool matchStarted = false;
        private byte[] messageBytes = null;
        private bool isPeerRequest;
        /// <summary>
        /// Update runs every frame, so this flag makes sure Join is called only once per found
        /// request. A failed join clears it so that the next request can join.
        /// </summary>
        private bool isJoiningMatch = false;
        /// <summary>
        /// Makes MATCHMAKING_COMPLETE fire once per match instead of on every frame while two
        /// players are present.
        /// </summary>
        private bool isHydraMatchJoined = false;
        /// <summary>
        /// Makes OnNetMessage subscribe to the session only once. LeaveSession clears it together
        /// with the unsubscribe, so a later session subscribes again.
        /// </summary>
        private bool matchReady = false;
        
        public string GetNetStatus() {
            return this.netStatus;
        }

        public string GetMatchmakeStatus() {
            return this.requestStatus;
        }

        public Match GetCurrentMatch() {
            return this.CurrentMatch;
        }


        IEnumerator GetIPs() {
            TNet.Tools.ResolveIPs();
            yield return null;
        }

        #region Matchmaking

        /// <summary>
        /// On a submit error the request is submitted again 5 seconds later. The suppressMessages
        /// flag is never read.
        /// </summary>
        public void StartMatchmaking(bool suppressMessages = false) {
            Debug.Log("<<<<<<<<<<<<< Attempt to match make...");
            // Submit is asynchronous. The delegate runs later with either the created request or
            // an error, and the second argument is passed as null.
            Client.Instance.MatchMaking.Submit(NNetworkAccount.NetworkAccount.Instance.TwoPlayerRegularMatch,
            null,
            delegate (MatchMakingRequest matchmakingRequest, Request request)
            {
                Debug.Log(">>>>>>>>>>> Start Matchmaking, user is in Submit callback");
                if (request.HasError()) {
                    Debug.LogError("Matchmaking Error::::");
                    Debug.LogError(request.HydraErrorCode);
                    // Waits 5 seconds, then submits again with suppressMessages set to true.
                    // Nothing caps the number of retries.
                    StartCoroutine(RetryMatchmaking());
                } else {
                    matchmakeRequest = matchmakingRequest;
                    // Fires when the request is accepted, before any match has been found.
                    // OnJoinSession fires the same event again once the realtime session is
                    // joined.
                    EventSystem.GlobalFire(this, EEventType.MATCHMAKE_SESSION_ENTERED);
                    if(matchmakingRequest != null) {
                        // The Tick handler only forwards each tick as MATCHMAKING_TICK.
                        matchmakingRequest.Tick += MatchmakingTick;
                    }
                }
            });
        }
        
        IEnumerator RetryMatchmaking()
        {
            yield return new WaitForSeconds(5f);
            StartMatchmaking(true);
        }

        private void MatchmakingTick(MatchMakingRequest mmRequest)
        {
            EventSystem.GlobalFire(this, EEventType.MATCHMAKING_TICK);
        }

        private void Match_PlayerLeft(MatchPlayerNotificationArgs args)
        {
            Debug.Log("Player left the match that i am in!! " + args.Player.Id);
        }

        private void MatchmakingComplete(MatchMakingRequest mmRequest)
        {

        }

        private void MatchmakingTimeout(MatchMakingRequest mmRequest)
        {
            Debug.Log(">>>>>>>>>>>>>>>>>> Matchmaking has timed out");
            // Submits a new request with default arguments.
            StartMatchmaking();
        }

        //Someone requests to cancel their Matchmaking request
        private void MatchmakingCancel(MatchMakingRequest mmRequest)
        {
            Debug.Log("<<<<<<<<<<<<<<<<<<<<<< Matchmaking canceled");
            Client.Instance.MatchMaking.Cancel(mmRequest,
            delegate (Request cancelRequest)
            {
                if (cancelRequest.HasError())
                {
                    Debug.LogError(cancelRequest.ErrorMessage);
                    Debug.LogError(cancelRequest.IsHydraError);
                    try
                    {
                        // The empty catch means an exception from reading the code cannot escape
                        // the cancel callback.
                        Debug.LogError(cancelRequest.HydraErrorCode);
                    }
                    catch (Exception e)
                    { }
                }
            });
        }

        #endregion //Matchmaking

        #region Messaging

        public byte[] GetMessageBytes() {
            return this.messageBytes;
        }

        public bool GetMessagePeer() {
            return this.isPeerRequest;
        }

        //message arrived from other player
        public void OnNetMessage(byte[] data, bool isPeer=false) {
        }

        public MatchMakingRequest GetMatchmakeRequest() {
            return this.matchmakeRequest;
        }

        
        void OnJoinSession(bool success) {
            requestStatus = "session joined";
            // Builds, for example, "In room R: A B " from the match name and every realtime
            // player's user name, each followed by a space.
            string s = string.Format("In room {0}: ", CurrentMatch.Name);
            foreach (KeyValuePair<string, RealtimePlayer> kv in CurrentMatch.RealtimeSession.Players) {
                s += kv.Value.Identity.UserName;
                s+= " ";
            }
            EventSystem.GlobalFire(this, new NetworkStatusMessage(s));
            EventSystem.GlobalFire(this, EEventType.MATCHMAKE_SESSION_ENTERED);
            // At two or more players this branch only logs. Starting the match happens through
            // Update's MATCHMAKING_COMPLETE instead.
            if(CurrentMatch.RealtimeSession.Players.Count >= 2 && !matchStarted) {
                Debug.Log("Detected 2 players on join session");
                Debug.Log(CurrentMatch.RealtimeSession.Players.Count);
            }
        }
        
        void OnPlayerConnect(RealtimePlayer player) {
            requestStatus = "player connected: " + player.Identity.UserName;
            if(CurrentMatch.RealtimeSession.Players.Count >= 2 && !matchStarted) {
                Debug.Log("Detected 2 players OnPlayerConnect");
                Debug.Log(CurrentMatch.RealtimeSession.Players.Count);
            }
            FlushMessages();
        }
        
        public void LeaveSession() {
            requestStatus = "leaving session";
            FlushMessages();
            // The session is left only when both the match and its realtime session exist.
            // Unsubscribing first stops OnNetMessage from receiving messages during teardown.
            if(CurrentMatch != null && CurrentMatch.RealtimeSession != null) {
                CurrentMatch.RealtimeSession.MessageRecieved -= OnNetMessage;
                matchReady = false;
                CurrentMatch.RealtimeSession.LeaveSession();
            }
        }

        public void ResetHydraPlayerConnections() {
            isJoiningMatch = false;
            isHydraMatchJoined = false;
            matchmakeRequest = null;
            // Requires CurrentMatch to be non-null. Leave completes later, so CurrentMatch is
            // still set when LeaveSession runs on the next line and can detach from the session.
            CurrentMatch.Leave(delegate(Request request) {
                    if(request.HasError()) {
                        Debug.LogError(request.ErrorMessage);
                    }
                    CurrentMatch = null;
                }
            );
            LeaveSession();
        }

        public void SendMessageToOthers(byte[] data, bool reliable = true) {
            // Requires CurrentMatch and its realtime session. Messages are sent reliably unless
            // reliable is false.
            CurrentMatch.RealtimeSession.SendOther(data, reliable);
        }

        #endregion //Messaging

        #region HandleStatuses
        private void HandleErrors(int errorCode) {
            Debug.Log("Handle Error:: " + errorCode.ToString());
        }

        private void ReportStatus(string status) {
            requestStatus = "leaving session";
            FlushMessages();
        }

        #endregion //HandleStatuses

        public List<MatchPlayer> GetCurrentMatchPlayers() {
            // Returns the match's own list and requires CurrentMatch to be non-null.
            return this.CurrentMatch.Players;
        }

        private void Update()
        {
            if(matchmakeRequest != null) {
                // Only a request that has both completed and found a match moves on to joining.
                // Other requests are simply polled again next frame.
                if(matchmakeRequest.IsCompleted && matchmakeRequest.Found) {
                    if(!isJoiningMatch) {
                        isJoiningMatch = true;
                        matchmakeRequest.Match.Join(delegate (Request joinRequest) {
                            if (joinRequest.HasError())
                            {
                                if (joinRequest.IsHydraError)
                                {
                                    // The Hydra error code is cast to int for HandleErrors, which
                                    // only logs it.
                                    int ec = (int)joinRequest.HydraErrorCode;
                                    HandleErrors(ec);
                                }
                                Debug.LogError("Failed to join match");
                                isJoiningMatch = false;
                                // Clearing the request stops Update from polling until the new
                                // submit callback assigns a request.
                                matchmakeRequest = null;
                                StartMatchmaking();
                                return;
                            }

                            // An existing CurrentMatch is kept, and the found match is stored only
                            // when none is set.
                            if (CurrentMatch == null && matchmakeRequest.Match != null)
                            {
                                CurrentMatch = matchmakeRequest.Match;
                            }
                            CurrentMatch.JoinSession();                        
                        });
                    }
                    
                    try {
                        // Until the join callback sets CurrentMatch this line throws, and the
                        // empty catch skips the step so that a later frame retries once the
                        // session exists.
                        if(CurrentMatch.RealtimeSession != null && !matchReady) {
                            matchReady = true;
                            CurrentMatch.RealtimeSession.MessageRecieved += OnNetMessage;
                        }
                    }catch(Exception e) {

                    }
                    
                }
                
                
                // This check sits outside the completed-request branch and needs exactly two
                // players. With three or more players it never fires.
                if(CurrentMatch != null && CurrentMatch.Players.Count == 2 && !isHydraMatchJoined) {
                    isHydraMatchJoined = true;
                    EventSystem.GlobalFire(this, EEventType.MATCHMAKING_COMPLETE);
                }
            }
           
        }
    }
}
