/*
 * Tracks a block's health as a base maximum plus time-stamped deltas from health records, so
 * health can be evaluated at any timeline time instead of being kept as one running value. Records
 * are keyed by id and by local or remote side. SetHealthRecord adds or replaces a record; when it
 * adds one, it re-sums all deltas and either refreshes the damage and merge state or runs the
 * death check. GetHealthAtTime replays every entry in time order, capped at max health, and stops
 * once health reaches zero. Per-section health effects change incoming damage.
 */
using System.Collections.Generic;
using System.Collections;
using NGridBlocks;
using NUtilities;
using static CSSoundManager;

using UnityEngine;

namespace NBlockHealth {

public class BlockHealth : MonoBehaviour {

    // The health of the GameObject.
    [SerializeField] public float health;

    // The name of what happens when the block dies
    [SerializeField] private Sounds destroySound;

    // Health effects that change how things apply health.
    [SerializeField] private List<HealthEffect>[,] healthEffects;

    #region Debug
    [SerializeField] private UILabel healthLabel;
    #endregion

    // Damage states, where the active state is based on the percent of health left.
    [SerializeField] private GameObject[] damageStates;

    public bool blockIsDead = false;
    

    public float CurrentHealth {
        get { return GetHealthAtTime(NTimeline.Timeline.Instance.CurrentTime); }
    }
    public float MaxHealth {
        get { return health; }
    }
    public Sounds DestroySound {
        get { return destroySound; }
    }
    GridBlock gridBlock;
    private float syncedHealthOffset;

    /// <summary>
    /// Builds one empty effect list per block section from the GridBlock dimensions; adding effects
    /// and calculating damage both index this grid, so they depend on Start having run.
    /// </summary>
    private void Start() {
        gridBlock = GetComponent<GridBlock>();
        if (gridBlock) {
            healthEffects = new List<HealthEffect>[gridBlock.Dimensions.X, gridBlock.Dimensions.Y];
            for (int i = 0; i < healthEffects.GetLength(0); ++i) {
                for (int j = 0; j < healthEffects.GetLength(1); ++j) {
                    healthEffects[i, j] = new List<HealthEffect>();
                }
            }
        }
    }

    // should be called in sync with BlockHealthRecord changes.
    private void UpdateMergeStateAtTime(float gameTime) {
        // Any missing health at the given time breaks the merge group. At full health the group is
        // formed again only if every companion is also at full health at that time.
        if (GetComponent<NMergeableBlock.MergeableBlock>() != null) {
            if (GetHealthAtTime(gameTime) < health) {
                GetComponent<NMergeableBlock.MergeableBlock>().BreakGroup();
            }
            else {
                NMergeableBlock.MergeableBlock mergeable = GetComponent<NMergeableBlock.MergeableBlock>();
                if (mergeable != null && mergeable.Companions != null) {
                    bool shouldRemerge = true;
                    for (int i = 0; i < mergeable.Companions.Count; ++i) {
                        BlockHealth compareHealth = mergeable.Companions[i].GetComponent<BlockHealth>();
                        if (compareHealth.GetHealthAtTime(gameTime) < compareHealth.MaxHealth) {
                            shouldRemerge = false;
                            break;
                        }
                    }
                    if (shouldRemerge) {
                        mergeable.MergeGroup();
                    }
                }
            }
        }
    }

    // should be called in sync with BlockHealthRecord changes.
    public void ApplyDamageStateAtTime(float gameTime) {
        // set damage state based on percentage health
        if (damageStates.Length > 0) {
            // Maps the health fraction onto a state. With 3 states, health 30 of 100 gives
            // 0.3*4-0.5=0.7, which rounds to state 1. Full health gives 3.5, clamped to 3, which
            // is past the last index, so every state is hidden.
            float stateValue = GetHealthAtTime(gameTime) / health * (damageStates.Length + 1) - 0.5f;
            int damageStateVal = Mathf.RoundToInt(stateValue);
            damageStateVal = Util.Clamp(damageStateVal, 0, damageStates.Length);
            if (damageStateVal < damageStates.Length) {
                damageStates[damageStateVal].SetActive(true);
            }
            // Every other state is switched off, so at most one damage state is active.
            for (int i = 0; i < damageStates.Length; ++i) {
                if (i == damageStateVal) {
                    continue;
                }
                damageStates[i].SetActive(false);
            }
        }
    }

    // returns the damage
    public float CalculateDamage(float physicalDamage, float magicalDamage, Vector3 hitPos) {
        // Looks up the effects for the section under the hit point and passes the physical and
        // magical parts through each effect in list order, so effects compound. With no GridBlock,
        // the damage passes through unchanged.
        if (gridBlock == null) {
            gridBlock = GetComponent<GridBlock>();
        }
        if (gridBlock != null) {
            IntVector2 effectArea = gridBlock.GetBlockSectionUnderPoint(hitPos);
            for (int i = 0; i < healthEffects[effectArea.X, effectArea.Y].Count; ++i) {
                HealthEffect effect = healthEffects[effectArea.X, effectArea.Y][i];
                if (effect != null) {
                    physicalDamage = effect.GetPhysicalDamage(physicalDamage);
                    magicalDamage = effect.GetMagicalDamage(magicalDamage);
                }
            }
        }
        Util.LogDebug(ELogTag.BLOCK_HEALTH, "{0} damage dealt ({1} physical, {2} magical)", physicalDamage + magicalDamage, physicalDamage, magicalDamage);
        return physicalDamage + magicalDamage;
    }

    List<BlockHealthRecord> healthRecords = new List<BlockHealthRecord>();

    public int healthRecordsCountDebug;
    public float healthDebug;
    public float healthApplyDebug;
    private float dTimeTracker;
    private float pastHealth;

    /// <summary>
    /// A record with the same id and side replaces the existing one in place and returns at once,
    /// skipping the recompute and state updates below; only a new record or a null argument reaches
    /// them.
    /// </summary>
    public void SetHealthRecord(BlockHealthRecord record) {
        float setHealthChange = 0;
        if (record != null) {
            for (int i = 0; i < healthRecords.Count; ++i) {
                BlockHealthRecord existingRecord = healthRecords[i];
                if (existingRecord.HealthRecordId == record.HealthRecordId && existingRecord.IsRemotePlayer == record.IsRemotePlayer) {
                    healthRecords[i] = record;
                    return;
                }
            }
            healthRecords.Add(record);
            healthRecordsCountDebug++;
        }

        // Sums every entry of every record regardless of time, so hcur is the health once all
        // recorded changes apply, not the health now; unlike GetHealthAtTime, nothing caps healing
        // here.
        for (int i = 0; i < healthRecords.Count; ++i) {
            setHealthChange += healthRecords[i].DeltaHealth;
        }

        float hcur = setHealthChange + MaxHealth;

        healthDebug = hcur;

        // When health comes out at zero or below, the death check runs.
        if (hcur > 0) {
            ApplyDamageStateAtTime(NTimeline.Timeline.Instance.CurrentTime);
            UpdateMergeStateAtTime(NTimeline.Timeline.Instance.CurrentTime);
        } else if (hcur <= 0 || blockIsDead) {
            CheckIfBlockIsDead();
        }
    }

    /// <summary>
    /// Coroutine that waits a quarter second and then, if the block is still active, hides its
    /// visualization and the block and refreshes merge state.
    /// </summary>
    IEnumerator DelayCheckForProjectile() {
        yield return new WaitForSeconds(0.25f); // render delay

        if (this.gameObject.activeSelf) {
            NSharedVisualization.SharedVisualization vis = gameObject.GetComponent<NSharedVisualization.SharedVisualization>();
            if (vis) vis.Visualization.gameObject.SetActive(false);
            
            this.gameObject.SetActive(false);
            UpdateMergeStateAtTime(NTimeline.Timeline.Instance.CurrentTime);
        }
    }

    private int checkRetry = 40; // Retry rate of checkIfBlockIsDead function; 40 * 0.20f ~ 8 seconds

    //  Fires Actions for when the block dies.
    public void CheckIfBlockIsDead() {
        // Judges death by health at the timeline's current time. If the block is not dead yet, the
        // timeline may be behind the event, so the method calls itself again every 0.2 seconds, up
        // to 40 times, before showing a desync message.
        if (gridBlock == null) {
            gridBlock = GetComponent<GridBlock>();
        }

        NEventSystem.EventSystem parentEventSystem = gridBlock.GetParentEventSystem;
        NEventSystem.EventSystem targetEventSystem = gridBlock.GetTargetEventSystem;

        // On death it marks the block dead, hides the visualization, fires DESTROY_BLOCK on the
        // parent system and POST_DESTROY_BLOCK on the target system, collapses disconnected
        // blocks, and finally deactivates the block.
        if (IsDestroyedAtTime(NTimeline.Timeline.Instance.CurrentTime)) {
            blockIsDead = true;
            NSharedVisualization.SharedVisualization vis2 = gameObject.GetComponent<NSharedVisualization.SharedVisualization>();
            if (vis2) {
                vis2.Visualization.gameObject.SetActive(false);
            }
            if (parentEventSystem != null) {
                parentEventSystem.Fire(gameObject, NEventSystem.EEventType.DESTROY_BLOCK);
            } else {
                Debug.LogError("NULL parentEventSystem");
            }
            if (targetEventSystem != null) {
                targetEventSystem.Fire(gameObject, NEventSystem.EEventType.POST_DESTROY_BLOCK);
            } else {
                Debug.LogError("NULL targetEventSystem");
            }
            // Collapse runs once unconditionally, then again, or in its forced form for a CORE
            // block, before the block is deactivated.
            NGridBuilding.GridBuilding building = gameObject.transform.parent.gameObject.GetComponent<NGridBuilding.GridBuilding>();
            building.CollapseDisconnectedBlocks();
            if (gridBlock.BlockType == EBlockType.CORE) {
                building.ForceDestoryCollapseDisconnectedBlocks();
            } else {
                building.CollapseDisconnectedBlocks();
            }
            gameObject.SetActive(false);
        } else {
            Debug.LogError("Gametime might be behind event, retrying action");
            if (checkRetry > 0) {
                checkRetry--;
                Invoke("CheckIfBlockIsDead", 0.2f);
            }
            else {
                // The retry budget is restored before reporting, so a later check gets 40 retries
                // again; the popup's callback does nothing.
                checkRetry = 40;
                Debug.LogError("FAILED TO FIND Block Destoried, but it should be");
                NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Error_Desync"), NoAction);
            } 
        }
    }

    void NoAction() {
        // Just for delegate purpose
    }

    /// <summary>
    /// Removes only the first record matching the id and side; damage and merge visuals are not
    /// refreshed here.
    /// </summary>
    public void RemoveHealthRecord(int recordId, bool isRemote) {
        for (int i = 0; i < healthRecords.Count; ++i) {
            if (healthRecords[i].HealthRecordId == recordId && healthRecords[i].IsRemotePlayer == isRemote) {
                healthRecords.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Refreshes the debug label, damage state and merge state for the given time, then fires a
    /// HealthUpdateMessage on this object's event system. Returns true when health at that time is
    /// zero or less.
    /// </summary>
    public bool ApplyHealthRecordsAtTime(float gameTime, bool isDead = false) {
        float currentHealth = GetHealthAtTime(gameTime);
        healthApplyDebug = currentHealth;
        if (healthLabel) {
            healthLabel.text = healthDebug + " / " + healthApplyDebug;
        }

        ApplyDamageStateAtTime(gameTime);
        UpdateMergeStateAtTime(gameTime);

        NEventSystem.EventSystem eventSystem = GetComponent<NEventSystem.EventSystem>();
        if (eventSystem) {
            eventSystem.Fire(gameObject, new HealthUpdateMessage(currentHealth));
        }

        if (currentHealth <= 0) {
            return true;
        }
        return false;
    }

    public bool IsDestroyedAtTime(float gameTime) {
        return GetHealthAtTime(gameTime) <= 0;
    }

    public bool IsDestroyed() {
        return IsDestroyedAtTime(NTimeline.Timeline.Instance.CurrentTime);
    }


    /// <summary>
    /// The area must lie within the section grid built in Start.
    /// </summary>
    public void AddHealthEffect(HealthEffect healthEffect, IntVector2 effectedArea) {
        healthEffects[effectedArea.X, effectedArea.Y].Add(healthEffect);
    }

    /// <summary>
    /// Walks each list backwards so removals don't skip elements; every effect with the id is
    /// removed from every section.
    /// </summary>
    public void RemoveHealthEffect(int id) {
        for (int i = 0; i < healthEffects.GetLength(0); ++i) {
            for (int j = 0; j < healthEffects.GetLength(1); ++j) {
                List<HealthEffect> effectsList = healthEffects[i, j];
                if (effectsList != null) {
                    for (int k = effectsList.Count - 1; k >= 0; --k) {
                        HealthEffect effect = effectsList[k];
                        if (effect != null && effect.Id == id) {
                            effectsList.RemoveAt(k);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the time-ordered table on each call. Example: max 100 with entries -60 at t=1, +80
    /// at t=2 and -50 at t=3. At t=2.5 health is min(40+80,100)=100; at t=3 it is 50. Once health
    /// reaches zero, later heals are ignored.
    /// </summary>
    public float GetHealthAtTime(float gameTime) {
        float currentHealth = health;
        // Entries are ordered by game time. Entries that share the same time are summed.
        SortedList<float, float> sortedList = new SortedList<float, float>();
        for (int i = 0; i < healthRecords.Count; ++i) {
            BlockHealthRecord record = healthRecords[i];
            for (int j = 0; j < record.Entries.Count; ++j) {
                BlockHealthRecordEntry entry = record.Entries[j];
                if (sortedList.ContainsKey(entry.GameTime)) {
                    sortedList[entry.GameTime] += entry.DeltaHealth;
                } else {
                    sortedList.Add(entry.GameTime, entry.DeltaHealth);
                }
            }
        }
        for (int i = 0; i < sortedList.Count; ++i) {
            float key = sortedList.Keys[i];
            // Keys are sorted in ascending order, so the first key past gameTime ends the replay.
            if (key > gameTime || currentHealth <= 0) {
                break;
            }
            currentHealth = Mathf.Min(currentHealth + sortedList[key], health);
        }
        return currentHealth;
    }

    public BlockHealthRecord GetHealthRecord(int recordId, bool fromRemote) {
        for (int i = 0; i < healthRecords.Count; ++i) {
            if (healthRecords[i].HealthRecordId == recordId && healthRecords[i].IsRemotePlayer == fromRemote) {
                return healthRecords[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Debug text showing max health in angle brackets, then for each record its id, R or L for
    /// remote or local, and the delta applied so far.
    /// </summary>
    public string GetHealthRecordString() {
        string result = string.Format("<{0}> ", health);
        for (int i = 0; i < healthRecords.Count; ++i) {
            if (i == healthRecords.Count - 1) {
                result += string.Format("({0}{1}): {2}", healthRecords[i].HealthRecordId, healthRecords[i].IsRemotePlayer ? "R" : "L", healthRecords[i].CurrentDeltaHealth);
            }
            else {
                result += string.Format("({0}{1}): {2}, ", healthRecords[i].HealthRecordId, healthRecords[i].IsRemotePlayer ? "R" : "L", healthRecords[i].CurrentDeltaHealth);
            }
        }
        return result;
    }
}
}
