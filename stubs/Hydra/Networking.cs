// Stand-in for the AgoraGames Hydra SDK realtime session of a match: players connected and bytes relayed between them.
using System.Collections.Generic;
using System.Linq;
using AgoraGames.Hydra.Models;

namespace AgoraGames.Hydra.Networking
{
	public class RealtimeSession
	{
		public delegate void JoinedHandler(bool success);
		public delegate void PlayerConnectedHandler(RealtimePlayer player);
		public delegate void MessageRecievedHandler(byte[] data, bool reliable);

		readonly Match match;
		bool connected;

		internal RealtimeSession(Match match) { this.match = match; }

		public Dictionary<string, RealtimePlayer> Players = new Dictionary<string, RealtimePlayer>();

		public event JoinedHandler Joined;
		public event PlayerConnectedHandler PlayerConnected;
		public event MessageRecievedHandler MessageRecieved;

		// On a later frame: this client and the match's other current players are in the session.
		internal void Connect()
		{
			UnityEngine.EngineHost.Post(() =>
			{
				connected = true;
				Players.Clear();
				foreach (string id in match.record.Players.Where(p => !match.record.Left.Contains(p))) Add(HydraServer.Data.Accounts[id]);
				if (Joined != null) Joined(true);
			});
		}

		RealtimePlayer Add(AccountRecord a)
		{
			RealtimePlayer p = new RealtimePlayer { Id = a.Id, Identity = new Identity(a) };
			Players[a.Id] = p;
			return p;
		}

		internal void Connected(AccountRecord a)
		{
			if (!connected) return;
			RealtimePlayer p = Add(a);
			if (PlayerConnected != null) PlayerConnected(p);
		}

		internal void Receive(byte[] data)
		{
			if (connected && MessageRecieved != null) UnityEngine.EngineHost.Post(() => MessageRecieved(data, true));
		}

		// Kept per player for the test that plays the other side (HydraServer.Received).
		public void SendOther(byte[] data, bool reliable)
		{
			if (!connected) return;
			AccountRecord me = Client.Instance.Me();
			foreach (RealtimePlayer p in Players.Values)
				if (me == null || p.Id != me.Id) HydraServer.Received(p.Identity.UserName).Add(data);
		}

		public void LeaveSession()
		{
			connected = false;
			Players.Clear();
		}
	}
}
