/*
 * One timed health change for a block; CurrentDeltaHealth returns the delta only once the
 * timeline's current time has reached the entry's game time, and zero before that.
 */
using NUtilities;

namespace NBlockHealth {
// An entry for a singular block, in a BlockHealthRecord.
public class BlockHealthRecordEntry {
    float deltaHealth;
    float gameTime;

    public BlockHealthRecordEntry(float deltaHealth, float gameTime) {
        this.deltaHealth = deltaHealth;
        this.gameTime = gameTime;
    }

    public float DeltaHealth {
        get { return deltaHealth; }
    }

    public float GameTime {
        get { return gameTime; }
    }

    public float CurrentDeltaHealth {
        get {
            if (gameTime <= NTimeline.Timeline.Instance.CurrentTime) {
                return deltaHealth;
            }
            return 0;
        }
    }
}
}
