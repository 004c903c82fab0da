/*
 * Observable list of gradient stops that raises change notifications when edited.
 */
using System.Collections.ObjectModel;

namespace Cylarel.FieldGamesCommonUI.Media
{
    public class GradientStopCollection : ObservableCollection<GradientStop>
    {
    }
}
