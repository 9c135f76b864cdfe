/*
 * Lists what the building editor can select: free move, every block kind, and erase.
 */
namespace NBuildingEditorInputHandler
{
    internal enum EBuildingEditorSelections
    {
        /// <summary>
        /// FREE_MOVE is zero, so block members sit one above EBlockType: WOOD is 1 here but 0
        /// there.
        /// </summary>
        FREE_MOVE,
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

        ERASE,
    }
}
