/*
 * Polls the keyboard once per call. For each key that is down now or was down on the previous
 * call, it runs the command that key's KeyboardCommands binding returns against the game model.
 */
using Cylarel.FieldGamesBaseModel;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Linq;

namespace Cylarel.FieldGamesCommonUI.Input
{
    public class KeyboardCommandManager: CommandManagerBase
    {
        private readonly Dictionary<Keys, KeyboardCommands> keyboardCommands =
            new Dictionary<Microsoft.Xna.Framework.Input.Keys, KeyboardCommands>();
        private KeyboardState lastState;
        private KeyboardState currentState;

        public void AddCommands(KeyboardCommands commands)
        {
            // One binding per key: adding another binding for the same Key replaces the earlier
            // one.
            keyboardCommands[commands.Key] = commands;
        }

        public void ProcessState(BaseAnimatedGameModel gameModel)
        {
            if (IsActive)
            {
                lastState = currentState;
                currentState = Keyboard.GetState();

                // The union of both states' pressed keys covers newly pressed, held and just
                // released keys. Example: A and B down before and only A down now gives [A, B], so
                // B's release is still seen.
                var pressedAndReleased = lastState.GetPressedKeys().Union(currentState.GetPressedKeys()).ToArray();
                foreach (var keyboardKey in pressedAndReleased)
                {
                    KeyboardCommands commands;
                    if (keyboardCommands.TryGetValue(keyboardKey, out commands))
                    {
                        var command = commands.GetCommand(lastState, currentState);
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
