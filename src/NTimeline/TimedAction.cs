/*
 * A timeline action with a start time, an id, a completion flag and a timed Kill.
 */
namespace NTimeline
{
    public interface TimedAction
    {
        float StartTime { get; }
        /// <summary>
        /// Write-only, so the current time can be set but not read back.
        /// </summary>
        float CurrentTime { set; }
        int Id { get; set; }
        bool ProcessingComplete { get; }
        void Kill(float deathTime);        
    }
}
