using System.Collections.Generic;
using System.Linq;
using AgoraGames.Hydra;
using NBlockCharge;
using NBlockHealth;
using NBuildingMode;
using NGridBlocks;
using NGridBuilding;
using NTimeline;
using NUtilities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Where the cells of a battle's towers are on its camera's screen, and the player's
	/// pull on a weapon.</summary>
	public static class Battle
	{
		public const float MaxSpeed = 3000;

		/// <summary>The server's stats for the catapults these battles fire: full speed 3000 from -45
		/// degrees, 60 damage on one block, recharging in 4 s, ready at the start, as the support
		/// blocks are.</summary>
		public static void Stats()
		{
			foreach (string stat in new[] { "physicalDamage=60", "initialChargeTime=0", "rechargeTime=4", "firingAngleMin=-45", "firingAngleMax=90",
				"firingSpeedMin=500", "firingSpeedMax=3000", "aoe=1" })
				Stat("weapon.Catapult." + stat);
			foreach (string support in new[] { "MysticShield", "NullMagic", "SlowTime" })
				Stat("support." + support + ".initialChargeTime=0");
		}

		/// <summary>A server stat of a block ("weapon.Catapult.rechargeTime=4").</summary>
		public static void Stat(string stat)
		{
			string[] kv = stat.Split('=');
			HydraServer.SetChannelValue("gamedata", "PlaceableItems." + kv[0], kv[1]);
		}

		public static Vector2 OnScreen(Transform space, Vector3 local)
		{
			Vector3 p = UICamera.mainCamera.WorldToScreenPoint(space.TransformPoint(local));
			return new Vector2(p.x, p.y);
		}

		public static Vector2 CellOnScreen(GameObject tower, int x, int y)
		{
			GridBuilding building = tower.GetComponent<GridBuilding>();
			return OnScreen(tower.transform, new Vector3((x + 0.5f - building.Width / 2f) * Host.Scenes.Cell, (y + 0.5f - building.Height / 2f) * Host.Scenes.Cell, 0));
		}

		/// <summary>The player's pull on a weapon: press on it, drag back against the direction of a
		/// full-speed shot that lands on the target block, let go.</summary>
		public static void PullAndRelease(GameObject tower, GridBlock weapon, GridBlock target, GameObject grab = null)
		{
			float theta = AngleTo(tower, weapon, target) * Mathf.Deg2Rad;
			Vector3 back = new Vector3(-Mathf.Cos(theta), -Mathf.Sin(theta), 0) * 400;
			grab = grab ?? tower;
			UICamera.Press(grab, true, CellOnScreen(tower, Pos(tower, weapon).X, Pos(tower, weapon).Y));
			EngineHost.RunFrames(1);
			UICamera.Drag(OnScreen(weapon.transform, back * 0.5f));
			UICamera.Drag(OnScreen(weapon.transform, back));
			UICamera.Press(grab, false, OnScreen(weapon.transform, back));
		}

		/// <summary>The lower angle, in degrees, of a full-speed shot from the weapon onto the target.</summary>
		public static float AngleTo(GameObject tower, GridBlock weapon, GridBlock target)
		{
			Vector3 to = tower.transform.InverseTransformPoint(target.transform.position) - weapon.transform.localPosition;
			float v = MaxSpeed, g = Host.Scenes.Gravity, dx = to.x, dy = to.y;
			return Mathf.Atan((v * v - Mathf.Sqrt(v * v * v * v - g * (g * dx * dx + 2 * dy * v * v))) / (g * dx)) * Mathf.Rad2Deg;
		}

		/// <summary>A tap on a cell of a tower.</summary>
		public static void Tap(GameObject tower, int x, int y)
		{
			UICamera.Click(tower, CellOnScreen(tower, x, y));
			EngineHost.RunFrames(1);
		}

		public static IntVector2 Pos(GameObject tower, GridBlock block) { return tower.GetComponent<GridBuilding>().GetBlockPosition(block.BlockId); }

		public static GridBlock Block(GameObject tower, int x, int y) { return tower.GetComponent<GridBuilding>().GetBlock(x, y); }
	}

	/// <summary>Practice, reached from the build screen's play button: the player's tower against the
	/// practice tower, which copies it (or, in the play tutorial, is the tutorial's tower). The
	/// towers face each other, each one's column 11 in front (the player's grows by an archer's
	/// column 12).</summary>
	public class BattleTests : GameTest
	{
		GameObject tower, opponent;

		/// <summary>The player's core (9,0) beside wood (8,0) under wood (8,1); the catapult (11,1) on
		/// wood (11,0) under wood (11,2); extra cells (x, y, type id) added.</summary>
		static string Layout(params int[] extra)
		{
			return Tower(new[] { 8, 0, 0, 8, 1, 0, 9, 0, 2, 11, 0, 0, 11, 1, 1, 11, 2, 0 }.Concat(extra).ToArray());
		}

		/// <summary>The player goes from the build screen to practice with the tower, on the battle
		/// stats and those given.</summary>
		void Practice(string layout, bool tutorial = false, params string[] stats)
		{
			Battle.Stats();
			foreach (string stat in stats) Battle.Stat(stat);
			if (!tutorial)
				PlayerPrefs.SetInt("TutorialPlayStepDone", 1);
			ToBattle(layout);
			Assert.True(EngineHost.RunUntil(() => GridBuilding.EnemyBuilding != null && GridBuilding.EnemyBuilding.Blocks != null
				&& GridBuilding.EnemyBuilding.Blocks.Count > 0, 10));
			tower = GridBuilding.PlayerBuilding.gameObject;
			opponent = GridBuilding.EnemyBuilding.gameObject;
			EngineHost.RunSeconds(1);
		}

		[Fact]
		public void J30_InThePracticeTutorialTheTutorialTowerFiresAndThePlayersShotLands()
		{
			Practice(Layout(), true);
			EngineHost.RunSeconds(1);
			Assert.Equal(0, PlayerPrefs.GetInt("TutorialPlayStepFinished"));
			Assert.True(TutorialManager.Instance.tutorialSoCantPressAnything);
			Assert.True(TutorialAITower.Instance.fakeArcher.activeSelf);
			Assert.Equal(EBuildingMode.PRACTICE, tower.GetComponent<BuildingMode>().Mode);
			Assert.Equal(Host.Scenes.TutorialTower, opponent.GetComponent<GridBuilding>().ToString());

			// The tutorial's first two steps, then its tower's shot from its catapult (11,1) at the
			// player's wood (11,2).
			TutorialManager.Instance.Done();
			TutorialManager.Instance.Done();
			Assert.Equal(2, PlayerPrefs.GetInt("TutorialPlayStepFinished"));
			GridBlock mine = Battle.Block(tower, 11, 2);
			TutorialAITower.Instance.firePower = Battle.MaxSpeed;
			TutorialAITower.Instance.fireAngle = Battle.AngleTo(opponent, Battle.Block(opponent, 11, 1), mine);
			TutorialAITower.Instance.SingleShot();
			EngineHost.RunSeconds(2);
			Assert.True(mine.GetComponent<BlockHealth>().IsDestroyed());

			GridBlock target = Battle.Block(opponent, 11, 0);
			Battle.PullAndRelease(tower, Battle.Block(tower, 11, 1), target);
			EngineHost.RunSeconds(2);
			Assert.True(target.GetComponent<BlockHealth>().IsDestroyed());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J33_APulledCatapultDestroysTheBlockItHitsAndTheBlocksAboveFall()
		{
			Practice(Layout());
			GridBlock catapult = Battle.Block(tower, 11, 1), target = Battle.Block(opponent, 11, 0), above = Battle.Block(opponent, 11, 1);
			Assert.Equal(EBlockType.CATAPULT, above.BlockType);

			Battle.PullAndRelease(tower, catapult, target);
			Assert.Equal(Battle.MaxSpeed, catapult.GetComponent<NAimingLaunchSpeed.AimingLaunchSpeed>().LaunchSpeed);
			EngineHost.RunSeconds(1.5f);

			Assert.False(target.gameObject.activeSelf);
			Assert.True(target.GetComponent<BlockHealth>().IsDestroyed());
			Assert.NotNull(above.destroyBlockComp);
			EngineHost.RunSeconds(3.5f);
			Assert.False(above.gameObject.activeSelf);
			Assert.False(Battle.Block(opponent, 11, 2).gameObject.activeSelf);
			Assert.True(Battle.Block(opponent, 8, 1).gameObject.activeSelf);
			BlockHealth core = Battle.Block(opponent, 9, 0).GetComponent<BlockHealth>();
			Assert.Equal(core.MaxHealth, core.CurrentHealth);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J40_MovingTheClockBackBeforeAShotUndoesItsDamageAndForwardAgainRedoesItOnce()
		{
			// The server's wood has 100 health.
			Practice(Layout(), false, "building.Wood.hp=100");
			BlockHealth target = Battle.Block(opponent, 11, 0).GetComponent<BlockHealth>();
			float before = Timeline.Instance.CurrentTime;
			Battle.PullAndRelease(tower, Battle.Block(tower, 11, 1), target.GetComponent<GridBlock>());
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

			Timeline.Instance.CurrentTime = 3725.4f;
			EngineHost.RunFrames(1);
			Assert.Equal("01:02:05", GameObject.Find("PracticeUIRoot/Time").GetComponent<UILabel>().text);
			Assert.Empty(EngineHost.Exceptions);
		}

		/// <summary>The practice tower's shot from its catapult (11,1) onto a block of the player's.</summary>
		void OpponentShootsAt(GridBlock mine)
		{
			TutorialAITower.Instance.firePower = Battle.MaxSpeed;
			TutorialAITower.Instance.fireAngle = Battle.AngleTo(opponent, Battle.Block(opponent, 11, 1), mine);
			TutorialAITower.Instance.SingleShot();
			EngineHost.RunSeconds(2.5f);
		}

		/// <summary>A tap on the player's support block (10,0), then on the player's wood (11,2).</summary>
		void ApplySupportToWood()
		{
			Battle.Tap(tower, 10, 0);
			Battle.Tap(tower, 11, 2);
			EngineHost.RunSeconds(1);
		}

		[Fact]
		public void J34_AShieldAppliedToThePlayersBlocksStopsThePhysicalDamageOfAShot()
		{
			Practice(Layout(10, 0, (int)EBlockType.MYSTIC_SHIELD));
			GridBlock wood = Battle.Block(tower, 11, 2);
			ApplySupportToWood();

			OpponentShootsAt(wood);
			Assert.Equal(50, wood.GetComponent<BlockHealth>().CurrentHealth);

			EngineHost.RunSeconds(5);
			OpponentShootsAt(wood);
			Assert.True(wood.GetComponent<BlockHealth>().IsDestroyed());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void HealAppliedToADamagedBlockBringsItBackToItsFullHealthAndNoFurther()
		{
			// As J34, where the server's shield also heals 20 a second for 5 s and wood has 100 health.
			Practice(Layout(10, 0, (int)EBlockType.MYSTIC_SHIELD), false, "building.Wood.hp=100", "support.MysticShield.heals=true", "support.MysticShield.healAmount=20");
			GridBlock wood = Battle.Block(tower, 11, 2);
			OpponentShootsAt(wood);
			Assert.Equal(40, wood.GetComponent<BlockHealth>().CurrentHealth);

			Battle.Tap(tower, 10, 0);
			Battle.Tap(tower, 11, 2);
			EngineHost.RunSeconds(3.2f);
			Assert.InRange(wood.GetComponent<BlockHealth>().CurrentHealth, 80, 99);
			EngineHost.RunSeconds(3);
			Assert.Equal(100, wood.GetComponent<BlockHealth>().CurrentHealth);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void NullMagicAppliedToThePlayersBlocksStopsTheMagicalDamageOfAShot()
		{
			// As J34 with a null magic block; the server's catapults do magical damage.
			Practice(Layout(10, 0, (int)EBlockType.NULL_MAGIC), false, "weapon.Catapult.physicalDamage=0", "weapon.Catapult.magicDamage=60");
			GridBlock wood = Battle.Block(tower, 11, 2);
			ApplySupportToWood();

			OpponentShootsAt(wood);
			Assert.Equal(50, wood.GetComponent<BlockHealth>().CurrentHealth);
			EngineHost.RunSeconds(5);
			OpponentShootsAt(wood);
			Assert.True(wood.GetComponent<BlockHealth>().IsDestroyed());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J35_AWeaponRechargesFasterBesideTheCoreAndLevelsUpOnTheClock()
		{
			// The catapult (11,1) recharges in 4 s, less the boost of the core (10,1) beside it; it
			// levels up at 10 s to 100 damage. Wood (10,0), (11,0) below, (11,2) and (11,3) above.
			Practice(Tower(10, 0, 0, 10, 1, 2, 11, 0, 0, 11, 1, 1, 11, 2, 0, 11, 3, 0));
			GridBlock catapult = Battle.Block(tower, 11, 1);
			BlockCharge charge = catapult.GetComponent<BlockCharge>();
			Assert.Equal(3, charge.RechargeTime);
			Assert.Equal(60, catapult.GetComponent<NBlockDamage.BlockDamage>().PhysicalDamage);
			Assert.True(EngineHost.RunUntil(() => Timeline.Instance.CurrentTime > 10));
			Assert.Equal(100, catapult.GetComponent<NBlockDamage.BlockDamage>().PhysicalDamage);
			Assert.Equal(100, Battle.Block(opponent, 11, 1).GetComponent<NBlockDamage.BlockDamage>().PhysicalDamage);

			GridBlock first = Battle.Block(opponent, 11, 3), second = Battle.Block(opponent, 11, 2);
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
			// A slow time block (10,0) beside the core (9,0), the catapult (11,1) on wood.
			Practice(Tower(9, 0, 2, 10, 0, (int)EBlockType.SLOW_TIME, 11, 0, 0, 11, 1, 1));
			BlockCharge theirs = Battle.Block(opponent, 11, 1).GetComponent<BlockCharge>();
			Battle.Tap(tower, 10, 0);
			Battle.Tap(opponent, 11, 1);
			EngineHost.RunSeconds(1);
			Assert.Equal(8, theirs.RechargeTime);
			Assert.Equal(4, Battle.Block(tower, 11, 1).GetComponent<BlockCharge>().RechargeTime);
			EngineHost.RunSeconds(5);
			Assert.Equal(4, theirs.RechargeTime);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheQuickBarButtonHandsTheSlingshotToTheNextReadyCatapultAndGreysOutWhenAllCharge()
		{
			// Two catapults, (11,1) and (11,2), on wood and under wood (11,3); the core (9,0).
			Practice(Tower(9, 0, 2, 11, 0, 0, 11, 1, 1, 11, 2, 1, 11, 3, 0));
			GameObject button = GameObject.Find("PracticeUIRoot/QuickBar/CATAPULT");
			Assert.True(button.transform.Find("activeIcon").gameObject.activeSelf);
			GridBlock target = Battle.Block(opponent, 11, 3);
			foreach (int y in new[] { 1, 2 })
			{
				UICamera.Click(button, Vector2.zero);
				EngineHost.RunFrames(1);
				GridBlock catapult = Battle.Block(tower, 11, y);
				var sling = catapult.GetComponentInChildren<NSlingshotInput.SlingshotInput>();
				Assert.NotNull(sling);
				Battle.PullAndRelease(tower, catapult, target, sling.gameObject);
				EngineHost.RunFrames(2);
				Assert.True(catapult.GetComponent<BlockCharge>().Cooldown > 0);
			}
			Assert.True(button.transform.Find("deactiveIcon").gameObject.activeSelf);
			EngineHost.RunSeconds(1.5f);
			Assert.True(target.GetComponent<BlockHealth>().IsDestroyed());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void FourWoodBlocksInASquareMergeAndDamageToOneBreaksTheGroupApart()
		{
			// A square of wood (10,0)-(11,1) of the server's 100 health, the catapult (11,2) on it,
			// the core (9,0).
			Practice(Tower(9, 0, 2, 10, 0, 0, 11, 0, 0, 10, 1, 0, 11, 1, 0, 11, 2, 1), false, "building.Wood.hp=100");
			string[] Sprites() => new[] { Battle.Block(tower, 10, 0), Battle.Block(tower, 11, 0), Battle.Block(tower, 10, 1), Battle.Block(tower, 11, 1) }
				.Select(b => b.GetComponent<NSharedVisualization.SharedVisualization>().Visualization.GetComponent<NDamageState.DamageState>().Pristine.spriteName).ToArray();
			Assert.Equal(new[] { "Merged0", "Merged1", "Merged2", "Merged3" }, Sprites());
			Assert.Equal(3, Battle.Block(tower, 11, 1).GetComponent<NMergeableBlock.MergeableBlock>().Companions.Count);

			TutorialAITower.Instance.firePower = Battle.MaxSpeed;
			TutorialAITower.Instance.fireAngle = Battle.AngleTo(opponent, Battle.Block(opponent, 11, 2), Battle.Block(tower, 11, 1));
			TutorialAITower.Instance.SingleShot();
			EngineHost.RunSeconds(2.5f);
			Assert.Equal(40, Battle.Block(tower, 11, 1).GetComponent<BlockHealth>().CurrentHealth);
			Assert.Equal(new[] { "Wood", "Wood", "Wood", "Wood" }, Sprites());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void DraggingTheAimingHandleBackSetsTheAngleFromItsDirectionAndTheSpeedFromItsLength()
		{
			Practice(Layout());
			GridBlock catapult = Battle.Block(tower, 11, 1);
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
	}
}
