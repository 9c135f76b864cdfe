/*
 * Footprint sizes: none, one by one, two by two, one by three, three by three.
 */
namespace NProjectileShooter
{
    public enum EAoe
    {
        NONE,
        ONE_BY_ONE,
        TWO_BY_TWO,
        ONE_BY_THREE,
        THREE_BY_THREE,        
    }
}
