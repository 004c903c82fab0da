/*
 * Binds one gamepad button to the hold, pressed and released commands stored in a ButtonCommands.
 * It chooses among them from whether the button was down in the previous and in the current
 * GamePadState.
 */
using Cylarel.FieldGamesBaseModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Cylarel.FieldGamesCommonUI.Input
{
    public class GamePadButtonCommand : GamePadCommandBase
    {
        private readonly ButtonCommands buttonCommands = new ButtonCommands();

        public GamePadButtonCommand(Buttons button)
        {
            Button = button;
        }

        public Buttons Button { get; private set; }

        public GameObjectCommand HoldCommand
        {
            get { return buttonCommands.HoldCommand; }
            set
            {
                buttonCommands.HoldCommand = value;
            }
        }

        public GameObjectCommand PressedCommand
        {
            get { return buttonCommands.PressedCommand; }
            set
            {
                buttonCommands.PressedCommand = value;
            }
        }

        public GameObjectCommand ReleasedCommand
        {
            get { return buttonCommands.ReleasedCommand; }
            set
            {
                buttonCommands.ReleasedCommand = value;
            }
        }

        /// <summary>
        /// Only the two down flags reach ButtonCommands.GetCommand, which picks the command. The
        /// result may be null, and GamePadCommandManager skips a null result.
        /// </summary>
        public GameObjectCommand GetCommand(GamePadState lastState, GamePadState currentState)
        {
            return buttonCommands.GetCommand(lastState.IsButtonDown(Button), currentState.IsButtonDown(Button));
        }
    }
}
