/*
 * Bundles health-change entries under one record id to send over the network. The entry list is
 * created on the first AddEntry. Each bulk method forwards to every entry, and AddToBlocks also
 * passes the record id and the entry's index.
 */
using System.Collections.Generic;

using UnityEngine;

namespace NBlockHealth {

// What you send into the network to notify other users of a health change.
[System.Serializable]
public class HealthRecord {
    private int recordId;
    private List<HealthRecordEntry> entries;

    public HealthRecord(int recordId) {
        this.recordId = recordId;
    }

    
    public int RecordId {
        get { return recordId; }
    }
    public List<HealthRecordEntry> Entries {
        get { return entries; }
    }

    public void AddEntry(HealthRecordEntry entry) {
        if (entries == null) {
            entries = new List<HealthRecordEntry>();
        }
        entries.Add(entry);
    }

    /// <summary>
    /// Entries stay null until the first AddEntry, so these bulk methods need at least one entry
    /// added first.
    /// </summary>
    public void UpdateToBlocks(float gameTime) {
        for (int i = 0; i < entries.Count; ++i) {
            entries[i].UpdateAllBlocks(gameTime);
        }
    }
    
    public void AddToBlocks(float gameTime) {
        for (int i = 0; i < entries.Count; ++i) {
            entries[i].AddToBlocks(recordId, i, gameTime);                
        }
    }
    public void RemoveFromBlocks() {
        for (int i = 0; i < entries.Count; ++i) {
            entries[i].RemoveFromBlocks(recordId);      
        }
    }
    public void FlipSides() {
        for (int i = 0; i < entries.Count; ++i) {
            entries[i].FlipSides();
        }
    }
}
}
