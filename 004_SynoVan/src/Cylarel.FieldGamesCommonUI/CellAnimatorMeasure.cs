/*
 * Places a moving object's sprite on a grid of cells, taking the cell size from a GameFieldPanel
 * when it is measured.
 */
using System;
using Cylarel.FieldGamesBaseModel;
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI
{
    public class CellAnimatorMeasure : AnimatorMeasure
    {
        /// <summary>
        /// Returns Rect.Empty unless the object is a BaseMovingObject with a non-empty cell and
        /// CellSize is set. Example: with CellSize 32x32 and column 3, row 2, the base is (96, 64).
        /// A StartPosition of (1, 1) adds (32, 32) to give (128, 96). Moving along column direction
        /// 1 with Position.X 0.5 adds 16, giving X 144. A ViewportLocation of (10, 20) then gives
        /// (154, 116), which is floored. The size is the ceiling of CellSize times ObjectSize.
        /// </summary>
        public override Rect GetDestinationRectangle(BaseAnimatedObject animatedObject)
        {
            var destinationRectangle = Rect.Empty;
            var movingObject = animatedObject as BaseMovingObject;
            if (movingObject != null)
            {
                if (!movingObject.Cell.IsEmpty)
                {
                    if (!CellSize.IsEmpty)
                    {
                        var drawPosition = new Position(CellSize.Width * movingObject.Cell.Column, CellSize.Height * movingObject.Cell.Row);
                        if (!StartPosition.IsEmpty)
                        {
                            drawPosition.X += CellSize.Width * StartPosition.X;
                            drawPosition.Y += CellSize.Height * StartPosition.Y;
                        }

                        var movingDirection = movingObject.MovingDirection;
                        if (!movingDirection.IsEmpty)
                        {
                            if (!movingObject.Position.IsEmpty)
                            {
                                drawPosition.X += CellSize.Width * movingObject.Position.X * movingDirection.Column;
                                drawPosition.Y += CellSize.Height * movingObject.Position.Y * movingDirection.Row;
                            }
                        }

                        drawPosition.X += ViewportLocation.X;
                        drawPosition.Y += ViewportLocation.Y;

                        drawPosition.X = Math.Floor(drawPosition.X);
                        drawPosition.Y = Math.Floor(drawPosition.Y);

                        destinationRectangle = new Rect(drawPosition.ToVector2(), new Size(Math.Ceiling(CellSize.Width * ObjectSize.Width), Math.Ceiling(CellSize.Height * ObjectSize.Height)));
                    }
                }
            }

            return destinationRectangle;
        }

        /// <summary>
        /// Reports every object as inside the viewport.
        /// </summary>
        internal override bool IsInViewport(BaseAnimatedObject animatedObject)
        {
            return true;
        }

        /// <summary>
        /// Other panel types leave CellSize as it was, Empty by default, and then
        /// GetDestinationRectangle returns Rect.Empty.
        /// </summary>
        internal override void Measure(BaseGamePanel gamePanel)
        {
            base.Measure(gamePanel);

            var fieldGamePanel = gamePanel as GameFieldPanel;
            if (fieldGamePanel != null)
            {
                this.CellSize = fieldGamePanel.CellSize;
            }
        }

        public Size CellSize { get; set; } = Size.Empty;

        /// <summary>
        /// Scales the cell size, so the default 1x1 covers exactly one cell.
        /// </summary>
        public Size ObjectSize { get; set; } = new Size(1, 1);

        public Position StartPosition { get; set; } = Position.Empty;
    }
}
