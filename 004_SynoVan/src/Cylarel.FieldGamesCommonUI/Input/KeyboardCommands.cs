/*
 * Keyboard counterpart of GamePadButtonCommand. It binds one key to the hold, pressed and released
 * commands stored in a ButtonCommands and picks one from whether the key was down in the previous
 * and current KeyboardState.
 */
using Cylarel.FieldGamesBaseModel;
using Microsoft.Xna.Framework.Input;

namespace Cylarel.FieldGamesCommonUI.Input
{
    public class KeyboardCommands
    {
        private readonly ButtonCommands buttonCommands = new ButtonCommands();

        public KeyboardCommands(Keys key)
        {
            Key = key;
        }

        public Keys Key { get; private set; }

        public GameObjectCommand HoldCommand
        {
            get { return buttonCommands.HoldCommand; }
            set { buttonCommands.HoldCommand = value; }
        }

        public GameObjectCommand PressedCommand
        {
            get { return buttonCommands.PressedCommand; }
            set { buttonCommands.PressedCommand = value; }
        }

        public GameObjectCommand ReleasedCommand
        {
            get { return buttonCommands.ReleasedCommand; }
            set { buttonCommands.ReleasedCommand = value; }
        }

        /// <summary>
        /// Key is fixed at construction, so KeyboardCommandManager can index its bindings by it.
        /// </summary>
        public GameObjectCommand GetCommand(KeyboardState lastState, KeyboardState currentState)
        {
            return buttonCommands.GetCommand(lastState.IsKeyDown(Key), currentState.IsKeyDown(Key));
        }
    }
}
