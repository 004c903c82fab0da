/*
 * Popup window style that adds nothing to RectangleStyle's settings.
 */
using Cylarel.FieldGamesCommonUI.Controls;

namespace Cylarel.FieldGamesCommonUI
{
    public class PopupWindowStyle : RectangleStyle
    {
    }
}
