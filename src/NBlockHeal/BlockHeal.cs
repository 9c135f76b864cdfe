/*
 * Heals the blocks under a 2x2 target area of either building when a TARGET_FIRE event arrives on
 * this object's event system. The handler collects the live, non-nulled block sections that have a
 * BlockHealth. For each one it creates a timed HealAction spanning the configured duration and
 * attaches it to that block. It also builds a HealthRecord of twenty evenly spaced heal ticks,
 * which is stored only when the fire is not remote. It then links heal actions that hit the same
 * block and starts a recharge if a charge component is present.
 */
using UnityEngine;
using NGridBlocks;
using NTargetingInput;
using static CSSoundManager;

namespace NBlockHeal {

public class BlockHeal : NListeningComponent.ListeningComponent {
    [SerializeField] public float duration; // how long the action lasts
    [SerializeField] public float healingPerSecond; // amount of heal per second per block
    [SerializeField] private GameObject effectPrefab; // The particle effect that gets played while healing
    [SerializeField] private Sounds sound; // Sound played when healing
    

    private void OnTargetFire(object sender, NEventSystem.EventMessage message) {
        
        TargetFireMessage targetFireMessage = (TargetFireMessage)message;
        
        // Find the building to heal.
        GameObject toheal = targetFireMessage.IsTargetingLocalBuilding ? NGridBuilding.GridBuilding.PlayerBuilding.gameObject : NGridBuilding.GridBuilding.EnemyBuilding.gameObject;
        if (toheal) {
            NGridBuildingVisualization.GridBuildingVisualization building = toheal.GetComponent<NGridBuildingVisualization.GridBuildingVisualization>();
            NGridBuilding.GridBuilding buildingComp = toheal.GetComponent<NGridBuilding.GridBuilding>();
            if (building && buildingComp) {
                // Now we know what to heal, find the block tiles to heal.
                System.Collections.Generic.List<NUtilities.Tuple<NBlockHealth.BlockHealth, NUtilities.IntVector2>> blocksToHeal = new System.Collections.Generic.List<NUtilities.Tuple<NBlockHealth.BlockHealth, NUtilities.IntVector2>>();

                // The effect is centred between the 2x2 positions: x is averaged from positions 0
                // and 1, y from positions 0 and 2. For example, x values of 100 and 140 and y
                // values of 50 and 90 give a centre of (120, 70).
                NUtilities.IntVector2[] surroundingGridPos = building.GetGridPositionsIn2x2Range(targetFireMessage.TargetPosition);
                float avgX = (building.GetPositionFromGridPosition(surroundingGridPos[1]).x + building.GetPositionFromGridPosition(surroundingGridPos[0]).x) / 2.0f;
                float avgY = (building.GetPositionFromGridPosition(surroundingGridPos[2]).y + building.GetPositionFromGridPosition(surroundingGridPos[0]).y) / 2.0f;
                Vector3 effectPosition = new Vector3(avgX, avgY, 0);

                bool healAvailable = false;
                for (int i = 0; i < surroundingGridPos.Length; ++i) {
                    NUtilities.IntVector2 gridPos = surroundingGridPos[i];
                    GridBlock block = buildingComp.GetBlock(gridPos);
                    // A position is skipped if it is empty, its block is inactive, or that section
                    // of the block is nulled. A block covering several targeted positions is added
                    // once per section, each time with its own block-local position.
                    if (block != null) {
                        if (block.gameObject.activeSelf) {
                            NUtilities.IntVector2 blockGridPos = building.ConvertTowerGridPositionToBlockGridPosition(gridPos);

                            if (!block.IsNulled(blockGridPos)) {                                                        
                                NBlockHealth.BlockHealth blockHealth = block.GetComponent<NBlockHealth.BlockHealth>();
                                if (blockHealth) {
                                    healAvailable = true;
                                    blocksToHeal.Add(new NUtilities.Tuple<NBlockHealth.BlockHealth, NUtilities.IntVector2>(blockHealth, blockGridPos));
                                }
                            }
                        }
                    }
                }

                // When nothing valid is under the target, the handler returns before counting a
                // heal, building a record or starting the recharge.
                if (!healAvailable) {
                    return;
                }

                // if this heal is for the player, store the record
                if (gameObject.transform.parent.gameObject.GetComponent<NGridBuilding.GridBuilding>() == NGridBuilding.GridBuilding.PlayerBuilding) {
                    if (NPlayScreen.PlayScreen.Instance != null) {
                        NPlayScreen.PlayScreen.Instance.IncrementHealsUsed();
                    }
                }



                // create the healing actions and add them to their blocks
                System.Collections.Generic.List<NHealAction.HealAction> healActions = new System.Collections.Generic.List<NHealAction.HealAction>();
                // render the effects within the list of targeted blocks
                System.Collections.Generic.List<NUtilities.IntVector2> blockPositions = new System.Collections.Generic.List<NUtilities.IntVector2>();
                System.Collections.Generic.List<float> blockHeals = new System.Collections.Generic.List<float>();
                
                NBlockHealth.HealthRecord healthRecord = new NBlockHealth.HealthRecord(message.NetworkOrder);

                // The heal is split into 20 equal ticks. With duration 2 and healingPerSecond 15,
                // the interval is 0.1 and each tick heals 1.5, so each position gains 30 over the
                // whole heal.
                float interval = duration / 20f;
                float OneTickHeal = healingPerSecond * (interval);
                for (int k = 0; k < blocksToHeal.Count; ++k) {
                    Sounds playSound = sound;
                    if (k > 0) {
                        playSound = Sounds.NONE; // only the first healing effect gets the sound.
                    }

                    // The position list and the per-tick amount list are filled in the same order,
                    // so index k of each refers to the same block.
                    blockPositions.Add(buildingComp.GetBlockPosition(blocksToHeal[k].Item1.GetComponent<GridBlock>().BlockId));
                    blockHeals.Add(OneTickHeal);

                    // Each HealAction runs from the fire time to the fire time plus duration, and
                    // is registered on its block against the section being healed.
                    NHealAction.HealAction healAction = new NHealAction.HealAction(targetFireMessage.Time, targetFireMessage.Time + duration, blocksToHeal[k].Item1, blocksToHeal[k].Item2, healingPerSecond, effectPrefab, toheal, effectPosition, message.Remote, playSound, message.NetworkOrder);
                    healActions.Add(healAction);
                    blocksToHeal[k].Item1.GetComponent<GridBlock>().AddNullableAction(healAction, blocksToHeal[k].Item2);
                }
                for (int i = 0; i < 20; i++) {
                    // Every entry shares the same position and amount lists and is stamped at the
                    // end of its interval, so the last tick falls exactly at the fire time plus
                    // duration.
                    healthRecord.AddEntry(new NBlockHealth.HealthRecordEntry(blockPositions, blockHeals, targetFireMessage.Time + ((i + 1) * interval), !targetFireMessage.IsTargetingLocalBuilding, message.Remote));
                }

                // Set a health record if this is for the local player.
                if (message.Remote) {
                    // do not save record if it is fired from remote player.
                } else {
                    // The local record is stamped with the timeline's current time, not the fire
                    // time.
                    NBlockHealth.PlayerHealthRecord.LocalPlayerHealthRecord.SetRecord(healthRecord, NTimeline.Timeline.Instance.CurrentTime);
                }

                // Set Healing actions that overlap earlier heals to merge their status.
                for (int i = 0; i < healActions.Count; ++i) {
                    for (int j = 0; j < healActions.Count; ++j) {
                        if (i == j) {
                            continue;
                        }
                        if (healActions[i].HealthBlock == healActions[j].HealthBlock) {
                            healActions[i].AddLinkedHealAction(healActions[j]);
                        }
                    }
                }


                // START CHARGE
                NBlockCharge.BlockCharge charge = GetComponent<NBlockCharge.BlockCharge>();
                // The recharge runs from the message's prepare time for RechargeTime; a recharge
                // time of zero or less starts no charge.
                if (charge && charge.RechargeTime > 0.0f) {
                    NBlockCharge.BlockChargeAction action = new NBlockCharge.BlockChargeAction(charge, targetFireMessage.PrepareTime, targetFireMessage.PrepareTime + charge.RechargeTime, message.Remote);
                }
            }
        }
    }

    /// <summary>
    /// With no EventSystem on this object, nothing is subscribed and fire events are never handled.
    /// </summary>
    protected override void Listen() {
        NEventSystem.EventSystem eventSystem = GetComponent<NEventSystem.EventSystem>();
        if (eventSystem) {
            eventSystem.Listen(NEventSystem.EEventType.TARGET_FIRE, OnTargetFire);
        }
    }

    protected override void StopListening() {
        NEventSystem.EventSystem eventSystem = GetComponent<NEventSystem.EventSystem>();
        if (eventSystem) {
            eventSystem.StopListening(NEventSystem.EEventType.TARGET_FIRE, OnTargetFire);
        }
    }
}
}
