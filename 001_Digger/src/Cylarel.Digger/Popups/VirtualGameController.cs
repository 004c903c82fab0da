/*
 * Draws a 3 x 3 grid holding five rounded buttons and is itself the executor of their region
 * commands. A press, release or leave runs Execute, which wraps the region's PlayerAction in a
 * command named after the Digger type and sends it to the game model at once. For a pressed move
 * it also keeps that command in heldCommand, and UpdateAppearance resends it on each update while
 * the controller is visible. Holding a button therefore keeps the digger moving, until a release
 * or leave sends ClearMovememtDirection and drops the held command.
 */
using System;
using System.Collections.Generic;
using Cylarel.Digger.Engine;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesCommonUI.Controls;
using Cylarel.FieldGamesCommonUI.Media;
using Microsoft.Xna.Framework;

namespace Cylarel.Digger.Popups
{
    /// <summary>
    /// The on-screen controller: a cross of regions that move the digger while they are held, as the keys do,
    /// and a fire region in its middle.
    /// </summary>
    public class VirtualGameController : PopupWindow, ICommandExecutor
    {
        #region Fields

        /// <summary>
        /// The model that receives every digger command, both immediate and repeated.
        /// </summary>
        private readonly BaseAnimatedGameModel gameModel;
        /// <summary>
        /// The move command to resend on each update; null when no move is held.
        /// </summary>
        private GameObjectCommand heldCommand;

        #endregion

        #region	Constructors and Destructors

        public VirtualGameController(BaseAnimatedGameModel gameModel)
        {
            this.gameModel = gameModel;
            DesiredLocation = new Vector2(0.01f, 0.5f);
            // The size must be set before the AddRegion calls, because they scale the drawn button
            // rectangles by it.
            DesiredSize = new Size(0.3, 0.45);
            Style = new PopupWindowStyle { Background = new SolidColorBrush(new Color(0, 0, 0, 60)), ZIndex = 5 };

            // Column and row pick the grid cell, so these five cells form a plus with fire at the
            // centre (1,1) and the four corners left empty.
            AddRegion(1, 0, PlayerAction.MoveUp);
            AddRegion(0, 1, PlayerAction.MoveLeft);
            AddRegion(1, 1, PlayerAction.Fire);
            AddRegion(2, 1, PlayerAction.MoveRight);
            AddRegion(1, 2, PlayerAction.MoveDown);
        }

        #endregion

        #region ICommandExecutor Members

        public bool CanExecute(GameObjectCommand command)
        {
            return true;
        }

        /// <summary>
        /// A press sends the region's action to the digger and holds it (but fire); a release or a leave stops the digger.
        /// </summary>
        public void Execute(GameObjectCommand command)
        {
            var action = (PlayerAction)command.CommandParameters;
            var diggerCommand = CreateDiggerCommand(action);
            // Only a press of a move keeps the command. A press of fire is sent once. A release or
            // leave carries ClearMovememtDirection and sets heldCommand to null, which stops the
            // repeats.
            heldCommand = command.Id == nameof(ClickableRegion.PointerPressedCommand) && action != PlayerAction.Fire ? diggerCommand : null;
            gameModel.Execute(diggerCommand);
        }

        #endregion

        #region Methods

        public override void UpdateAppearance(BaseGamePanel gamePanel, TimeSpan elapsedTime)
        {
            // A hidden controller does not resend, but heldCommand stays set, so repeats resume if
            // it is shown again while a move is still held.
            if (heldCommand != null && Visibility == Visibility.Visible)
            {
                gameModel.Execute(heldCommand);
            }
        }

        private static GameObjectCommand CreateDiggerCommand(PlayerAction action)
        {
            // The command is named after the Digger type and has no Executor; it is passed
            // straight to the model.
            return new GameObjectCommand { Name = typeof(Engine.Digger).Name, CommandParameters = action };
        }

        /// <summary>
        /// Adds the region and its button in the given cell of a 3 x 3 grid over the controller.
        /// </summary>
        private void AddRegion(int column, int row, PlayerAction action)
        {
            // For column 2, row 1: left = 2/3 and top = 1/3, so the region spans x 0.667 to 1 and
            // y 0.333 to 0.667 of the controller.
            const float third = 1f / 3;
            var left = column * third;
            var top = row * third;
            ClickableRegions.Add(new ClickableRegion(new List<Vector2>
            {
                new Vector2(left, top),
                new Vector2(left + third, top),
                new Vector2(left + third, top + third),
                new Vector2(left, top + third)
            })
            {
                PointerPressedCommand = CreateRegionCommand(nameof(ClickableRegion.PointerPressedCommand), action),
                PointerReleasedCommand = CreateRegionCommand(nameof(ClickableRegion.PointerReleasedCommand), PlayerAction.ClearMovememtDirection),
                PointerLeaveCommand = CreateRegionCommand(nameof(ClickableRegion.PointerLeaveCommand), PlayerAction.ClearMovememtDirection)
            });
            // The region is in unit coordinates, but the drawn rectangle is scaled by the
            // controller size. With 0.3 x 0.45, the button at (2,1) sits at (0.2, 0.15) and is 0.1
            // x 0.15.
            Children.Add(new RectangleRenderer
            {
                DesiredLocation = new Vector2(left * DesiredSize.Width, top * DesiredSize.Height),
                DesiredSize = new Size(third * DesiredSize.Width, third * DesiredSize.Height),
                Style = new RectangleStyle
                {
                    Background = new SolidColorBrush(action == PlayerAction.Fire ? new Color(200, 60, 0, 160) : new Color(200, 200, 200, 120)),
                    Stroke = new SolidColorBrush(Color.White),
                    StrokeThickness = 0.004,
                    RadiusX = 8,
                    RadiusY = 8
                }
            });
        }

        private GameObjectCommand CreateRegionCommand(string id, PlayerAction action)
        {
            // Id records which pointer event built the command; Execute compares it to tell a
            // press from a release or leave.
            return new GameObjectCommand { Id = id, Executor = this, CommandParameters = action };
        }

        #endregion
    }
}
