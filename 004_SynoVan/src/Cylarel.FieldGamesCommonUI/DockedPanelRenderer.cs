/*
 * Base for panels docked to an edge of the game panel; subclasses report their size in cells.
 */
using Cylarel.FieldGamesCommonUI.Controls;

namespace Cylarel.FieldGamesCommonUI
{
    public abstract class DockedPanelRenderer : ControlRenderer
    {
        public abstract Size GetSizeInCells();

        /// <summary>
        /// Reads the base style through a cast, so a style of another type set through the base
        /// property throws here.
        /// </summary>
        public new DockedPanelStyle Style
        {
            get
            {
                return (DockedPanelStyle)base.Style;
            }
            set
            {
                base.Style = value;
            }
        }

        public override void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            base.Measure(gamePanel, availableSize);
        }
    }
}
