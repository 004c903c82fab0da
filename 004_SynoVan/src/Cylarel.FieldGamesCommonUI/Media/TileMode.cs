/*
 * Lists the three tile modes: clamp, mirror and repeat.
 */
namespace Cylarel.FieldGamesCommonUI.Media
{
    public enum TileMode
    {
        Clamp,
        Mirror,
        Repeat
    }
}
