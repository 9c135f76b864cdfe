/*
 * Three building modes: edit, practice and play.
 */
namespace NBuildingMode
{
    public enum EBuildingMode
    {
        EDIT,
        PRACTICE,
        PLAY
    }
}
