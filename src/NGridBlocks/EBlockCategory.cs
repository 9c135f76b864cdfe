/*
 * Four block categories: building, weapon, support and special.
 */
namespace NGridBlocks
{
    public enum EBlockCategory {
        BUILDING,
        WEAPON,
        SUPPORT,
        SPECIAL
    }
}
