/*
 * Draws a clickable control as a texture taken from its ButtonStyle, using the pressed image while
 * IsPressed is set, and then lets the base renderer draw over it. A click runs the assigned
 * Command. If the command has no executor of its own, it borrows TopLevelCommandsExecutor for the
 * duration of that call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using Cylarel.FieldGamesBaseModel;

namespace Cylarel.FieldGamesCommonUI.Controls
{

    /// <summary>
    /// Represents button.
    /// </summary>
    public class Button : ClickableControlRenderer
    {

        #region Public properties

        /// <summary>
        /// Command to be executed when one press button.
        /// </summary>
        public GameObjectCommand Command { get; set; }

        /// <summary>
        /// Style.
        /// </summary>
        public new ButtonStyle Style
        {
            // The cast throws InvalidCastException if the base style holds a style of any other
            // type.
            get => (ButtonStyle)base.Style;
            set => base.Style = value;
        }

        /// <summary>
        /// Top level command executor.
        /// </summary>
        public ICommandExecutor TopLevelCommandsExecutor { get; set; }

        #endregion // Public properties

        #region ControlRenderer members

        /// <summary>
        /// Draw button
        /// </summary>
        public override void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime)
        {
            if(CanBeRendered)
            {
                // The whole texture, given as the source rectangle, is stretched over the
                // control's location and size, so the image scales to the control rather than the
                // reverse.
                var drawRect = new Rect(Location, Size);

                // With no image, the button draws nothing of its own, but base.Render below still
                // runs.
                if(Style.Image != null)
                {
                    if(IsPressed)
                    {
                        // Если изображения нажатой кнопки нет — используем изображение обычной.
                        var pressedImage = Style.PressedImage ?? Style.Image;
                        Rectangle drawPressedRect =
                            new Rectangle(0, 0, pressedImage.Width, pressedImage.Height);
                        spriteBatch.Draw(pressedImage, drawRect.ToRectangle(), drawPressedRect, Color.White);
                    }
                    else
                    {
                        Rectangle drawRectangle = new Rectangle(0, 0, Style.Image.Width, Style.Image.Height);
                        spriteBatch.Draw(Style.Image, drawRect.ToRectangle(), drawRectangle, Color.White);
                    }
                }
            }

            // This runs after the image has been drawn and even when CanBeRendered is false, so
            // anything the base renderer draws lands on top of the button image.
            base.Render(gamePanel, spriteBatch, gameTime);
        }

        #endregion // ControlRenderer members

        #region ClickableControlRenderer members

        /// <summary>
        /// On button clicked.
        /// </summary>
        protected override void OnClicked()
        {
            if(Command != null)
            {
                // При выполнении команды изменяем её executor.
                var clearExecutor = false;
                // An executor already set on the command is left alone. Only a missing one is
                // filled in, and the flag records that it must be cleared again.
                if(Command.Executor == null)
                {
                    Command.Executor = TopLevelCommandsExecutor;
                    clearExecutor = true;
                }
                Command.Execute();
                // Восстанавливаем executor устанавливаесмый ранее.
                if(clearExecutor)
                {
                    // Resets the command to having no executor, so a command shared between
                    // controls is not left bound to this button's top-level executor.
                    Command.Executor = null;
                }
            }
        }

        #endregion // ClickableControlRenderer members

    }

}
