/*
 * Offers the same status, messaging and player accessors as the Hydra connector, but
 * StartMatchmaking only hands this instance to the PunsNetworkManager singleton. CurrentMatch is
 * public and nothing in this class assigns it, so sending and listing players depend on it being
 * set from outside before use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NEventSystem;
using AgoraGames.Hydra;
using AgoraGames.Hydra.Models;
using static AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Networking;

namespace NNetworkMatch {

    public class MM_PhotonConnector : MM_Connector
    {
        /// <summary>
        /// Public so that outside code can store the matched Match here. It stays null until that
        /// happens.
        /// </summary>
        public Match CurrentMatch;

        private string netStatus;
        private string requestStatus;
        public int tickCycle = 0;
        private float tickTimeout = 5f;
        private float timeWithoutTick = 0f;
        private bool matchStarted = false;
        private byte[] messageBytes = null;
        private bool isPeerRequest;
        private bool isJoiningMatch = false;
        private bool isHydraMatchJoined = false;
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

        public void StartMatchmaking(bool suppressMessages = false) {
            // Passes this connector so the manager can drive matchmaking and report back to it.
            PunsNetworkManager.Instance().StartMatchMaking(this);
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


        public void SendMessageToOthers(byte[] data, bool reliable = true) {
            // Requires CurrentMatch and its realtime session to be set. Messages are sent reliably
            // unless reliable is false.
            CurrentMatch.RealtimeSession.SendOther(data, reliable);
        }

        #endregion //Messaging

        #region HandleStatuses
        private void HandleErrors(int errorCode) {
            Debug.Log("Handle Error:: " + errorCode.ToString());
        }

        private void ReportStatus(string status) {
            // Sets the same status text as leaving a session, then calls the base FlushMessages,
            // which does nothing.
            requestStatus = "leaving session";
            FlushMessages();
        }

        #endregion //HandleStatuses

        public List<MatchPlayer> GetCurrentMatchPlayers() {
            // Returns the match's own player list and needs CurrentMatch to be non-null.
            return this.CurrentMatch.Players;
        }

    }
}
