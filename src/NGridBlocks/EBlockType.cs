/*
 * Nineteen block types, numbered in order from WOOD at 0 to GOLD at 18.
 */
namespace NGridBlocks
{
    public enum EBlockType {
        /// <summary>
        /// WOOD is zero, so an unset EBlockType reads as WOOD.
        /// </summary>
        WOOD,
        CATAPULT,
        CORE,
        BRICK,
        ARCHER,
        MYSTIC_SHIELD,
        NULL_MAGIC,
        SLOW_TIME,
        STONE,
        LEAD,
        IRON,
        DRAGONS_FIRE,
        LIGHTNING_STORM,
        COPPER,
        BRASS,
        BRONZE,
        BALLISTA,
        SILVER,
        GOLD,        
    }
}
