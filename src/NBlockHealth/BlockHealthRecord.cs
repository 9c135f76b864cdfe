/*
 * Holds one source's time-stamped health deltas for a block, identified by a record id together
 * with whether it came from the remote player. DeltaHealth totals every entry, while
 * CurrentDeltaHealth counts only entries whose time the timeline has reached.
 */
using System.Collections.Generic;

using UnityEngine;

namespace NBlockHealth {

public class BlockHealthRecord {
    int healthRecordId;
    bool isRemotePlayer;
    List<BlockHealthRecordEntry> entries = new List<BlockHealthRecordEntry>();

    public BlockHealthRecord (int healthRecordId, bool isRemotePlayer) {
        this.healthRecordId = healthRecordId;
        this.isRemotePlayer = isRemotePlayer;
    }

    public float CurrentDeltaHealth {
        get {
            float total = 0;
            for (int i = 0; i < entries.Count; ++i) {
                total += entries[i].CurrentDeltaHealth;
            }
            return total;
        }
    }

    public float DeltaHealth {
        get {
            float total = 0;
            for (int i = 0; i < entries.Count; ++i) {
                total += entries[i].DeltaHealth;
            }
            return total;
        }
    }
    public List<BlockHealthRecordEntry> Entries {
        get { return entries; }
    }
    public int HealthRecordId {
        get { return healthRecordId; }
    }
    public bool IsRemotePlayer {
        get { return isRemotePlayer; }
    }

    public void SetEntry(int entryId, float deltaHealth, float gameTime) {
        // Pads the list with zero-delta entries at time 0 so entryId can be written directly;
        // padding adds nothing to either total.
        while (entries.Count <= entryId) {
            entries.Add(new BlockHealthRecordEntry(0, 0));
        }
        entries[entryId] = new BlockHealthRecordEntry(deltaHealth, gameTime);
    }
}
}
