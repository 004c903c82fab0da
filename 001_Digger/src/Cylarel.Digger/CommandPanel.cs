/*
 * Builds a docked strip of five command buttons, centred in a green stack panel, each sending one
 * of the main commands with the given game as its top-level executor. The strip's thickness in
 * cells depends on its orientation. On every appearance pass the dock side is chosen again from
 * the shape of the available area, and the stack's orientation is then copied from the panel.
 * Callers can enable or disable every button at once through ChangeButtonsState.
 */
namespace Cylarel.Digger
{
    using System.Linq;
    using FieldGamesBaseModel;
    using FieldGamesCommonUI;
    using FieldGamesCommonUI.Controls;
    using FieldGamesCommonUI.Media;
    using Microsoft.Xna.Framework;
    using VerticalAlignment = FieldGamesCommonUI.Controls.VerticalAlignment;
    using HorizontalAlignment = FieldGamesCommonUI.Controls.HorizontalAlignment;

    public class CommandPanel : DockedPanelRenderer
    {
        private readonly StackPanelRenderer stackPanel = new StackPanelRenderer
        {
            Style = new StackPanelStyle()
            {
                Background = new SolidColorBrush(Color.Green),
            },
            HorizontalAlignment = FieldGamesCommonUI.Controls.HorizontalAlignment.Center,
            VerticalAlignment = FieldGamesCommonUI.Controls.VerticalAlignment.Center,
        };

        public CommandPanel(DiggerGame game)
        {
            this.Children.Add(this.stackPanel);

            // Buttons appear in the order they are added here. Each image id names the normal
            // sprite and also forms the pressed sprite's id by adding "Pressed".
            this.stackPanel.Children.Add(this.CreateCommandButton(game, MainCommands.PauseCommand, "BestResults"));
            this.stackPanel.Children.Add(this.CreateCommandButton(game, MainCommands.RestartGameCommand, "Restart"));
            this.stackPanel.Children.Add(this.CreateCommandButton(game, MainCommands.ReloadLevelCommand, "Undo"));
            this.stackPanel.Children.Add(this.CreateCommandButton(game, MainCommands.ContinueCommand, "GoNext"));
            this.stackPanel.Children.Add(this.CreateCommandButton(game, MainCommands.ShowSettingsCommand, "Configure"));
        }

        public void ChangeButtonsState(bool enabled)
        {
            // Only direct Button children of the stack are affected; CommandPanelButton derives
            // from Button, so all five buttons are included.
            foreach (var button in this.stackPanel.Children.OfType<Button>())
            {
                button.IsEnabled = enabled;
            }
        }

        /// <summary>
        /// A horizontal strip is 1.4 cells tall and a vertical strip is 1.4 cells wide, which
        /// leaves room around the 1.35-cell buttons and their margins.
        /// </summary>
        public override Size GetSizeInCells()
        {
            if (this.Style.Orientation == Orientation.Horizontal)
            {
                return new Size(0, 1.4);
            }

            return new Size(1.4, 0);
        }

        public override void PrepareAppearance(BaseGamePanel gamePanel, Size availableSize)
        {
            base.PrepareAppearance(gamePanel, availableSize);
            // Runs after the base preparation. When the area is portrait (width less than height),
            // a panel docked Left or Right moves to Right and any other dock moves to Bottom; in
            // landscape, Left or Right becomes Left and any other becomes Top. For example, an
            // 800x600 area with Dock.Bottom gives Top.
            this.Style.Dock = availableSize.Width < availableSize.Height ?
                this.Style.Dock == Dock.Left || this.Style.Dock == Dock.Right ? Dock.Right : Dock.Bottom :
                this.Style.Dock == Dock.Left || this.Style.Dock == Dock.Right ? Dock.Left : Dock.Top;
            // Keeps the buttons running along the same axis the panel's cell size was computed
            // for.
            this.stackPanel.Style.Orientation = this.Style.Orientation;
        }

        /// <summary>
        /// Turns off display of clickable regions and applies a small, equal margin on every side,
        /// which spaces neighbouring buttons apart.
        /// </summary>
        private CommandPanelButton CreateCommandButton(ICommandExecutor topLevelExecutor, GameObjectCommand command, string imageId)
        {
            return new CommandPanelButton
            {
                Command = command,
                ShowClickableRegions = false,
                Style = new ButtonStyle(imageId, imageId + "Pressed")
                {
                    Margin = new Thickness(0.006, 0.006, 0.006, 0.006),
                },
                TopLevelCommandsExecutor = topLevelExecutor,
                HorizontalAlignment = FieldGamesCommonUI.Controls.HorizontalAlignment.Center,
                VerticalAlignment = FieldGamesCommonUI.Controls.VerticalAlignment.Center,
            };
        }
    }
}
