using NUtilities;
using NGridBuilding;
using NGridBlocks;
using System.Collections.Generic;

namespace NBlockHealth
{
/// <summary>
/// Used by each BlockHealth and all of its BlockHealthRecords.
/// Describes HealthRecords entries in BlockHealthRecords, by referencing
/// the blocks the entries apply to.
/// With this, we can update all BlockHealths with the entry directly
/// without going through BlockHealthRecords.
/// </summary>
[System.Serializable]
public class HealthRecordEntry
{

    // Selects the building: remote entries apply to the enemy building.
    bool isRemote;
    /// <summary>
    /// Paired with isRemote and flipped together with it; passed to the block records so the same
    /// record id can exist once per side without clashing.
    /// </summary>
    bool fromRemote;

    // The blocks this entry applies to.
    readonly List<IntVector2> blocks;

    // Health change for each block, at the same index as in blocks.
    readonly List<float> deltaHealths;

    /// <summary>
    /// Time the health change takes effect; stored into each block's record entry, separate from
    /// the time passed in when applying.
    /// </summary>
    readonly float gameTime;

    /// <summary>
    /// Ctor.
    /// Direct mutation of blocks and deltaHealths is fine, they don't refer
    /// to anything that can be mutated themselves. No worries about copying.
    /// MUST BE THE SAME INDICIES. AT BOTH COPIES OF THE ENTRY.
    /// </summary>
    /// <param name="blocks">Blocks.</param>
    /// <param name="deltaHealths">Delta healths.</param>
    /// <param name="gameTime">Game time.</param>
    public HealthRecordEntry(List<IntVector2> blocks, List<float> deltaHealths,
                            float gameTime, bool isRemote, bool fromRemote)
    {
        // The lists are kept by reference, so blocks and deltaHealths must stay the same length
        // with matching indices for as long as the entry lives.
        this.blocks = blocks;
        this.deltaHealths = deltaHealths;
        this.gameTime = gameTime;
        this.isRemote = isRemote;
        this.fromRemote = fromRemote;
    }

    public List<IntVector2> Blocks { get { return blocks; } }

    public List<float> DeltaHealths { get { return deltaHealths; } }

    public float GameTime { get { return gameTime; } }

    public bool IsRemote { get { return isRemote; } }

	/// <summary>
	/// Clears the health record of every active block of this entry and
	/// reapplies the block's health records at the given time.
	/// If is remote updates the enemy building, else the player building.
	/// </summary>
	/// <param name="updateGameTime">Update game time.</param>
	public void UpdateAllBlocks(float updateGameTime)
    {
		// Remote entries target the enemy building; FlipSides changes which building this resolves
		// to.
		GridBuilding building = isRemote ? GridBuilding.EnemyBuilding : GridBuilding.PlayerBuilding;
        for(int i = 0; i < blocks.Count; i++)
        {
            GridBlock gridBlock = building.GetBlock(blocks[i]);
            // If the particular block does not exist on this grid building or
            // is not active then do not try to apply damage.
            if (gridBlock != null && gridBlock.gameObject.activeSelf)
            {
                BlockHealth blockHealth = gridBlock.GetBlockHealth;
                if (blockHealth != null)
                {
					// The cached record is cleared before reapplying, so ApplyHealthRecordsAtTime
					// starts from the block's stored records.
					blockHealth.SetHealthRecord(null);
                    // Death is checked only when applying reports a change.
                    if (blockHealth.ApplyHealthRecordsAtTime(updateGameTime, false))
                    {
                        blockHealth.CheckIfBlockIsDead();
                    }
                }
            }
        }
    }
	
	// entry_id is the index of this entry...
    public void AddToBlocks(int recordId, int entryId, float updateGameTime)
	{
		// Blocks that are missing or inactive are skipped, so a later revive will not carry this
		// entry.
		GridBuilding building = isRemote ? GridBuilding.EnemyBuilding : GridBuilding.PlayerBuilding;
        for (int i = 0; i < blocks.Count; i++)
        {
            GridBlock gridBlock = building.GetBlock(blocks[i]);
            // If the particular block does not exist on this grid building or
            // is not active then do not try to add a new entry.
            if (gridBlock != null && gridBlock.gameObject.activeSelf)
            {
                BlockHealth blockHealth = gridBlock.GetBlockHealth;
                if (blockHealth != null)
                {
                    // Reuses the block's record for this id and side, so entries from one record
                    // stay together on a block.
                    BlockHealthRecord healthRecord = blockHealth.GetHealthRecord(recordId, fromRemote);
                    if (healthRecord == null)
                    {
                        healthRecord = new BlockHealthRecord(recordId, fromRemote);
                    }
                    // Overwrites whatever is at entryId; deltaHealths[i] is the change for
                    // blocks[i].
                    healthRecord.SetEntry(entryId: entryId, deltaHealth: deltaHealths[i], gameTime: this.gameTime);
                    blockHealth.SetHealthRecord(healthRecord);

					// Applies right away so the new entry's effect shows at updateGameTime, then
					// checks for death as UpdateAllBlocks does.
					if(blockHealth.ApplyHealthRecordsAtTime(updateGameTime, false))
                    {
						blockHealth.CheckIfBlockIsDead();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlike adding, removal also reaches inactive blocks, so a dead block does not keep a stale
    /// record for a later revive.
    /// </summary>
    public void RemoveFromBlocks(int recordId)
    {
		GridBuilding building = isRemote ? GridBuilding.EnemyBuilding : GridBuilding.PlayerBuilding;
        for (int i = 0; i < blocks.Count; i++)
        {
            GridBlock gridBlock = building.GetBlock(blocks[i]);
            if (gridBlock != null)
            {
                BlockHealth blockHealth = gridBlock.GetComponent<BlockHealth>();
                if (blockHealth != null)
                {
                    blockHealth.RemoveHealthRecord(recordId, fromRemote);
                }
            }
        }

    }

    // Used by streaming for remote records.
    // Lets us flip sides if we don't have mirrored grids.
    public void FlipSides()
    {
        // Both flags flip together, so an entry received from the other side targets the mirrored
        // building and keeps a distinct owner side.
        this.isRemote = !isRemote;
        this.fromRemote = !fromRemote;
    }

}
}
