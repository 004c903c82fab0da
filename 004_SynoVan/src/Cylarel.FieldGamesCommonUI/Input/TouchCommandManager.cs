/*
 * Turns the current touch panel state into region commands. Each touch point is hit-tested against
 * the game panel's clickable regions. Depending on whether the finger was pressed, moved or
 * released, the matching command of that region, or of the region just left, runs through
 * ExecuteCommand with the region's owner. Nothing happens while the manager is inactive.
 */
using Microsoft.Xna.Framework.Input.Touch;

using Cylarel.FieldGamesCommonUI.Controls;


namespace Cylarel.FieldGamesCommonUI.Input
{
    /// <summary>
    /// Менеджер команд сенсорного ввода.
    /// </summary>
    public class TouchCommandManager : CommandManagerBase
    {
        #region Public methods

        /// <summary>
        /// Обработать команды от сенсоров.
        /// </summary>
        /// <param name="gamePanel">Игровое поле.</param>
        public void ProcessState(BaseGamePanel gamePanel)
        {
            if(IsActive)
            {
                // The state is read fresh on every call, and every touch point it reports is
                // handled in turn.
                var state = TouchPanel.GetState();
                foreach(var location in state)
                {
                    ProcessTouchLocation(gamePanel, location);
                }
            }
        }

        #endregion // Public methods

        #region Input processor

        /// <summary>
        /// Hit-testing is left to the game panel. The result is null where no region lies under the
        /// touch, which is why every use below goes through a null-conditional check.
        /// </summary>
        ClickableRegion GetRegionByTouchLocation(BaseGamePanel gamePanel, TouchLocation location)
        {
            return gamePanel.GetRegionByLocation(location.Position);
        }

        void ProcessTouchLocation(BaseGamePanel gamePanel, TouchLocation location)
        {
            // Any state other than Moved, Pressed or Released, such as Invalid, falls through
            // every branch below and is ignored.
            var region = GetRegionByTouchLocation(gamePanel, location);
            // Игнорируем статус "invalid".
            if(location.State == TouchLocationState.Moved)
            {
                // Перемещение пальца.
                TouchLocation prevLocation;
                // A move with no recorded previous location is skipped, because there is nothing
                // to compare regions against.
                if(location.TryGetPreviousLocation(out prevLocation))
                {
                    var prevRegion = GetRegionByTouchLocation(gamePanel, prevLocation);
                    // This also holds when both locations miss every region. Both are then null,
                    // and the null-conditional check below runs nothing.
                    if(region == prevRegion) // Если регион тот-же, что нажимали.
                    {
                        // Проверить регион на событие перемещения.
                        if (region?.PointerMoveCommand !=null)
                        {
                            // The parameters are written onto the region's command object just
                            // before it runs, so each move overwrites those of the previous one.
                            // Example: a finger going from (10,10) to (12,15) inside one region
                            // passes Location (12,15) and PreviousLocation (10,10).
                            region.PointerMoveCommand.CommandParameters = new PointerMoveCommandParameters
                            {
                                Location = location.Position,
                                PreviousLocation = prevLocation.Position
                            };
                            ExecuteCommand(gamePanel, region.Owner, region.PointerMoveCommand);
                        }
                    }
                    else // Если перешли на другой регион.
                    {
                        // Предыдущий регион покинули.
                        if(prevRegion?.PointerLeaveCommand != null)
                        {
                            // Crossing into another region only runs the old region's leave
                            // command. The newly entered region receives no command here until a
                            // later move stays inside it.
                            ExecuteCommand(gamePanel, prevRegion.Owner, prevRegion.PointerLeaveCommand);
                        }
                    }
                }
            }
            else if(location.State == TouchLocationState.Pressed)
            {
                // Нажатие пальцем.
                if(region?.PointerPressedCommand != null)
                {
                    // A press runs the command of the region under the finger, with that region's
                    // owner passed to ExecuteCommand.
                    ExecuteCommand(gamePanel, region.Owner, region.PointerPressedCommand);
                }
            }
            else if(location.State == TouchLocationState.Released)
            {
                // Отпускание пальца.
                if(region?.PointerReleasedCommand != null)
                {
                    // A release is matched by the region under the finger now, not by where it was
                    // pressed, so a finger released elsewhere triggers the release command there.
                    ExecuteCommand(gamePanel, region.Owner, region.PointerReleasedCommand);
                }
            }
        }

        #endregion // Input processor
    }
}
