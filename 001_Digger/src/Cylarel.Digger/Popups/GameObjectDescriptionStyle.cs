/*
 * Style for a game-info item that can carry an image. The image is loaded from the content
 * pipeline by URI in LoadResources and released in Dispose.
 */
using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesCommonUI.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.Digger.Popups
{
    public class GameObjectDescriptionStyle : GameInfoItemStyle
    {
        private readonly string imageUri;

        #region	Constructors and Destructors

        private GameObjectDescriptionStyle()
        {
        }

        public GameObjectDescriptionStyle(string imageUri) : this()
        {
            this.imageUri = imageUri;
        }

        #endregion

        #region Properties

        public Texture2D Image { get; private set; }

        #endregion

        public override void Dispose ()
		{
			base.Dispose ();
			// Image is set to null after disposal, so a second Dispose call does not dispose it
			// again.
			if (Image != null) {
				Image.Dispose ();
				Image = null;
			}
		}

		public override void LoadResources (BaseGamePanel gameField)
		{
			// A null or empty URI loads no image, and Image stays null.
			if (!string.IsNullOrEmpty(imageUri))
            {
                Image = gameField.Content.Load<Texture2D>(imageUri);
            }

            // Set before the base load so that the base class sees the red stroke.
            Stroke = new SolidColorBrush(Color.Red);
            base.LoadResources(gameField);
		}
	}
}
