/*
 * A command-panel button that takes its size from the game field's cell size rather than from its
 * content.
 */
namespace Cylarel.Digger
{
    using FieldGamesCommonUI;
    using FieldGamesCommonUI.Controls;

    public class CommandPanelButton : Button
    {
        public override void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            base.Measure(gamePanel, availableSize);
            // On any other panel the base measurement stands; on a field panel it becomes 1.35
            // times the relative cell size on each axis.
            if (gamePanel is GameFieldPanel gameFieldPanel)
            {
                this.DesiredSize = (1.35f * gameFieldPanel.RelativeCellSize.ToVector2()).ToSize();
            }
        }
    }
}
