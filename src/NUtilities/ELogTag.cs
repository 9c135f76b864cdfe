/*
 * Sixteen log tags, one for each subsystem a message can come from.
 */
namespace NUtilities
{
    public enum ELogTag
    {
        /// <summary>
        /// Values count up from zero in order, so inserting a tag shifts every later value.
        /// </summary>
        FILE_SYSTEM,
        GRID_BLOCKS,
        GRID_BUILDING,
        GRID_INPUT,
        BUILDING_MODE,
        BLOCK_INPUT,
        BLOCK_INPUT_HANDLER,
        NETWORK_MATCH,
        PROJECTILE_SHOOTER,
        PRACTICE_SCREEN,
        UTILITIES,
        LOGIN_INPUT_HANDLER,
        BUILDING_REPLICATOR,
        BLOCK_HEALTH,
        HEAL_ACTION,
        COMPLETION_POPUP,
    }
}
