/*
 * Base for input managers: it tags a command with the control it came from, hands it to the
 * panel's model, and keeps an on/off IsActive switch.
 */
using Cylarel.FieldGamesBaseModel;

namespace Cylarel.FieldGamesCommonUI
{
    public class CommandManagerBase
    {
        /// <summary>
        /// Starts active; ExecuteCommand itself does not read it.
        /// </summary>
        public bool IsActive { get; private set; } = true;

        public void ExecuteCommand(BaseGamePanel gamePanel, Controls.ControlRenderer origin, GameObjectCommand gameObjectCommand)
        {
            gameObjectCommand.Origin = origin;
            gamePanel.Model.Execute(gameObjectCommand);
        }

        public void ResumeCommandProcessing()
        {
            this.IsActive = true;
        }

        public void SuppressCommandProcessing()
        {
            this.IsActive = false;
        }
    }
}
