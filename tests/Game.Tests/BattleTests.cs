using System.Collections.Generic;
using System.Linq;
using AgoraGames.Hydra;
using AgoraGames.Hydra.Models;
using NBlockHealth;
using NEventSystem;
using NNetworkAccount;
using NBuildingMode;
using NGridBlocks;
using NGridBuilding;
using NSceneLoader;
using NTimeline;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BattleTests : GameTest
	{
		GameObject tower, opponent;

		/// <summary>The player goes from the build screen to practice with a tower of the layout.</summary>
		void Practice(string layout, string oppTower = null, System.Func<EBlockType, GameObject> extra = null)
		{
			PlayerPrefs.SetInt("TutorialBuildDone", 1);
			PlayerPrefs.SetInt("ReloadPractice", 2);
			if (oppTower == null)
				PlayerPrefs.SetInt("TutorialPlayStepDone", 1);
			tower = Battle.KeptObjects(layout, oppTower, extra);
			Battle.RegisterPractice();
			SceneLoader.Instance.LoadScene("Practice");
			Assert.True(EngineHost.RunUntil(() => GridBuilding.EnemyBuilding != null && GridBuilding.EnemyBuilding.Blocks != null
				&& GridBuilding.EnemyBuilding.Blocks.Count > 0, 10));
			opponent = GridBuilding.EnemyBuilding.gameObject;
			EngineHost.RunSeconds(1);
		}

		[Fact]
		public void J30_InThePracticeTutorialTheTutorialTowerFiresAndThePlayersShotLands()
		{
			// The tutorial tower: its core (0,0), wood (2,0) and (3,0), its catapult (3,1) in front.
			Practice(Battle.Layout, "2,-1,-1,-1, -1,-1,-1,-1, 0,-1,-1,-1, 0,1,-1,-1, 0");
			EngineHost.RunSeconds(1);
			Assert.Equal(0, PlayerPrefs.GetInt("TutorialPlayStepFinished"));
			Assert.True(TutorialManager.Instance.tutorialSoCantPressAnything);
			Assert.True(TutorialAITower.Instance.fakeArcher.activeSelf);
			Assert.Equal(EBuildingMode.PRACTICE, tower.GetComponent<BuildingMode>().Mode);
			Assert.Equal(EBlockType.CATAPULT, Battle.Block(opponent, 3, 1).BlockType);

			// The tutorial's first two steps, then its tower's shot at the player's wood (3,1).
			TutorialManager.Instance.Done();
			TutorialManager.Instance.Done();
			Assert.Equal(2, PlayerPrefs.GetInt("TutorialPlayStepFinished"));
			GridBlock mine = Battle.Block(tower, 3, 1);
			TutorialAITower.Instance.firePower = Battle.MaxSpeed;
			TutorialAITower.Instance.fireAngle = Battle.AngleTo(opponent, Battle.Block(opponent, 3, 1), mine);
			TutorialAITower.Instance.SingleShot();
			EngineHost.RunSeconds(2);
			Assert.True(mine.GetComponent<BlockHealth>().IsDestroyed());

			GridBlock target = Battle.Block(opponent, 3, 0);
			Battle.PullAndRelease(tower, Battle.Block(tower, 3, 0), target);
			EngineHost.RunSeconds(2);
			Assert.True(target.GetComponent<BlockHealth>().IsDestroyed());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J33_APulledCatapultDestroysTheBlockItHitsAndTheBlockAboveFalls()
		{
			// The practice tower copies the player's, facing it: its catapult (3,0) is in front.
			Practice(Battle.Layout);
			GridBlock catapult = Battle.Block(tower, 3, 0), target = Battle.Block(opponent, 3, 0), above = Battle.Block(opponent, 3, 1);
			Assert.Equal(EBlockType.CATAPULT, target.BlockType);

			Battle.PullAndRelease(tower, catapult, target);
			Assert.Equal(Battle.MaxSpeed, catapult.GetComponent<NAimingLaunchSpeed.AimingLaunchSpeed>().LaunchSpeed);
			EngineHost.RunSeconds(1.5f);

			Assert.False(target.gameObject.activeSelf);
			Assert.True(target.GetComponent<BlockHealth>().IsDestroyed());
			Assert.NotNull(above.destroyBlockComp);
			EngineHost.RunSeconds(3.5f);
			Assert.False(above.gameObject.activeSelf);
			Assert.True(Battle.Block(opponent, 0, 1).gameObject.activeSelf);
			BlockHealth core = Battle.Block(opponent, 1, 0).GetComponent<BlockHealth>();
			Assert.Equal(core.MaxHealth, core.CurrentHealth);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J40_MovingTheClockBackBeforeAShotUndoesItsDamageAndForwardAgainRedoesItOnce()
		{
			// The core (0,0); the catapult (3,1) on a wood block of 100 health.
			Practice("2,-1,-1,-1, -1,-1,-1,-1, -1,-1,-1,-1, 0,1,-1,-1, 0", null, type => type == EBlockType.WOOD ? Battle.BlockPrefab(type, EBlockCategory.BUILDING, 100) : null);
			BlockHealth target = Battle.Block(opponent, 3, 0).GetComponent<BlockHealth>();
			float before = Timeline.Instance.CurrentTime;
			Battle.PullAndRelease(tower, Battle.Block(tower, 3, 1), target.GetComponent<GridBlock>());
			EngineHost.RunSeconds(1.5f);
			float after = Timeline.Instance.CurrentTime;
			Assert.Equal(40, target.CurrentHealth);

			Timeline.Instance.Running = false;
			Timeline.Instance.CurrentTime = before;
			Assert.True(Timeline.Instance.InPast);
			Assert.Equal(100, target.CurrentHealth);
			Timeline.Instance.CurrentTime = after;
			Assert.Equal(40, target.CurrentHealth);
			Assert.True(target.gameObject.activeSelf);

			GameObject clock = new GameObject("Clock");
			clock.AddComponent<UILabel>();
			clock.AddComponent<TimeLabel>();
			Timeline.Instance.CurrentTime = 3725.4f;
			EngineHost.RunFrames(1);
			Assert.Equal("01:02:05", clock.GetComponent<UILabel>().text);
			Assert.Empty(EngineHost.Exceptions);
		}

		/// <summary>The tutorial tower's shot from its catapult (3,0) onto a block of the player's.</summary>
		void OpponentShootsAt(GridBlock mine)
		{
			TutorialAITower.Instance.firePower = Battle.MaxSpeed;
			TutorialAITower.Instance.fireAngle = Battle.AngleTo(opponent, Battle.Block(opponent, 3, 0), mine);
			TutorialAITower.Instance.SingleShot();
			EngineHost.RunSeconds(2.5f);
		}

		[Fact]
		public void J34_AShieldAppliedToThePlayersBlocksStopsThePhysicalDamageOfAShot()
		{
			// The core (0,0), a shield block (2,0), the catapult (3,0) under wood (3,1).
			Practice("2,-1,-1,-1, -1,-1,-1,-1, 5,-1,-1,-1, 1,0,-1,-1, 0");
			GridBlock wood = Battle.Block(tower, 3, 1);
			Battle.Tap(tower, 2, 0);
			Battle.Tap(tower, 3, 1);
			EngineHost.RunSeconds(1);

			OpponentShootsAt(wood);
			Assert.Equal(50, wood.GetComponent<BlockHealth>().CurrentHealth);
			Assert.Single(PlayerHealthRecord.LocalPlayerHealthRecord.Records);

			EngineHost.RunSeconds(5);
			OpponentShootsAt(wood);
			Assert.True(wood.GetComponent<BlockHealth>().IsDestroyed());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void HealAppliedToADamagedBlockBringsItBackToItsFullHealthAndNoFurther()
		{
			// As J34, with a healing support block (20 a second for 5 s) and wood of 100 health.
			Practice("2,-1,-1,-1, -1,-1,-1,-1, 5,-1,-1,-1, 1,0,-1,-1, 0", null, type =>
			{
				if (type == EBlockType.WOOD)
					return Battle.BlockPrefab(type, EBlockCategory.BUILDING, 100);
				if (type != EBlockType.MYSTIC_SHIELD)
					return null;
				GameObject heal = Battle.Support(type, "NBlockHeal.BlockHeal");
				heal.GetComponent<NBlockHeal.BlockHeal>().healingPerSecond = 20;
				return heal;
			});
			GridBlock wood = Battle.Block(tower, 3, 1);
			OpponentShootsAt(wood);
			Assert.Equal(40, wood.GetComponent<BlockHealth>().CurrentHealth);

			Battle.Tap(tower, 2, 0);
			Battle.Tap(tower, 3, 1);
			EngineHost.RunSeconds(3.2f);
			Assert.InRange(wood.GetComponent<BlockHealth>().CurrentHealth, 80, 99);
			EngineHost.RunSeconds(3);
			Assert.Equal(100, wood.GetComponent<BlockHealth>().CurrentHealth);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J35_AWeaponRechargesFasterBesideTheCoreAndLevelsUpOnTheClock()
		{
			// The catapult recharges in 4 s, less the core's boost of 1 beside it; it levels up at
			// 3 s to 100 damage. The core (2,0), the catapult (3,0) under wood (3,1).
			Practice("-1,-1,-1,-1, -1,-1,-1,-1, 2,-1,-1,-1, 1,0,-1,-1, 0", null, type =>
			{
				GameObject block = null;
				if (type == EBlockType.CORE)
				{
					block = Battle.Core();
					EngineHost.Set(block.AddComponent<NBlockProximityChargeBoost.BlockProximityChargeBoost>(), "chargeBoost", 1f);
				}
				if (type == EBlockType.CATAPULT)
				{
					block = Battle.Weapon(type);
					block.AddComponent<NBlockCharge.BlockCharge>().BaseRechargeTime = 4;
					Component leveling = Battle.Add(block, "NBlockLeveling.BlockLeveling");
					EngineHost.Set(leveling, "levelingTimes", new List<float> { 3 });
					EngineHost.Set(leveling, "rechargeTimes", new List<float> { 4 });
					EngineHost.Set(leveling, "aoeSizes", new List<NProjectileShooter.EAoe> { NProjectileShooter.EAoe.ONE_BY_ONE });
					EngineHost.Set(leveling, "physicalDamages", new List<int> { 60, 100 });
				}
				return block;
			});
			GridBlock catapult = Battle.Block(tower, 3, 0);
			NBlockCharge.BlockCharge charge = catapult.GetComponent<NBlockCharge.BlockCharge>();
			Assert.Equal(3, charge.RechargeTime);
			EngineHost.RunSeconds(2);
			Assert.Equal(100, Battle.Block(opponent, 3, 0).GetComponent<NBlockDamage.BlockDamage>().PhysicalDamage);

			GridBlock first = Battle.Block(opponent, 3, 1), second = Battle.Block(opponent, 3, 0);
			Battle.PullAndRelease(tower, catapult, first);
			EngineHost.RunSeconds(1.5f);
			Assert.True(first.GetComponent<BlockHealth>().IsDestroyed());
			Assert.True(charge.Cooldown > 0);
			Battle.PullAndRelease(tower, catapult, second);
			EngineHost.RunSeconds(1);
			Assert.False(second.GetComponent<BlockHealth>().IsDestroyed());

			EngineHost.RunSeconds(1);
			Assert.Equal(0, charge.Cooldown);
			Battle.PullAndRelease(tower, catapult, second);
			EngineHost.RunSeconds(1.5f);
			Assert.True(second.GetComponent<BlockHealth>().IsDestroyed());
			Assert.Empty(EngineHost.Exceptions);
		}

		/// <summary>The player's crafting resources and crystals, all counted together (the loot is random).</summary>
		static int Wealth()
		{
			return NetworkAccount.Instance.GetCurrenceyBalance() + System.Enum.GetValues(typeof(CraftingResources)).Cast<CraftingResources>()
				.Sum(r => NetworkAccount.Instance.GetCurrentQtyOfCraftingResource(r));
		}

		static GameObject Popup(string part) { return GameObject.Find("UI Root/CompletionPopup").transform.Find(part).gameObject; }

		[Fact]
		public void J38_DestroyingTheOpponentsCoreEndsTheMatchInVictoryWithLootAndExperience()
		{
			HydraServer.AddPlayer("alice");
			HydraServer.AddPlayer("bob");
			PlayerPrefs.SetInt("TutorialBuildDone", 1);
			PlayerPrefs.SetInt("TutorialPlayStepDone", 1);
			PlayerPrefs.SetInt("PlayerExperience", 90);
			EngineHost.Build(() =>
			{
				GameObject user = new GameObject("User");
				Object.DontDestroyOnLoad(user);
				user.AddComponent<NetworkAccount>();
				GameObject music = new GameObject("MusicManager");
				Object.DontDestroyOnLoad(music);
				music.AddComponent<AudioSource>();
				music.AddComponent<MusicManager>().mxList = new List<AudioClip>();
				new GameObject("LevelManager").AddComponent<LevelManager>();
				new GameObject("TrophyManager").AddComponent<TrophyManager>();
			});
			tower = Battle.KeptObjects(Battle.Layout);
			bool loggedIn = false, loaded = false;
			NetworkAccount.Instance.Login("alice", "password", ok => loggedIn = ok);
			Assert.True(EngineHost.RunUntil(() => loggedIn));
			GameDataManager.Instance().GetRemoteGamePlayData(() => loaded = true);
			Match match = null;
			Client.Instance.Match.CreateNew(NetworkAccount.Instance.TwoPlayerRegularMatch, Match.Access.Public, (m, request) => match = m);
			Assert.True(EngineHost.RunUntil(() => loaded && match != null));
			HydraServer.JoinMatch("bob", match.Id);
			int wealth = Wealth();

			Battle.RegisterPlay(match);
			SceneLoader.Instance.LoadScene("Play");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Play", 5));
			EngineHost.RunFrames(2);
			opponent = GridBuilding.EnemyBuilding.gameObject;
			// The opponent's tower as it arrives: its core (0,0) in front under wood, its catapult
			// (1,0), wood (3,0); the server's stats: a core of 500.
			opponent.GetComponent<GridBuilding>().FromString("2,0,-1,-1, 1,-1,-1,-1, -1,-1,-1,-1, 0,-1,-1,-1, 0", false);
			// Both players are in: the match starts, as NetworkMatch starts it.
			LevelManager.ExpEarnedThisGame = 0;
			EventSystem.GlobalFire(NNetworkMatch.NetworkMatch.GetNetworkMatch().gameObject, EEventType.START_MATCH);
			EngineHost.RunSeconds(1);

			GridBlock core = Battle.Block(opponent, 0, 0);
			for (int shot = 0; shot < 10 && core.gameObject.activeSelf; shot++)
			{
				Battle.PullAndRelease(tower, Battle.Block(tower, 3, 0), core);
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
			Assert.Equal("+" + earned + "XP", Popup("ratingPointValue").GetComponent<UILabel>().text);
			Assert.True(Wealth() > wealth);
			Assert.Empty(EngineHost.Exceptions);
			NCompletionPopup.CompletionPopup.isVisible = false; // as the next match's intro clears it
		}

		class Recorder : TimedAction
		{
			public readonly List<float> Seen = new List<float>();
			public Recorder(float start) { StartTime = start; }
			public float StartTime { get; private set; }
			public float CurrentTime { set { Seen.Add(value); } }
			public int Id { get; set; } = -1;
			public bool ProcessingComplete { get { return false; } }
			public void Kill(float deathTime) { }
		}

		[Fact]
		public void TimelineStopsAtEachActionStartInOrderBothWaysAndReplaysAnActionHookedInThePast()
		{
			Timeline timeline = Timeline.Instance;
			Recorder a = new Recorder(1), b = new Recorder(2);
			timeline.AddHook(a, 1);
			timeline.AddHook(b, 2);
			Assert.Equal(new[] { 0, 1 }, new[] { a.Id, b.Id });

			timeline.CurrentTime = 3;
			Assert.Equal(new float[] { 1, 2, 3 }, a.Seen);
			Assert.False(timeline.InPast);
			timeline.CurrentTime = 1.5f;
			Assert.Equal(new float[] { 1, 2, 3, 2, 1.5f }, b.Seen);
			Assert.True(timeline.InPast);

			// A shot that started at 0.5, arriving now: the clock goes back to 0.5 and forward again.
			a.Seen.Clear();
			Recorder late = new Recorder(0.5f);
			timeline.AddHook(late, 0.5f);
			Assert.Equal(new float[] { 1, 0.5f, 1, 1.5f }, a.Seen);
			Assert.Equal(new float[] { 1, 1.5f }, late.Seen);
			Assert.Equal(1.5f, timeline.CurrentTime);

			timeline.CurrentTime = -4;
			Assert.Equal(0, timeline.CurrentTime);
		}

		[Fact]
		public void SlowTimeAppliedToTheOpponentsWeaponLengthensItsRechargeWhileItLasts()
		{
			// The core (0,0), a slow time block (2,0), the catapult (3,0), recharging in 4 s.
			Practice("2,-1,-1,-1, -1,-1,-1,-1, 7,-1,-1,-1, 1,-1,-1,-1, 0", null, type =>
			{
				if (type != EBlockType.CATAPULT)
					return null;
				GameObject block = Battle.Weapon(type);
				block.AddComponent<NBlockCharge.BlockCharge>().BaseRechargeTime = 4;
				return block;
			});
			NBlockCharge.BlockCharge theirs = Battle.Block(opponent, 3, 0).GetComponent<NBlockCharge.BlockCharge>();
			Battle.Tap(tower, 2, 0);
			Battle.Tap(opponent, 3, 0);
			EngineHost.RunSeconds(1);
			Assert.Equal(8, theirs.RechargeTime);
			Assert.Equal(4, Battle.Block(tower, 3, 0).GetComponent<NBlockCharge.BlockCharge>().RechargeTime);
			EngineHost.RunSeconds(5);
			Assert.Equal(4, theirs.RechargeTime);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheQuickBarButtonHandsTheSlingshotToTheNextReadyCatapultAndGreysOutWhenAllCharge()
		{
			// Two catapults, (3,0) and (2,0), recharging in 4 s; the core (0,0).
			Practice("2,-1,-1,-1, -1,-1,-1,-1, 1,-1,-1,-1, 1,-1,-1,-1, 0", null, type =>
			{
				if (type != EBlockType.CATAPULT)
					return null;
				GameObject block = Battle.Weapon(type);
				block.AddComponent<NBlockCharge.BlockCharge>().BaseRechargeTime = 4;
				return block;
			});
			GameObject button = GameObject.Find("UI Root/PracticeScreen/CatapultButton");
			Assert.True(button.transform.Find("activeIcon").gameObject.activeSelf);
			GridBlock target = Battle.Block(opponent, 3, 0);
			foreach (int x in new[] { 2, 3 })
			{
				UICamera.Click(button, Vector2.zero);
				EngineHost.RunFrames(1);
				GridBlock catapult = Battle.Block(tower, x, 0);
				Component sling = catapult.GetComponentInChildren(Battle.Game.GetType("NSlingshotInput.SlingshotInput"));
				Assert.NotNull(sling);
				Battle.PullAndRelease(tower, catapult, target, sling.gameObject);
				EngineHost.RunFrames(2);
				Assert.True(catapult.GetComponent<NBlockCharge.BlockCharge>().Cooldown > 0);
			}
			Assert.True(button.transform.Find("deactiveIcon").gameObject.activeSelf);
			EngineHost.RunSeconds(1.5f);
			Assert.True(target.GetComponent<BlockHealth>().IsDestroyed());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void FourWoodBlocksInASquareMergeAndDamageToOneBreaksTheGroupApart()
		{
			// A square of mergeable wood (0,0)-(1,1), the core (2,0), the catapult (3,0).
			Practice("0,0,-1,-1, 0,0,-1,-1, 2,-1,-1,-1, 1,-1,-1,-1, 0", null, type =>
			{
				if (type != EBlockType.WOOD)
					return null;
				GameObject block = Battle.BlockPrefab(type, EBlockCategory.BUILDING, 100);
				NMergeableBlock.MergeableBlock merge = block.AddComponent<NMergeableBlock.MergeableBlock>();
				EngineHost.Set(merge, "spriteNames", new[] { "Merged0", "Merged1", "Merged2", "Merged3", "Pair0", "Pair1" });
				EngineHost.Set(merge, "defaultImage", "Wood");
				return block;
			});
			string[] Sprites() => new[] { Battle.Block(tower, 0, 0), Battle.Block(tower, 1, 0), Battle.Block(tower, 0, 1), Battle.Block(tower, 1, 1) }
				.Select(b => b.GetComponent<NSharedVisualization.SharedVisualization>().Visualization.GetComponent<NDamageState.DamageState>().Pristine.spriteName).ToArray();
			Assert.Equal(new[] { "Merged0", "Merged1", "Merged2", "Merged3" }, Sprites());
			Assert.Equal(3, Battle.Block(tower, 1, 1).GetComponent<NMergeableBlock.MergeableBlock>().Companions.Count);

			OpponentShootsAt(Battle.Block(tower, 1, 1));
			Assert.Equal(40, Battle.Block(tower, 1, 1).GetComponent<BlockHealth>().CurrentHealth);
			Assert.Equal(new[] { "Wood", "Wood", "Wood", "Wood" }, Sprites());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void DraggingTheAimingHandleBackSetsTheAngleFromItsDirectionAndTheSpeedFromItsLength()
		{
			Practice(Battle.Layout, null, type =>
			{
				if (type != EBlockType.CATAPULT)
					return null;
				GameObject block = Battle.Weapon(type);
				GameObject handle = new GameObject("AimHandle");
				handle.transform.SetParent(block.transform, false);
				EngineHost.Set(Battle.Add(handle, "NAimingInput.AimingInput"), "launchSpeedLine", handle.AddComponent<UISprite>());
				return block;
			});
			GridBlock catapult = Battle.Block(tower, 3, 0);
			GameObject aim = catapult.transform.Find("AimHandle").gameObject;
			// Pulled 250 units back and down at 30 degrees, half of the handle's reach of 500.
			Vector3 back = new Vector3(-Mathf.Cos(30 * Mathf.Deg2Rad), -Mathf.Sin(30 * Mathf.Deg2Rad), 0) * 250;
			UICamera.Press(aim, true, Battle.OnScreen(catapult.transform, Vector3.zero));
			UICamera.Drag(Battle.OnScreen(catapult.transform, back * 0.5f));
			UICamera.Drag(Battle.OnScreen(catapult.transform, back));

			Assert.Equal(30, catapult.GetComponent<NAimingAngle.AimingAngle>().Angle, 2);
			Assert.Equal(500 + 2500 * 0.5f, catapult.GetComponent<NAimingLaunchSpeed.AimingLaunchSpeed>().LaunchSpeed, 1);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void NullMagicAppliedToThePlayersBlocksStopsTheMagicalDamageOfAShot()
		{
			// As J34 with a null magic block (2,0); the catapults' damage is magical.
			Practice("2,-1,-1,-1, -1,-1,-1,-1, 6,-1,-1,-1, 1,0,-1,-1, 0", null, type =>
			{
				if (type != EBlockType.CATAPULT)
					return null;
				GameObject block = Battle.Weapon(type);
				block.GetComponent<NBlockDamage.BlockDamage>().PhysicalDamage = 0;
				block.GetComponent<NBlockDamage.BlockDamage>().MagicalDamage = 60;
				return block;
			});
			GridBlock wood = Battle.Block(tower, 3, 1);
			Battle.Tap(tower, 2, 0);
			Battle.Tap(tower, 3, 1);
			EngineHost.RunSeconds(1);

			OpponentShootsAt(wood);
			Assert.Equal(50, wood.GetComponent<BlockHealth>().CurrentHealth);
			EngineHost.RunSeconds(5);
			OpponentShootsAt(wood);
			Assert.True(wood.GetComponent<BlockHealth>().IsDestroyed());
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
