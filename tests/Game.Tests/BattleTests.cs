using NBlockHealth;
using NGridBlocks;
using NGridBuilding;
using NSceneLoader;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BattleTests : GameTest
	{
		GameObject tower, opponent;

		/// <summary>The player goes from the build screen to practice with a tower of the layout.</summary>
		void Practice(string layout, bool tutorialDone = true)
		{
			PlayerPrefs.SetInt("TutorialBuildDone", 1);
			PlayerPrefs.SetInt("ReloadPractice", 2);
			if (tutorialDone)
				PlayerPrefs.SetInt("TutorialPlayStepDone", 1);
			tower = Battle.KeptObjects(layout);
			Battle.RegisterPractice();
			SceneLoader.Instance.LoadScene("Practice");
			Assert.True(EngineHost.RunUntil(() => GridBuilding.EnemyBuilding != null && GridBuilding.EnemyBuilding.Blocks != null
				&& GridBuilding.EnemyBuilding.Blocks.Count > 0, 10));
			opponent = GridBuilding.EnemyBuilding.gameObject;
			EngineHost.RunSeconds(1);
		}

		[Fact]
		public void J33_a_pulled_catapult_destroys_the_block_it_hits_and_the_block_above_falls()
		{
			Practice(Battle.Layout);
			GridBlock catapult = Battle.Block(tower, 3, 0), target = Battle.Block(opponent, 3, 0), above = Battle.Block(opponent, 3, 1);
			Assert.Equal(EBlockType.CATAPULT, target.BlockType);

			Battle.PullAndRelease(tower, catapult, target);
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
	}
}
