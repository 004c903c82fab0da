/*
 * Lists the three spread methods a gradient can be given.
 */
namespace Cylarel.FieldGamesCommonUI.Media
{
    public enum GradientSpreadMethod
    {
        Pad,
        Reflect,
        Repeat
    }
}
