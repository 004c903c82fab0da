/*
 * Polls the mouse once per call and turns left-button transitions into region commands of the
 * panel. A press or release runs the command of the region under the pointer. A drag with the
 * button held runs either the move command within one region or the leave command of the region
 * just left. Regions come from BaseGamePanel.GetRegionByLocation, and commands run through
 * ExecuteCommand with the region's Owner.
 */
using Cylarel.FieldGamesCommonUI.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Cylarel.FieldGamesCommonUI.Input
{
    public class MouseCommandManager : CommandManagerBase
    {
        private MouseState lastState;
        private MouseState currentState;

        public void ProcessState(BaseGamePanel gamePanel)
        {
            if (IsActive)
            {
                lastState = currentState;
                currentState = Mouse.GetState();

                var currentLocation = new Vector2(currentState.X, currentState.Y);
                var currentRegion = gamePanel.GetRegionByLocation(currentLocation);
                if (lastState.LeftButton == ButtonState.Pressed && currentState.LeftButton == ButtonState.Pressed)
                {
                    // Holding the button without moving does nothing.
                    if (lastState.X != currentState.X || lastState.Y != currentState.Y)
                    {
                        var previousLocation = new Vector2(lastState.X, lastState.Y);
                        var previousRegion = gamePanel.GetRegionByLocation(previousLocation);

                        // Crossing into another region during a drag runs only the old region's
                        // leave command; nothing is sent to the new region.
                        if (currentRegion != previousRegion)
                        {
                            if (previousRegion?.PointerLeaveCommand != null)
                            {
                                ExecuteCommand(gamePanel, previousRegion.Owner, previousRegion.PointerLeaveCommand);
                            }
                        }
                        else
                        {
                            if (currentRegion?.PointerMoveCommand != null)
                            {
                                // The handler receives both positions. Example: a move from
                                // (10,10) to (14,12) gives a delta of (4,2).
                                currentRegion.PointerMoveCommand.CommandParameters = new PointerMoveCommandParameters()
                                {
                                    Location = currentLocation,
                                    PreviousLocation = previousLocation,
                                };
                                // In this branch the two regions compare equal, so the previous
                                // region's owner and move command are those just checked on the
                                // current region.
                                ExecuteCommand(gamePanel, previousRegion.Owner, previousRegion.PointerMoveCommand);
                            }
                        }
                    }
                }
                else if (lastState.LeftButton == ButtonState.Pressed && currentState.LeftButton == ButtonState.Released)
                {
                    // A release targets the region under the pointer at release time, which may
                    // differ from the region where the press happened.
                    if (currentRegion?.PointerReleasedCommand != null)
                    {
                        ExecuteCommand(gamePanel, currentRegion.Owner, currentRegion.PointerReleasedCommand);
                    }
                }
                else if (lastState.LeftButton == ButtonState.Released && currentState.LeftButton == ButtonState.Pressed)
                {
                    if (currentRegion?.PointerPressedCommand != null)
                    {
                        ExecuteCommand(gamePanel, currentRegion.Owner, currentRegion.PointerPressedCommand);
                    }
                }
            }
        }
    }
}
