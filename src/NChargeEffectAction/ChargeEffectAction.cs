/*
 * Runs one timed charge effect on a block of a grid building. While timeline time is inside
 * [startTime, deathTime), it adds chargeIncrease to the block's Debuff, shows a pooled FX object
 * on the block and plays a sound. The timeline drives it through the CurrentTime setter, which
 * catches boundary crossings in both directions, so scrubbing backward undoes and redoes the
 * effect. Linked actions prevent a second Debuff increase at the same moment. Kill moves the end
 * time.
 */
using NGridBlocks;
using NBlockCharge;
using NGridBuilding;
using NTimeline;
using NUtilities;
using System.Collections.Generic;
using UnityEngine;

namespace NChargeEffectAction {
    public class ChargeEffectAction : TimedAction {
        int id = -1;
        float startTime;
        /// <summary>
        /// Starts at -1, so the first update counts as a forward move from before startTime
        /// whenever startTime is above -1.
        /// </summary>
        float currentTime = -1f;
        float deathTime = -1f;
        float chargeIncrease;
        BlockCharge blockCharge;
        IntVector2 positionOnBlock;
        GameObject effectPrefab, effect, buildingGo;
        Vector3 center;
        List<ChargeEffectAction> linkedChargeEffectActions;
        /// <summary>
        /// isActive is true only while this action's own chargeIncrease is counted in
        /// blockCharge.Debuff. isRemote makes ToDict return nothing.
        /// </summary>
        bool isActive, isRemote;
        CSSoundManager.Sounds chargeSound;
        GridBlock cachedGridBlock;
        bool processingComplete;

        public ChargeEffectAction(float startTime, float deathTime, BlockCharge blockCharge, IntVector2 positionOnBlock,
                                  float chargeIncrease, GameObject effectPrefab, GameObject buildingGo, Vector3 center,
                                  bool isRemote, CSSoundManager.Sounds chargeSound) {
            linkedChargeEffectActions = new List<ChargeEffectAction>();
            this.startTime = startTime;
            this.deathTime = deathTime;
            this.blockCharge = blockCharge;
            this.positionOnBlock = positionOnBlock;
            this.chargeIncrease = chargeIncrease;
            this.effectPrefab = effectPrefab;
            this.buildingGo = buildingGo;
            this.center = center;
            this.isRemote = isRemote;
            this.chargeSound = chargeSound;
            // Hooks into the timeline at startTime and then records the action there. Remote
            // actions give an empty dictionary and are not recorded.
            Timeline.Instance.AddHook(this, startTime);
            Dictionary<string, string> chargeEffectActionDict = ToDict();
            if (chargeEffectActionDict.Count > 0)
                Timeline.AddAction(ToDict());
        }

        public bool ProcessingComplete { get { return processingComplete; } }

        public int Id {
            get { return id; }
            set { id = value; }
        }

        public float StartTime {
            get { return startTime; }
        }

        /// <summary>
        /// Compares the old and new time against [startTime, deathTime). With startTime 5 and
        /// deathTime 8: moving from -1 to 6 turns on, 6 to 9 turns off, 9 to 6 turns on again, and
        /// 6 to 3 turns off. A jump over the whole window, such as 3 to 9, changes nothing. Setting
        /// the same time only stores it.
        /// </summary>
        public float CurrentTime { set {
                if (value > currentTime) {
                    if (currentTime < startTime && value >= startTime && value < deathTime) {
                        // charge is turned on
                        TurnOnChargeEffect(value);
                    }
                    else if (currentTime >= startTime && currentTime < deathTime && value >= deathTime) {
                        // charge is turned off
                        TurnOffChargeEffect(value);
                    }
                    // At 10 past deathTime (18 in the example) the action reports itself done. The
                    // flag is never cleared here, even on rewind.
                    if (value >= deathTime + 10) {
                        processingComplete = true;
                    }
                }
                else if (value < currentTime) {
                    if (currentTime >= startTime && currentTime < deathTime && value < startTime) {
                        TurnOffChargeEffect(value);
                    }
                    else if (currentTime >= deathTime && value < deathTime && value >= startTime) {
                        TurnOnChargeEffect(value);
                    }
                }
                currentTime = value;
            }
        }

        public bool IsActive { get { return isActive; } }

        public BlockCharge ChargeBlock { get { return blockCharge; } }

        /// <summary>
        /// If a linked action is active at the same time, this one only shows its visuals and sound
        /// and stays inactive, so overlapping charges raise Debuff once.
        /// </summary>
        private void TurnOnChargeEffect(float newTime) {
            bool shouldActivate = false;
            if (linkedChargeEffectActions != null) {
                for (int i = 0; i < linkedChargeEffectActions.Count; i++) {
                    if (linkedChargeEffectActions[i].currentTime == newTime && linkedChargeEffectActions[i].IsActive) {
                        shouldActivate = true;
                        break;
                    }
                }
            }
            if (shouldActivate) {
                isActive = false;
            }
            else {
                blockCharge.Debuff += chargeIncrease;
                isActive = true;
            }

            // Effect
            if (effectPrefab != null) {
                // Taken from the "FX" pool by prefab name and parented to the building. The
                // two-argument Vector3 sets the z scale to 0.
                effect = PathologicalGames.PoolManager.Pools["FX"].Spawn(effectPrefab.name).gameObject;
                effect.transform.parent = buildingGo.transform;
                if (cachedGridBlock == null)  // Cache results
                    cachedGridBlock = blockCharge.GetComponent<GridBlock>();
                effect.transform.localPosition = cachedGridBlock.PositionOnBlockToPosition(positionOnBlock);
                effect.transform.localScale = new Vector3(0.5f, 0.5f);
            }
            if (chargeSound != CSSoundManager.Sounds.NONE) {
                CSSoundManager.Instance.playSound(chargeSound, 0f, false);
            }
        }

        private void TurnOffChargeEffect(float newTime) {
            // Subtracts only the increase this action itself added on turn-on.
            if (isActive) {
                blockCharge.Debuff -= chargeIncrease;
                isActive = false;
            }

            // Effect
            if (effect != null) {
                // Goes back to the pool and is cleared, so a repeated turn-off does not despawn it
                // twice.
                PathologicalGames.PoolManager.Pools["FX"].Despawn(effect.transform);
                effect = null;
            }
        }

        public override string ToString() {
            return string.Format("charge effect");
        }

        /// <summary>
        /// Values are plain ToString() forms. "block" is the block's position in the building,
        /// found by its BlockId. "tower" tells whether buildingGo holds the player's GridBuilding.
        /// </summary>
        public Dictionary<string, string> ToDict() {
            if (!isRemote) {
                Dictionary<string, string> chargeEffectDict = new Dictionary<string, string>();
                chargeEffectDict["type"] = "chargeEffect";
                chargeEffectDict["startTime"] = startTime.ToString();
                chargeEffectDict["deathTime"] = deathTime.ToString();

                // Figure out grid stuff
                chargeEffectDict["block"] = buildingGo.GetComponent<GridBuilding>().GetBlockPosition(
                    blockCharge.GetComponent<GridBlock>().BlockId).ToString();
                chargeEffectDict["positionOnBlock"] = positionOnBlock.ToString();

                chargeEffectDict["chargeIncrease"] = chargeIncrease.ToString();

                // Reform tower
                chargeEffectDict["tower"] = (buildingGo.GetComponent<GridBuilding>() == GridBuilding.PlayerBuilding) ?
                    "player" : "enemy";
                chargeEffectDict["center"] = center.ToString();
                return chargeEffectDict;
            }
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// If the old end had not been reached but the current time is already at or past the new
        /// one, the effect turns off now, since the setter would never see that crossing. With
        /// deathTime 8 and current time 6, Kill(5) turns it off at once, while Kill(7) leaves it to
        /// the setter.
        /// </summary>
        public void Kill(float deathTime) {
            bool alreadyPassed = currentTime >= this.deathTime;
            this.deathTime = deathTime;
            if (!alreadyPassed && currentTime >= deathTime) {
                TurnOffChargeEffect(deathTime);
            }
        }

        /// <summary>
        /// Links go one way: each action checks only its own list.
        /// </summary>
        public void AddLinkedChargeEffectAction(ChargeEffectAction chargeEffectAction) {
            linkedChargeEffectActions.Add(chargeEffectAction);
        }
    }
}
