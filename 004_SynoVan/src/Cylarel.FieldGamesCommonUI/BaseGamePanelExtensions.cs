using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI
{
    public static class BaseGamePanelExtensions
    {
        /// <summary>
        /// Gets the string resource of the given name from the activity held in the panel's services.
        /// </summary>
        /// <param name="gamePanel">The game panel.</param>
        /// <param name="name">The name of the string resource.</param>
        /// <returns>The text of the string in the current language.</returns>
        public static string GetLocalizedString(this BaseGamePanel gamePanel, string name)
        {
            // The panel's services must hold the AndroidGameActivity, and its resources pick the
            // language.
            var activity = gamePanel.Services.GetService<AndroidGameActivity>();
            // An unknown name yields identifier 0, and GetString then throws instead of returning
            // text.
            var id = activity.Resources.GetIdentifier(name, "string", activity.PackageName);
            return activity.Resources.GetString(id);
        }
    }
}
