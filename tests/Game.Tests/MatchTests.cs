using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using AgoraGames.Hydra;
using ExitGames.Client.Photon;
using NBlockCharge;
using NEventSystem;
using NGridBlocks;
using NGridBuilding;
using NNetworkAccount;
using NNetworkMatch;
using NTimeline;
using NUtilities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Online matches from the build screen's play popup: alice plays here; bob, the second
	/// player, is played by the test through the Photon and Hydra stand-ins.</summary>
	public class MatchTests : GameTest
	{
		NetworkMatch match;
		PhotonPlayer bob;
		int bobsOrder;

		byte[] FromBob(EventMessage message) { return Relayed("bob", message, bobsOrder++); }

		/// <summary>Bob waits in an Elo room; alice builds her tower (the core (9,0), the catapult
		/// (11,1) on wood, wood around) and presses the play popup's battle button; the Play screen's
		/// NetworkMatch finds bob's room and sends him the Hydra match; he joins it and pings.</summary>
		void PlayMatch()
		{
			HydraServer.AddPlayer("bob");
			Room room = PhotonServer.HostRoom("bob", new RoomOptions { maxPlayers = 2, customRoomProperties = new Hashtable { { "C0", 1000 }, { "C1", 1 } },
				customRoomPropertiesForLobby = new[] { "C0", "C1" } }, new TypedLobby("elolobby", LobbyType.SqlLobby));
			bob = room.Players[0];
			PlayerPrefs.SetInt("TutorialPlayStepDone", 1);
			ToBattle(Tower(8, 0, 0, 8, 1, 0, 9, 0, 2, 11, 0, 0, 11, 1, 1, 11, 2, 0), "Battle", "alice");
			match = NetworkMatch.GetNetworkMatch();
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
		public void J31_MatchmakingEndsInAMatchWithThePlayersTowerOnceASecondPlayerJoins()
		{
			// With five Elo ranges on the server and nobody waiting, each failed join widens the
			// range, and after the last one alice opens a room of her own.
			HydraServer.SetChannelValue("gamedata", "Elo.attempts", "5");
			HydraServer.SetChannelValue("gamedata", "Elo.5", "400");
			PlayerPrefs.SetInt("TutorialPlayStepDone", 1);
			ToBattle(Tower(9, 0, 2), "Battle", "alice");
			Assert.True(EngineHost.RunUntil(() => PhotonNetwork.inRoom, 40));
			Restart();

			PlayMatch();
			IntroManager intro = match.introManager;

			Assert.True(EngineHost.RunUntil(() => match.matchStarted, 20));
			Assert.Equal("alice", intro.playerOneLabel.text);
			Assert.Equal("bob", intro.playerTwoLabel.text);
			Assert.Contains(SentToBob(), m => m.EventType == (int)EEventType.PING_REPLY);
			// Bob gets alice's tower as she built it (with the archer of the battle's extra column).
			IntVector2[,] tower = SentToBob().OfType<BuildingMessage>().Single().GetGrid();
			Assert.Equal((int)EBlockType.CORE, tower[9, 0].X);
			Assert.Equal((int)EBlockType.CATAPULT, tower[11, 1].X);
			Assert.Equal((int)EBlockType.ARCHER, tower[12, 0].X);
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
			PingManager opponentPing = GameObject.Find("PlayUIRoot/OpponentPing").GetComponent<PingManager>();
			PhotonServer.RaiseEvent(bob, 0, FromBob(new HeartbeatMessage(Timeline.Instance.CurrentTime, 100)));
			EngineHost.RunSeconds(5);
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

			Click("PlayUIRoot/Quit");
			Click("PlayUIRoot/QuitConfirm/Yes");

			Assert.Contains(SentToBob(), m => m.EventType == (int)EEventType.LEAVE_MATCH);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Build", 10));
			Assert.False(PhotonNetwork.inRoom);
		}

		/// <summary>The player's crafting resources and crystals, all counted together (the loot is random).</summary>
		static int Wealth()
		{
			return NetworkAccount.Instance.GetCurrenceyBalance() + System.Enum.GetValues(typeof(CraftingResources)).Cast<CraftingResources>()
				.Sum(r => NetworkAccount.Instance.GetCurrentQtyOfCraftingResource(r));
		}

		static GameObject Popup(string part) { return GameObject.Find("PlayUIRoot/CompletionPopup").transform.Find(part).gameObject; }

		[Fact]
		public void J38_DestroyingTheOpponentsCoreEndsTheMatchInVictoryWithLootAndExperience()
		{
			// The battle's catapult stats; the server's core has 100 health.
			Battle.Stats();
			Battle.Stat("building.MagicCore.hp=100");
			PlayerPrefs.SetInt("PlayerExperience", 90);
			PlayMatch();
			Assert.True(EngineHost.RunUntil(() => match.matchStarted, 20));
			int wealth = Wealth();
			// Bob's tower as it arrives: his core (11,0) in front under wood (11,1), his catapult
			// (10,0), wood (8,0).
			var grid = new IntVector2[Host.Scenes.TowerWidth, Host.Scenes.TowerHeight];
			for (int x = 0; x < grid.GetLength(0); x++)
				for (int y = 0; y < grid.GetLength(1); y++) grid[x, y] = new IntVector2(-1, -1);
			grid[11, 0] = new IntVector2((int)EBlockType.CORE, 0);
			grid[11, 1] = new IntVector2((int)EBlockType.WOOD, 1);
			grid[10, 0] = new IntVector2((int)EBlockType.CATAPULT, 2);
			grid[8, 0] = new IntVector2((int)EBlockType.WOOD, 3);
			PhotonServer.RaiseEvent(bob, 0, FromBob(new BuildingMessage(grid, 0)));
			EngineHost.RunFrames(3);

			GameObject tower = GridBuilding.PlayerBuilding.gameObject, opponent = GridBuilding.EnemyBuilding.gameObject;
			GridBlock core = Battle.Block(opponent, 11, 0), catapult = Battle.Block(tower, 11, 1);
			// Each pull fires: the catapult's 4 s recharge starts counting down on its release.
			for (int shot = 0; shot < 2; shot++)
			{
				Assert.True(EngineHost.RunUntil(() => catapult.GetComponent<BlockCharge>().Cooldown == 0));
				Battle.PullAndRelease(tower, catapult, core);
				EngineHost.RunFrames(1);
				Assert.InRange(catapult.GetComponent<BlockCharge>().Cooldown, 3.9f, 4f);
				EngineHost.RunSeconds(1.5f);
			}
			Assert.True(EngineHost.RunUntil(() => Popup("completionScreen").activeSelf, 15));

			Assert.False(core.gameObject.activeSelf);
			Assert.True(Popup("victoryBanner").activeSelf);
			Assert.False(Popup("defeatBanner").activeSelf);
			Assert.False(Timeline.Instance.Running);
			int earned = LevelManager.ExpEarnedThisGame;
			Assert.True(earned > GameDataManager.Instance().winXPBonus);
			Assert.Equal(90 + earned, PlayerPrefs.GetInt("PlayerExperience"));
			Assert.Equal("+" + earned + "XP", Popup("completionScreen/ratingPointValue").GetComponent<UILabel>().text);
			Assert.True(Wealth() > wealth);
			Assert.Empty(EngineHost.Exceptions);
			NCompletionPopup.CompletionPopup.isVisible = false; // as the next match's intro clears it
		}
	}
}
