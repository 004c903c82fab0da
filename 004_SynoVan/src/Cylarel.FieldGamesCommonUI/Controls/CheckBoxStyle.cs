/*
 * Holds the checked and unchecked textures for a check box. LoadResources fills each one from the
 * panel's content manager when its path is non-empty, and Dispose clears both references. The
 * paths are fixed at construction, so every load of a given style fetches the same pair.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI.Controls
{

    /// <summary>
    /// Represents check box style.
    /// </summary>
    public class CheckBoxStyle : ControlStyle
    {

        #region Private fields

        /// <summary>
        /// A null or empty path leaves CheckedImage null, and the renderer then draws nothing while
        /// the box is checked.
        /// </summary>
        private readonly string checkedImageUri;

        private readonly string uncheckedImageUri;

        #endregion

        #region Constructors

        /// <summary>
        /// Contructor.
        /// </summary>
        /// <param name="checkedImageUri">Checked image URI.</param>
        /// <param name="uncheckedImageUri">Unchecked image URI.</param>
        public CheckBoxStyle(string checkedImageUri, string uncheckedImageUri)
        {
            // Both paths are stored as given; no check happens until LoadResources tests each one
            // for null or empty.
            this.checkedImageUri = checkedImageUri;
            this.uncheckedImageUri = uncheckedImageUri;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Image for checked state.
        /// </summary>
        public Texture2D CheckedImage { get; private set; }

        /// <summary>
        /// Image for unchecked state.
        /// </summary>
        public Texture2D UncheckedImage { get; private set; }

        #endregion

        #region IDisposable members

        public override void Dispose()
        {
            if(CheckedImage != null)
            {
                // A texture that came from a path belongs to the content manager, so only the
                // reference is dropped.
                if(string.IsNullOrEmpty(checkedImageUri))
                {
                    CheckedImage.Dispose();
                }
                CheckedImage = null;
            }

            if(UncheckedImage != null)
            {
                if(string.IsNullOrEmpty(uncheckedImageUri))
                {
                    UncheckedImage.Dispose();
                }
                UncheckedImage = null;
            }


        }

        #endregion // IDisposable members

        #region ControlStyle methods

        /// <summary>
        /// Each path is handled independently: one state can have a texture while the other stays
        /// null.
        /// </summary>
        public override void LoadResources(BaseGamePanel gameField)
        {
            // Если URI изображений заданы, то загружаем из файлов.
            if(!string.IsNullOrEmpty(checkedImageUri))
            {
                CheckedImage = gameField.Content.Load<Texture2D>(checkedImageUri);
            }

            if(!string.IsNullOrEmpty(uncheckedImageUri))
            {
                UncheckedImage = gameField.Content.Load<Texture2D>(uncheckedImageUri);
            }

            // The base loading runs after both textures have been assigned.
            base.LoadResources(gameField);
        }

        #endregion // ControlStyle methods

    }

}
