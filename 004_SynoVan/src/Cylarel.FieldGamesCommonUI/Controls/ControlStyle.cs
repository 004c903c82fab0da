/*
 * Control style adding a margin whose sides are fractions of the available size, zero by default.
 */
namespace Cylarel.FieldGamesCommonUI.Controls
{
    public class ControlStyle :UIElementStyle
    {
        public Thickness Margin { get; set; } = new Thickness(0, 0, 0, 0);
    }
}
