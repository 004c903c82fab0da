using System.Collections.Generic;
using Cylarel.FieldGamesBaseModel;
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    /// <summary>
    /// Represents a control that is pressed and clicked through the pointer commands of its clickable region.
    /// </summary>
    public abstract class ClickableControlRenderer : ControlRenderer, ICommandExecutor
    {
        #region Constants

        private const string PointerLeaveCommandId = "PointerLeaveCommand";

        private const string PointerPressedCommandId = "PointerPressedCommand";

        private const string PointerReleasedCommandId = "PointerReleasedCommand";

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor: the whole control is its clickable region.
        /// </summary>
        protected ClickableControlRenderer()
        {
            // Corners of the unit square, so the region covers the whole control whatever its
            // size.
            ClickableRegions.Add(new ClickableRegion(new List<Vector2>
            {
                new Vector2(0, 0),
                new Vector2(1, 0),
                new Vector2(1, 1),
                new Vector2(0, 1)
            })
            {
                // All three commands come back to this control's Execute, told apart by Id.
                PointerLeaveCommand = new GameObjectCommand { Executor = this, Id = PointerLeaveCommandId },
                PointerPressedCommand = new GameObjectCommand { Executor = this, Id = PointerPressedCommandId },
                PointerReleasedCommand = new GameObjectCommand { Executor = this, Id = PointerReleasedCommandId }
            });
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Is <c>true</c> if the control reacts to the pointer.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Is <c>true</c> while the pointer holds the control down.
        /// </summary>
        public bool IsPressed { get; private set; }

        #endregion

        #region ICommandExecutor members

        /// <summary>
        /// Press, release and leave all get the same answer.
        /// </summary>
        public virtual bool CanExecute(GameObjectCommand command)
        {
            return IsEnabled;
        }

        /// <summary>
        /// Presses the control, or releases it and clicks it, or releases it when the pointer leaves.
        /// </summary>
        public virtual void Execute(GameObjectCommand command)
        {
            // Commands with other Ids are ignored.
            switch (command.Id)
            {
                case PointerPressedCommandId:
                    IsPressed = true;
                    break;
                case PointerReleasedCommandId:
                    // A click needs a press first; a release after a leave, or without a press,
                    // does nothing.
                    if (IsPressed)
                    {
                        // The flag is cleared before OnClicked, so an override sees the control
                        // released.
                        IsPressed = false;
                        OnClicked();
                    }
                    break;
                case PointerLeaveCommandId:
                    // Leaving cancels a press without a click.
                    IsPressed = false;
                    break;
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// On the control clicked.
        /// </summary>
        protected virtual void OnClicked()
        {
        }

        #endregion
    }
}
