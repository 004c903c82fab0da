/*
 * Lays out a grid-based game field and the panels docked around it. MeasureMajorContainers counts
 * cells across the field and the docked panels, picks the largest square cell that fits the
 * canvas, and centres the surface. MeasureDockPanels then cuts each docked panel out of the cell
 * area in relative units and measures it. Setting CellSize invalidates moving and spine animators
 * so that objects are measured against the new scale.
 */
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI.Controls;
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace Cylarel.FieldGamesCommonUI
{
    public class GameFieldPanel : BaseGamePanel
    {
        #region Fields

        private Size cellSize = Size.Empty;

        #endregion Fields

        #region Properties

        public Size CellSize
        {
            get
            {
                return cellSize;
            }
            set
            {
                cellSize = value;
                // Only MovingObjectAnimator and SpineObjectAnimator are invalidated; animators of
                // other types keep their current measure.
                foreach (var o in Model.AllObjects)
                {
                    var movingAnimator = o.Animator as MovingObjectAnimator;
                    if (movingAnimator != null)
                        movingAnimator.InvalidateMeasure(false);
                    else
                    {
                        var spineAnimator = o.Animator as SpineObjectAnimator;
                        if (spineAnimator != null)
                            spineAnimator.InvalidateMeasure(false);
                    }
                }
            }
        }

        public Size RelativeCellSize { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Sums field and panel cells on both axes, so a left panel adds its height as well as its
        /// width: a 10 by 8 field with a docked panel of 2 by 1 cells gives 12 by 9.
        /// </summary>
        public Size GetTotalCellsCount()
        {
            double h = 0;
            double w = 0;

            var fieldModel = Model as BaseAnimatedFieldModel;
            if (fieldModel != null)
            {
                h += fieldModel.Height;
                w += fieldModel.Width;
            }
            foreach (var p in DockedPanels)
            {
                var s = p.GetSizeInCells();
                w += s.Width;
                h += s.Height;
            }

            return new Size(w, h);
        }

        public override void UpdateAppearance(BaseGamePanel gamePanel, TimeSpan elapsedTime)
        {
        }

        protected override void MeasureDockPanels()
        {
            Size size = GetTotalCellsCount();
            // The area is in canvas-relative units, and each docked panel trims it in list order,
            // so earlier panels take their space first.
            var availableArea = new Rect(0, 0, size.Width * RelativeCellSize.Width, size.Height * RelativeCellSize.Height);

            // Now calculate each panel's measured object
            foreach (var p in DockedPanels)
            {
                var psize = p.GetSizeInCells();
                switch (p.Style.Dock)
                {
                    // Left: the panel sits at the area's left edge with the full remaining height,
                    // and the area moves right and narrows by the panel's width.
                    case Dock.Left:
                        p.DesiredLocation = availableArea.TopLeft;
                        p.DesiredSize = new Size(psize.Width * RelativeCellSize.Width, availableArea.Size.Height);
                        availableArea.Location = new Vector2(availableArea.Location.X + p.DesiredSize.Width, availableArea.Location.Y);
                        availableArea.Size = new Size(availableArea.Size.Width - p.DesiredSize.Width, availableArea.Size.Height);
                        break;

                    case Dock.Right:
                        // Right: the location is the area's top-right corner minus the panel's
                        // relative size on both axes; the area narrows but keeps its location.
                        p.DesiredLocation = availableArea.TopRight - (psize.ToVector2() * RelativeCellSize.ToVector2());
                        p.DesiredSize = new Size(psize.Width * RelativeCellSize.Width, availableArea.Size.Height);
                        availableArea.Size = new Size(availableArea.Size.Width - p.DesiredSize.Width, availableArea.Size.Height);
                        break;

                    case Dock.Top:
                        p.DesiredLocation = availableArea.TopLeft;
                        p.DesiredSize = new Size(availableArea.Size.Width, psize.Height * RelativeCellSize.Height);
                        availableArea.Location = new Vector2(availableArea.Location.X, availableArea.Location.Y + p.DesiredSize.Height);
                        availableArea.Size = new Size(availableArea.Size.Width, availableArea.Size.Height - p.DesiredSize.Height);
                        break;

                    case Dock.Bottom:
                        // Bottom: the location is the bottom-left corner minus the panel's
                        // relative size on both axes; the area gets shorter but keeps its
                        // location.
                        p.DesiredLocation = availableArea.BottomLeft - (psize.ToVector2() * RelativeCellSize.ToVector2());
                        p.DesiredSize = new Size(availableArea.Size.Width, psize.Height * RelativeCellSize.Height);
                        availableArea.Size = new Size(availableArea.Size.Width, availableArea.Size.Height - p.DesiredSize.Height);
                        break;
                }
                // Each panel is measured right after it is placed, against the canvas's pixel
                // size.
                p.Measure(this, Canvas.GetAbsoluteSize(Canvas.Size));
            }
        }

        protected override void MeasureMajorContainers()
        {
            Size totalCells = GetTotalCellsCount();

            var availableSize = Canvas.GetAbsoluteSize(Canvas.Size);
            // Largest square cell that fits on both axes: a canvas of 800 by 600 with 20 by 10
            // cells gives min(40, 60) = 40 pixels.
            var optimalCellSize = Math.Min(availableSize.Width / totalCells.Width, availableSize.Height / totalCells.Height);

            // Assigning through the property also invalidates the animators' measures.
            CellSize = new Size(optimalCellSize, optimalCellSize);
            // Reads the CellSize just set: 40/800 = 0.05 wide and 40/600 ≈ 0.0667 high.
            RelativeCellSize = new Size(CellSize.Width / availableSize.Width, CellSize.Height / availableSize.Height);

            Surface.DesiredSize = new Size(RelativeCellSize.Width * totalCells.Width, RelativeCellSize.Height * totalCells.Height);
            // Centres the surface: in the example it is 1.0 by 0.667, so it sits at (0, 0.1667).
            Surface.DesiredLocation = new Vector2((1f - Surface.DesiredSize.Width) / 2, (1f - Surface.DesiredSize.Height) / 2);
        }

        #endregion Methods
    }
}
