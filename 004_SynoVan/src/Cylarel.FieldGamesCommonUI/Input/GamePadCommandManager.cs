/*
 * Polls one player's gamepad on each call and executes on the game model the command that each
 * registered button binding selects from the previous and current states.
 */
using Cylarel.FieldGamesBaseModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace Cylarel.FieldGamesCommonUI.Input
{
    public class GamePadCommandManager : CommandManagerBase
    {
        private readonly List<GamePadCommandBase> gamePadCommands = new List<GamePadCommandBase>();
        private GamePadState lastState;
        private GamePadState currentState;

        public PlayerIndex PlayerIndex { get; set; }

        public void AddCommands(GamePadCommandBase commands)
        {
            gamePadCommands.Add(commands);
        }

        public void ProcessState(BaseAnimatedGameModel gameModel)
        {
            // Nothing is polled while the manager is inactive or the gamepad is disconnected, so
            // lastState keeps the state from before that gap.
            var capabilities = GamePad.GetCapabilities(PlayerIndex);
            if (IsActive && capabilities.IsConnected)
            {
                lastState = currentState;
                currentState = GamePad.GetState(PlayerIndex);

                foreach (var gamePadCommand in gamePadCommands)
                {
                    // Only GamePadButtonCommand entries are handled, and other GamePadCommandBase
                    // types in the list are ignored.
                    if (gamePadCommand is GamePadButtonCommand buttonCommand)
                    {
                        var command = buttonCommand.GetCommand(lastState, currentState);
                        if (command != null)
                        {
                            gameModel.Execute(command);
                        }
                    }
                }
            }
        }
    }
}
