/*
 * Applies a timed physical-damage shield to the blocks in a 2x2 area when this object's own
 * EventSystem raises TARGET_FIRE. OnTargetFire picks the player or enemy building from the
 * message. It then collects BlockHealth from each active, non-nulled block under the cells and
 * gives each a HealthEffectAction with NegatePhysicalDamage, running from the fire time for
 * duration seconds.
 */
using System.Collections.Generic;
using NUtilities;
using NEventSystem;
using NGridBlocks;
using NGridBuilding;
using NGridBuildingVisualization;
using NBlockHealth;
using NHealthEffectAction;
using NTargetingInput;
using NBlockCharge;
using NPlayScreen;
using UnityEngine;

namespace NBlockShield {
	public class BlockShield : NListeningComponent.ListeningComponent {
		[SerializeField] public float duration;
		[SerializeField] private GameObject effectPrefab;
		[SerializeField] private CSSoundManager.Sounds sound;

		private void OnTargetFire(object sender, EventMessage message) {
			TargetFireMessage targetFire = (TargetFireMessage)message;
			GameObject buildingObj = targetFire.IsTargetingLocalBuilding ? GridBuilding.PlayerBuilding.gameObject : GridBuilding.EnemyBuilding.gameObject;
			if (buildingObj) {
				GridBuildingVisualization visualization = buildingObj.GetComponent<GridBuildingVisualization>();
				GridBuilding building = buildingObj.GetComponent<GridBuilding>();
				if (visualization && building) {
					List<Tuple<BlockHealth, IntVector2>> blocks = new List<Tuple<BlockHealth, IntVector2>>();
					IntVector2[] gridPositions = visualization.GetGridPositionsIn2x2Range(targetFire.TargetPosition);
					// The effect center is the midpoint of cells 0 and 1 in x and of cells 0 and 2
					// in y; with cell 0 at x 0 and cell 1 at x 2, centerX is 1.
					float centerX = (visualization.GetPositionFromGridPosition(gridPositions[1]).x + visualization.GetPositionFromGridPosition(gridPositions[0]).x) / 2f;
					float centerY = (visualization.GetPositionFromGridPosition(gridPositions[2]).y + visualization.GetPositionFromGridPosition(gridPositions[0]).y) / 2f;
					Vector3 centerPosition = new Vector3(centerX, centerY, 0.0f);
					bool anyBlocksExist = false;
					for (int i = 0; i < gridPositions.Length; ++i) {
						IntVector2 gridPosition = gridPositions[i];
						GridBlock block = building.GetBlock(gridPosition);
						if (block != null && block.gameObject.activeSelf) {
							// Actions are keyed by the cell's position inside the block, so a
							// block covering several cells gets one action per cell.
							IntVector2 blockGridPosition = visualization.ConvertTowerGridPositionToBlockGridPosition(gridPosition);
							if (!block.IsNulled(blockGridPosition)) {
								BlockHealth health = block.GetComponent<BlockHealth>();
								if (health) {
									anyBlocksExist = true;
									blocks.Add(new Tuple<BlockHealth, IntVector2>(health, blockGridPosition));
								}
							}
						}
					}

					// With no shieldable block under the target, there is no counter, effect or
					// recharge.
					if (!anyBlocksExist) {
						return;
					}

					// Only a shield in the player's building adds to the play screen's
					// shields-used tally.
					if (transform.parent.gameObject.GetComponent<GridBuilding>() == GridBuilding.PlayerBuilding && PlayScreen.Instance != null) {
						PlayScreen.Instance.IncrementShieldsUsed();
					}

					for (int i = 0; i < blocks.Count; ++i) {
						CSSoundManager.Sounds soundToUse = sound;
						// Only the first action carries the sound, so one activation plays it
						// once.
						if (i > 0) {
							soundToUse = CSSoundManager.Sounds.NONE;
						}
						HealthEffectAction action = new HealthEffectAction(targetFire.Time, targetFire.Time + duration, blocks[i].Item1, blocks[i].Item2, new NegatePhysicalDamage(), effectPrefab, buildingObj, centerPosition, message.Remote, soundToUse);
						blocks[i].Item1.GetComponent<GridBlock>().AddNullableAction(action, blocks[i].Item2);
					}

					BlockCharge blockCharge = GetComponent<BlockCharge>();
					// The recharge window starts at PrepareTime, not the fire time, and only for a
					// positive RechargeTime.
					if (blockCharge && blockCharge.RechargeTime > 0.0f) {
						BlockChargeAction action = new BlockChargeAction(blockCharge, targetFire.PrepareTime, targetFire.PrepareTime + blockCharge.RechargeTime, message.Remote);
					}
				}
			}
		}

		protected override void Listen() {
			EventSystem eventSystem = GetComponent<EventSystem>();
			if (eventSystem) {
				eventSystem.Listen(EEventType.TARGET_FIRE, OnTargetFire);
			}
		}

		protected override void StopListening() {
			EventSystem eventSystem = GetComponent<EventSystem>();
			if (eventSystem) {
				eventSystem.StopListening(EEventType.TARGET_FIRE, OnTargetFire);
			}
		}
	}
}
