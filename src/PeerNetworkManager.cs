/*
 * Keeps a list of peer client ids and passes broadcast event messages from other users on to the
 * network match. Awake puts the instance in a static field that GetAllClientsCount reads, so that
 * call needs Awake to have run first. Start registers ProcessPacket for broadcast packets, and
 * Update asks the server for the client list on a timer. Each broadcast is deserialized only to
 * check its sender, and the raw bytes are what gets forwarded.
 */
using NEventSystem;
using NNetworkAccount;
using NNetworkMatch;
using NUtilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class PeerNetworkManager : MonoBehaviour
{
    private NetworkMatch networkMatch;
    private static PeerNetworkManager peerNetworkManager;
    private float NextRefreshUpdate;
    /// <summary>
    /// Seconds between client-list requests; Update changes it according to how many clients are
    /// known.
    /// </summary>
    private float RefreshOffserRate = 2.5f;

    public List<int> clients = new List<int>();

    public static int GetAllClientsCount()
    {
        if (peerNetworkManager.clients == null)
        {
            return 0;
        }
        else
        {
            return peerNetworkManager.clients.Count;
        }
    }

    void Awake()
    {
        PeerNetworkManager.peerNetworkManager = this;
    }

    // Use this for initialization
    void Start () {
        TNManager.SetPacketHandler(TNet.Packet.Broadcast, ProcessPacket);
        clients = new List<int>();
    }
	
	// Update is called once per frame
	void Update () {
        // At time 10.0 with fewer than two clients, the next request is set for 12.5. The new rate
        // is picked after that time is set, so it only applies from the following request.
        if (UnityEngine.Time.time > NextRefreshUpdate && TNManager.client.isConnected)
        {
            TNManager.client.BeginSend(TNet.Packet.RequestClients);
            TNManager.client.EndSend();
            NextRefreshUpdate = UnityEngine.Time.time + RefreshOffserRate;
            if (clients.Count >= 2)
            {
                RefreshOffserRate = 5.0f;
            }
            else
            {
                RefreshOffserRate = 2.5f;
            }
        }
    }

    #region Commands List / Receive

    private void OnNetworkConnect(bool success, string message)
    {
        Util.Log("Peer Connected Status: " + success.ToString());
        if (message != null)
        {
            Util.Log("Connect Msg: " + message.ToString());
        }

        if (success)
        {
            // Once connected, packets with id 55 go to OnClientsList.
            TNManager.client.packetHandlers[55] = OnClientsList;
        }
    }

    private void OnClientsList(TNet.Packet response, BinaryReader reader, System.Net.IPEndPoint source)
    {
        int userCount = reader.ReadInt32();
        
        // The list is rebuilt only when the count changes, so a reply with the same count but
        // different ids keeps the old list.
        if (userCount != clients.Count)
        {
            clients.Clear();

            for (int x = 0; x < userCount; x++)
            {
                clients.Add(reader.ReadInt32());
            }

            Util.Log("Peer Client Count: " + userCount.ToString());
        }
    }

    #endregion

    #region Command Interpretation

    private void ProcessPacket(TNet.Packet response, BinaryReader reader, System.Net.IPEndPoint source)
    {
        if (response == TNet.Packet.Broadcast)

        {
            // The NetworkMatch is looked up once and cached; if it is not found, the packet is
            // dropped and the lookup runs again on the next packet.
            if (networkMatch == null)
            {
                networkMatch = NetworkMatch.GetNetworkMatch();
                if (networkMatch == null)
                {
                    Util.Log("Peer: Couldn't find NetworkMatch");
                    return;
                }
            }

            // The payload is an Int32 length followed by that many bytes.
            int size = reader.ReadInt32();
            byte[] data = reader.ReadBytes(size);
            if (data == null)
            {
                Util.Log("Peer: No Data from " + source.Address.ToString());
                return;
            }

            EventMessage em = null;
            try
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Binder = new EventMessageBinder();
                MemoryStream memStream = new MemoryStream(data);
                if(memStream == null)
                {
                    Util.Log("Peer: stream is null");
                }

                em = (EventMessage)binaryFormatter.Deserialize(memStream);
                if (em == null)
                {
                    Util.Log("Peer: message is null");
                }
            }
            catch
            {
                // Any deserialization failure leaves em null, so the message is not forwarded.
                Util.Log("Error: Problem with Peer Data");
            }

            // Messages carrying the local account's username are skipped, and the original bytes
            // are forwarded rather than em.
            if (em != null && !em.Username.Equals(NetworkAccount.Instance.Username))
            {
                networkMatch.PeerBytesMessage(data);
            }
        }
        else
        {
            Util.Log("Peer: Got Unknown Packet");
        }
     }

    private void OnNetworkError(string err)
    {
        Util.Log("Peer Error: " + err);
    }

    #endregion
}
