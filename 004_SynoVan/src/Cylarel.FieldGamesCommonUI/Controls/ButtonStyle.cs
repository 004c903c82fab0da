/*
 * Holds a button's normal and pressed textures. LoadResources loads each one through the panel's
 * content manager when its path is set, and supplies a red stroke when none has been given.
 * Dispose drops both texture references. Resources must be loaded before a Button can draw
 * anything from this style.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI.Controls
{

    /// <summary>
    /// Represents button style.
    /// </summary>
    public class ButtonStyle : ControlStyle
    {

        #region Private fields

        /// <summary>
        /// A null or empty path means LoadResources never fills Image, so the button draws no
        /// image.
        /// </summary>
        private readonly string imageUri;

        private readonly string pressedImageUri;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ButtonStyle()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="imageUri">Image URI.</param>
        public ButtonStyle(string imageUri) : this()
        {
            // Chains to the parameterless constructor first, so any setup added there also runs
            // for this overload.
            this.imageUri = imageUri;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="imageUri">Image URI.</param>
        /// <param name="pressedImageUri">Pressed image URI.</param>
        public ButtonStyle(string imageUri, string pressedImageUri) : this(imageUri)
        {
            this.pressedImageUri = pressedImageUri;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Button image.
        /// </summary>
        public Texture2D Image { get; private set; }

        /// <summary>
        /// Button image in pressed state.
        /// </summary>
        public Texture2D PressedImage { get; private set; }

        #endregion

        #region ControlStyle methods

        public override void Dispose()
        {
            base.Dispose();

            if(Image != null)
            {
                // A texture loaded from a path belongs to the content manager and is not disposed
                // here; only the reference is cleared.
                if(string.IsNullOrEmpty(imageUri))
                {
                    Image.Dispose();
                }
                Image = null;
            }

            if(PressedImage != null)
            {
                if(string.IsNullOrEmpty(pressedImageUri))
                {
                    PressedImage.Dispose();
                }
                PressedImage = null;
            }
        }

        /// <summary>
        /// Calling this again reloads both textures from their paths. A texture whose path is empty
        /// keeps its current value.
        /// </summary>
        public override void LoadResources(BaseGamePanel gameField)
        {
            // Если URI изображений заданы, то загружаем из файлов.
            if(!string.IsNullOrEmpty(imageUri))
            {
                Image = gameField.Content.Load<Texture2D>(imageUri);
            }

            if(!string.IsNullOrEmpty(pressedImageUri))
            {
                PressedImage = gameField.Content.Load<Texture2D>(pressedImageUri);
            }

            // Only fills in a stroke when none has been set, so a stroke assigned before loading
            // is kept.
            Stroke = Stroke ?? new Media.SolidColorBrush(Color.Red);

            // The base loading runs after this style has set its textures and stroke.
            base.LoadResources(gameField);
        }

        #endregion // ControlStyle methods

    } // class ButtonStyle

}
