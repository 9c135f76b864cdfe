/*
 * Log priorities in ascending value: DETAIL 0, DEBUG 1, WARN 2, ERROR 3.
 */
namespace NUtilities
{
    public enum ELogPriority
    {
        DETAIL,
        DEBUG,
        WARN,
        ERROR,
    }
}
