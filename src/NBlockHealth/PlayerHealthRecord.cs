using NGridBuilding;
using NGridBlocks;
using System.Collections.Generic;
using NEventSystem;

namespace NBlockHealth
{

/// <summary>
/// A bundle of block health records.
/// All players have a persistent record that allows information about
/// blocks applying effects to one another.
///
/// Updated for mid-game streaming.
/// </summary>
[System.Serializable]
public class PlayerHealthRecord
{

	// Static so we don't have to keep passing this around....
	static PlayerHealthRecord localPlayerHealthRecord = new PlayerHealthRecord();
	/// <summary>
	/// Both records are shared statics; assigning a new instance replaces what every caller sees.
	/// </summary>
	static PlayerHealthRecord remotePlayerHealthRecord = new PlayerHealthRecord();
	/// <summary>
	/// Code that compares against this reference, such as the message firing below, only fires for
	/// whichever instance is set here.
	/// </summary>
	public static PlayerHealthRecord LocalPlayerHealthRecord{ get{ return localPlayerHealthRecord; } set{ localPlayerHealthRecord = value; } }
	public static PlayerHealthRecord RemotePlayerHealthRecord{ get{ return remotePlayerHealthRecord; } set{ remotePlayerHealthRecord = value; } }

    /// <summary>
    /// Null until the first SetRecord or Clear, so FlipSides and Records can see null before then.
    /// </summary>
    List<HealthRecord> records;

    // Read only version
    public List<HealthRecord> Records
    {
        get { return records; }
    }

	/// <summary>
	/// Only the local record notifies the player building; calls on the remote record do nothing.
	/// </summary>
	public void ForceUpdateHealthRecord()
	{
		if(this == localPlayerHealthRecord)
			EventSystem.GlobalFire(GridBuilding.PlayerBuilding.gameObject, new HealthRecordMessage(this));
	}
		
    /// <summary>
    /// A record with an existing id replaces the old one without calling AddToBlocks, so blocks
    /// keep their old entries.
    /// </summary>
    public void SetRecord(HealthRecord record, float gameTime)
    {
        if(records == null) 
        {
            records = new List<HealthRecord>();
            records.Add(record);
            // @gameTime is sometimes -1 because, the application.time is no longer
            // correct since we onyl want the game's local time
            // so -1 signifies this record is being created/updated/added
            // before the game is simulated... only for traps/spell_locs...
            record.AddToBlocks(gameTime);
        }
        else
        { 
			// Do an update
            for(int i = 0; i < records.Count; i++)
            {
                HealthRecord r = records[i];
                // Ids are unique in the list; the first match is replaced and the method returns.
                if(r.RecordId == record.RecordId)
                {
                    // There is already a record with the same id, replace it.
                    records[i] = record;
					// MOSTLY SAME AS CASE WHERE NEW RECORD IS ADDED, BUT WHATEV
					if (this == localPlayerHealthRecord) {
						EventSystem.GlobalFire(GridBuilding.PlayerBuilding.gameObject, new HealthRecordMessage(this));
					}
                    return;
                }
            }

			// Otherwise this is new record: ADD IT IN!
	        records.Add(record);
	        // gameTime is passed through as it is, including the -1 used before simulation.
	        record.AddToBlocks(gameTime);// do NOT NORMALIZE THE GAME TIME
        }

		// Didn't return => add new record
		if(this == localPlayerHealthRecord)
			EventSystem.GlobalFire(GridBuilding.PlayerBuilding.gameObject, new HealthRecordMessage(this));
    }

    /// <summary>
    /// Translates remote records into local records.
    /// </summary>
    public void FlipSides()
    {
        // Throws if records is still null, which is the case before any SetRecord or Clear.
        for(int i = 0; i < records.Count; i++)
        {
            records[i].FlipSides();
        }
    }

    /// <summary>
    /// Merge the specified otherPlayerRecord and gameTime.
    /// </summary>
    /// <param name="otherPlayerRecord">Other player record.</param>
    /// <param name="gameTime">Game time.</param>
    public void Merge(PlayerHealthRecord otherPlayerRecord, float gameTime)
    {
        // Goes through SetRecord, so records with matching ids replace the existing ones rather
        // than being added twice.
        for(int i = 0; i < otherPlayerRecord.Records.Count; i++)
        {
            SetRecord(otherPlayerRecord.Records[i], gameTime);
        }
    }

    public void Clear()
    {
        // Blocks keep the entries they already hold; only this list is reset.
        records = null;
        records = new List<HealthRecord>();
    }
}
}
