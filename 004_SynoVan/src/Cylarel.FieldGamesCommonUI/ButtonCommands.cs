/*
 * Maps a button's previous and current down state to the command for that transition.
 */
using Cylarel.FieldGamesBaseModel;

namespace Cylarel.FieldGamesCommonUI
{
    public class ButtonCommands
    {
        public GameObjectCommand HoldCommand { get; set; }

        public GameObjectCommand PressedCommand { get; set; }

        public GameObjectCommand ReleasedCommand { get; set; }

        /// <summary>
        /// Down then down gives HoldCommand, down then up gives ReleasedCommand, and up then down
        /// gives PressedCommand. Up then up, or an unset command, yields null.
        /// </summary>
        public GameObjectCommand GetCommand(bool lastIsButtonDown, bool currentIsButtonDown)
        {
            GameObjectCommand command = null;
            if (lastIsButtonDown)
            {
                command = currentIsButtonDown ? this.HoldCommand : this.ReleasedCommand;
            }
            else
            {
                if (currentIsButtonDown)
                {
                    command = this.PressedCommand;
                }
            }

            return command;
        }
    }
}
