/*
 * Applies a timed charge effect to the chargeable blocks in a 2x2 area when this object's own
 * EventSystem raises TARGET_FIRE. The handler picks the player or enemy building from the message.
 * It collects BlockCharge from each active, non-nulled block under the cells and registers one
 * ChargeEffectAction per cell, running from the fire time for duration seconds. Actions that hit
 * the same block are then linked to each other. Listen and StopListening manage the subscription
 * on this object's EventSystem.
 */
using System.Collections.Generic;
using NUtilities;
using NEventSystem;
using NGridBlocks;
using NGridBuilding;
using NGridBuildingVisualization;
using NBlockCharge;
using NChargeEffectAction;
using NTargetingInput;
using NPlayScreen;
using UnityEngine;

namespace NBlockSlowTime
{
	public class BlockSlowTime : NListeningComponent.ListeningComponent
	{
		[SerializeField] public float duration;
		[SerializeField] private GameObject effectPrefab;
		[SerializeField] private CSSoundManager.Sounds sound;

		private void OnTargetFire(object sender, EventMessage message) 
		{
			TargetFireMessage targetFire = (TargetFireMessage) message;
			GameObject buildingObj = targetFire.IsTargetingLocalBuilding ? GridBuilding.PlayerBuilding.gameObject : GridBuilding.EnemyBuilding.gameObject;
			if (buildingObj) 
			{
				GridBuildingVisualization visualization = buildingObj.GetComponent<GridBuildingVisualization>();
				GridBuilding building = buildingObj.GetComponent<GridBuilding>();
				if (visualization && building) 
				{
					List<Tuple<BlockCharge,IntVector2>> blocks = new List<Tuple<BlockCharge,IntVector2>>();
					IntVector2[] gridPositions = visualization.GetGridPositionsIn2x2Range(targetFire.TargetPosition);
					// The effect center is the midpoint of cells 0 and 1 in x and of cells 0 and 2
					// in y.
					float centerX = (visualization.GetPositionFromGridPosition(gridPositions[1]).x + visualization.GetPositionFromGridPosition(gridPositions[0]).x) / 2f;
					float centerY = (visualization.GetPositionFromGridPosition(gridPositions[2]).y + visualization.GetPositionFromGridPosition(gridPositions[0]).y) / 2f;
					Vector3 centerPosition = new Vector3(centerX, centerY, 0.0f);
					bool anyBlocksExist = false;
					for (int i = 0; i < gridPositions.Length; ++i) 
					{
						IntVector2 gridPosition = gridPositions[i];
						GridBlock block = building.GetBlock(gridPosition);
						if (block != null && block.gameObject.activeSelf) 
						{
							// The action is keyed by the cell's position inside the block, so a
							// block covering several cells appears once per cell in the list.
							IntVector2 blockGridPosition = visualization.ConvertTowerGridPositionToBlockGridPosition(gridPosition);
							if (!block.IsNulled(blockGridPosition)) 
							{
								BlockCharge charge = block.GetComponent<BlockCharge>();
								if (charge) 
								{
									anyBlocksExist = true;
									blocks.Add(new Tuple<BlockCharge,IntVector2>(charge,blockGridPosition));
								}
							}
						}
					}

					// Without a chargeable block under the target, there is no counter, effect or
					// recharge.
					if (!anyBlocksExist) 
					{
						return;
					}

					// Player-owned activations add to the same shields-used counter on the play
					// screen.
					if (transform.parent.gameObject.GetComponent<GridBuilding>() == GridBuilding.PlayerBuilding && PlayScreen.Instance != null)
					{
						PlayScreen.Instance.IncrementShieldsUsed();
					}

					List<ChargeEffectAction> actions = new List<ChargeEffectAction>();
					for (int i = 0; i < blocks.Count; ++i) 
					{
						// Each action receives the block's RechargeTime as it stands when the
						// effect is created.
						float chargeTime = blocks[i].Item1.RechargeTime;
						CSSoundManager.Sounds soundToUse = sound;
						// Only the first action plays the sound.
						if (i > 0) 
						{
							soundToUse = CSSoundManager.Sounds.NONE;
						}
						ChargeEffectAction action = new ChargeEffectAction(targetFire.Time, targetFire.Time + duration, blocks[i].Item1, blocks[i].Item2, chargeTime, effectPrefab, buildingObj, centerPosition, message.Remote, soundToUse);
						actions.Add(action);
						blocks[i].Item1.GetComponent<GridBlock>().AddNullableAction(action, blocks[i].Item2);
					}

					// Every pair of actions sharing a ChargeBlock is linked both ways; a block
					// covering two cells gets two actions, each linked to the other.
					for (int i = 0; i < actions.Count; ++i) 
					{
						for (int j = 0; j < actions.Count; ++j) 
						{
							if (i == j) 
							{
								continue;
							}
							if (actions[i].ChargeBlock == actions[j].ChargeBlock) 
							{
								actions[i].AddLinkedChargeEffectAction(actions[j]);
							}
						}
					}

					BlockCharge blockCharge = GetComponent<BlockCharge>();
					// The recharge window begins at PrepareTime and lasts RechargeTime, only when
					// that is positive.
					if (blockCharge && blockCharge.RechargeTime > 0.0f) 
					{
						new BlockChargeAction(blockCharge, targetFire.PrepareTime, targetFire.PrepareTime + blockCharge.RechargeTime, message.Remote);
					}
				}
			}
		}

		protected override void Listen() 
		{
			EventSystem eventSystem = GetComponent<EventSystem>();
			if (eventSystem) 
			{
				eventSystem.Listen(EEventType.TARGET_FIRE, OnTargetFire);
			}
		}

		protected override void StopListening() 
		{
			EventSystem eventSystem = GetComponent<EventSystem>();
			if (eventSystem) 
			{
				eventSystem.StopListening(EEventType.TARGET_FIRE, OnTargetFire);
			}
		}
	}
}
