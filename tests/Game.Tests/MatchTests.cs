using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using AgoraGames.Hydra;
using ExitGames.Client.Photon;
using NEventSystem;
using NGridBuilding;
using NNetworkAccount;
using NNetworkMatch;
using NPlayScreen;
using NSceneLoader;
using NUtilities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Online matches: alice plays here; bob, the second player, is played by the test
	/// through the Photon and Hydra stand-ins.</summary>
	public class MatchTests : GameTest
	{
		NetworkMatch match;
		IntroManager intro;
		PhotonPlayer bob;
		int bobsOrder;

		static UILabel Label(string name) { return new GameObject(name).AddComponent<UILabel>(); }

		/// <summary>Alice logs in, gets the game data and connects to Photon; bob waits in an Elo room;
		/// the Play screen's NetworkMatch starts matchmaking.</summary>
		void StartMatchmaking()
		{
			HydraServer.AddPlayer("alice");
			HydraServer.AddPlayer("bob");
			EventSystem.Reset();
			GameObject user = new GameObject("User");
			NetworkAccount account = user.AddComponent<NetworkAccount>();
			GameObject managers = new GameObject("GameManagers");
			managers.AddComponent<Persistent>();
			managers.AddComponent<SceneLoader>();
			managers.AddComponent<GameDataManager>();
			managers.AddComponent<PunsNetworkManager>();
			managers.AddComponent<PhotonView>();
			managers.AddComponent<LevelManager>();
			bool loggedIn = false, loaded = false;
			account.Login("alice", "password", ok => loggedIn = ok);
			Assert.True(EngineHost.RunUntil(() => loggedIn));
			GameDataManager.Instance().GetRemoteGamePlayData(() => loaded = true);
			PunsNetworkManager.Instance().ConnectToPhoton();
			Assert.True(EngineHost.RunUntil(() => loaded && PunsNetworkManager.Instance().isInLobby));

			Room room = PhotonServer.HostRoom("bob", new RoomOptions { maxPlayers = 2, customRoomProperties = new Hashtable { { "C0", 1000 }, { "C1", 1 } },
				customRoomPropertiesForLobby = new[] { "C0", "C1" } }, new TypedLobby("elolobby", LobbyType.SqlLobby));
			bob = room.Players[0];

			EngineHost.Build(() =>
			{
				GridBuilding.PlayerBuilding = new GameObject("PlayerTower").AddComponent<GridBuilding>();
				intro = new GameObject("Intro").AddComponent<IntroManager>();
				foreach (string field in new[] { "playerOneLabel", "playerOneRankLabel", "playerOneTitleLabel", "playerTwoLabel", "playerTwoRankLabel", "playerTwoTitleLabel", "countdownLabel" })
					EngineHost.Set(intro, field, Label(field));
				EngineHost.Set(intro, "playerOneBanner", new GameObject("banner1").AddComponent<UISprite>());
				EngineHost.Set(intro, "playerTwoBanner", new GameObject("banner2").AddComponent<UISprite>());
				intro.gameObject.SetActive(false);

				match = new GameObject("NetworkMatch").AddComponent<NetworkMatch>();
				foreach (string field in new[] { "networkTypeLabel", "networkStatus", "desyncText" })
					EngineHost.Set(match, field, Label(field));
				EngineHost.Set(match, "reflectedEvents", new List<EEventType> { EEventType.PING, EEventType.PING_REPLY, EEventType.HEARTBEAT,
					EEventType.REQUEST_RESEND, EEventType.FIRE_PROJECTILES, EEventType.LEAVE_MATCH });
				EngineHost.Set(match, "heartbeatFrequency", 1f);
				EngineHost.Set(match, "introManager", intro);
			});
		}

		/// <summary>Bob's side of a relayed message, as his NetworkMatch sends it.</summary>
		byte[] FromBob(EventMessage message)
		{
			message.Username = "bob";
			message.NetworkOrder = bobsOrder++;
			var stream = new MemoryStream();
			new BinaryFormatter().Serialize(stream, message);
			return stream.ToArray();
		}

		/// <summary>Alice finds bob's room, sends him the Hydra match; he joins it and pings.</summary>
		void PlayMatch()
		{
			StartMatchmaking();
			PhotonServer.Message sent = null;
			Assert.True(EngineHost.RunUntil(() => (sent = PhotonServer.Sent.FirstOrDefault(m => m.Rpc == "HydraMatchToJoin")) != null));
			HydraServer.JoinMatch("bob", (string)((object[])sent.Content)[0]);
			PhotonServer.RaiseEvent(bob, 0, FromBob(new PingMessage(EEventType.PING, "bob")));
		}

		static List<EventMessage> SentToBob()
		{
			return PhotonServer.Sent.Where(m => m.Rpc == null)
				.Select(m => (EventMessage)new BinaryFormatter().Deserialize(new MemoryStream((byte[])m.Content))).ToList();
		}

		[Fact]
		public void J31_MatchmakingEndsInAMatchOnceASecondPlayerJoins()
		{
			PlayMatch();

			Assert.True(EngineHost.RunUntil(() => match.matchStarted, 20));
			Assert.Equal("alice", intro.playerOneLabel.text);
			Assert.Equal("bob", intro.playerTwoLabel.text);
			Assert.Contains(SentToBob(), m => m.EventType == (int)EEventType.PING_REPLY);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J36_ARelayedMessageIsFiredOnTheOtherSideOnce()
		{
			PlayMatch();
			Assert.True(EngineHost.RunUntil(() => match.matchStarted, 20));
			var fired = new List<EventMessage>();
			EventSystem.GlobalListen(EEventType.FIRE_PROJECTILES, (sender, message) => fired.Add(message));

			byte[] shot = FromBob(new EventMessage(EEventType.FIRE_PROJECTILES));
			PhotonServer.RaiseEvent(bob, 0, shot);
			PhotonServer.RaiseEvent(bob, 0, shot);
			EngineHost.RunFrames(5);
			EventSystem.GlobalFire(this, EEventType.FIRE_PROJECTILES);
			EventSystem.GlobalFire(this, EEventType.FIRE_PROJECTILES);

			Assert.Single(fired, m => m.Remote && m.Username == "bob");
			List<int> orders = SentToBob().Select(m => m.NetworkOrder).ToList();
			Assert.Equal(orders.Distinct().Count(), orders.Count);
			Assert.Equal(2, SentToBob().Count(m => m.EventType == (int)EEventType.FIRE_PROJECTILES));
		}

		[Fact]
		public void J37_AMissingHeartbeatIsNoticed()
		{
			PlayMatch();
			Assert.True(EngineHost.RunUntil(() => match.matchStarted, 20));
			PingManager opponentPing = null;
			EngineHost.Build(() =>
			{
				opponentPing = new GameObject("OpponentPing").AddComponent<PingManager>();
				opponentPing.isOpponentPing = true;
				opponentPing.bar = new GameObject("bar").AddComponent<UISprite>();
				opponentPing.pingLabel = Label("pingLabel");
			});
			PhotonServer.RaiseEvent(bob, 0, FromBob(new HeartbeatMessage(NTimeline.Timeline.Instance.CurrentTime, 100)));
			EngineHost.RunSeconds(3);
			Assert.Equal("100 ms", opponentPing.pingLabel.text);
			Assert.False(match.desyncText.gameObject.activeSelf);

			EngineHost.RunSeconds(25);

			Assert.True(match.desyncText.gameObject.activeSelf);
			Assert.Equal("2000 ms", opponentPing.pingLabel.text);
		}
		[Fact]
		public void J39_LeavingAMatchTellsTheOtherSideAndReturnsToBuild()
		{
			PlayMatch();
			Assert.True(EngineHost.RunUntil(() => match.matchStarted, 20));
			QuitConfirmPopup quit = null;
			EngineHost.Build(() =>
			{
				new GameObject("PlayScreen").AddComponent<PlayScreen>();
				quit = new GameObject("QuitConfirmPopup").AddComponent<QuitConfirmPopup>();
				quit.desc = Label("desc");
			});
			EngineHost.RunFrames(2);

			quit.YesPressed();

			Assert.Contains(SentToBob(), m => m.EventType == (int)EEventType.LEAVE_MATCH);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Build", 10));
			Assert.False(PhotonNetwork.inRoom);
		}
	}
}
