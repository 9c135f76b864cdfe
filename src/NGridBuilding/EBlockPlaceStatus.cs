/*
 * Outcomes of placing a block: SUCCESS, which is zero, or one of five failure reasons.
 */
namespace NGridBuilding
{
    public enum EBlockPlaceStatus
    {
        SUCCESS,
        DOESNT_FIT,
        EXCEEDS_INDIVIDUAL_BLOCK_LIMIT,
        EXCEEDS_TOTAL_BLOCK_LIMIT,
        OUT_OF_CRAFTED_BLOCKS,
        OTHER_FAILURE,
    }
}
