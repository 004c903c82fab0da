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
                foreach (var o in Model.AllObjects)
                {
                    var a = o.Animator as MovingObjectAnimator;
                    if (a != null)
                        a.InvalidateMeasure(false);
                    else
                    {
                        var b = o.Animator as SpineObjectAnimator;
                        if (b != null)
                            b.InvalidateMeasure(false);
                    }
                }
            }
        }

        public Size RelativeCellSize { get; private set; }

        #endregion Properties

        #region Methods

        public Size GetTotalCellsCount()
        {
            double h = 0;
            double w = 0;

            var fm = Model as BaseAnimatedFieldModel;
            if (fm != null)
            {
                h += fm.Height;
                w += fm.Width;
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
            var availbaleSize = new Rect(0, 0, size.Width * RelativeCellSize.Width, size.Height * RelativeCellSize.Height);

            // Now calculate each panel's measured object
            foreach (var p in DockedPanels)
            {
                var psize = p.GetSizeInCells();
                switch (p.Style.Dock)
                {
                    case Dock.Left:
                        p.DesiredLocation = availbaleSize.TopLeft;
                        p.DesiredSize = new Size(psize.Width * RelativeCellSize.Width, availbaleSize.Size.Height);
                        availbaleSize.Location = new Vector2(availbaleSize.Location.X + p.DesiredSize.Width, availbaleSize.Location.Y);
                        availbaleSize.Size = new Size(availbaleSize.Size.Width - p.DesiredSize.Width, availbaleSize.Size.Height);
                        break;

                    case Dock.Right:
                        p.DesiredLocation = availbaleSize.TopRight - (psize.ToVector2() * RelativeCellSize.ToVector2());
                        p.DesiredSize = new Size(psize.Width * RelativeCellSize.Width, availbaleSize.Size.Height);
                        availbaleSize.Size = new Size(availbaleSize.Size.Width - p.DesiredSize.Width, availbaleSize.Size.Height);
                        break;

                    case Dock.Top:
                        p.DesiredLocation = availbaleSize.TopLeft;
                        p.DesiredSize = new Size(availbaleSize.Size.Width, psize.Height * RelativeCellSize.Height);
                        availbaleSize.Location = new Vector2(availbaleSize.Location.X, availbaleSize.Location.Y + p.DesiredSize.Height);
                        availbaleSize.Size = new Size(availbaleSize.Size.Width, availbaleSize.Size.Height - p.DesiredSize.Height);
                        break;

                    case Dock.Bottom:
                        p.DesiredLocation = availbaleSize.BottomLeft - (psize.ToVector2() * RelativeCellSize.ToVector2());
                        p.DesiredSize = new Size(availbaleSize.Size.Width, psize.Height * RelativeCellSize.Height);
                        availbaleSize.Size = new Size(availbaleSize.Size.Width, availbaleSize.Size.Height - p.DesiredSize.Height);
                        break;
                }
                p.Measure(this, Canvas.GetAbsoluteSize(Canvas.Size));
            }
        }

        protected override void MeasureMajorContainers()
        {
            Size totalCells = GetTotalCellsCount();

            var availableSize = Canvas.GetAbsoluteSize(Canvas.Size);
            var optimalCellSize = Math.Min(availableSize.Width / totalCells.Width, availableSize.Height / totalCells.Height);

            CellSize = new Size(optimalCellSize, optimalCellSize);
            RelativeCellSize = new Size(CellSize.Width / availableSize.Width, CellSize.Height / availableSize.Height);

            Surface.DesiredSize = new Size(RelativeCellSize.Width * totalCells.Width, RelativeCellSize.Height * totalCells.Height);
            Surface.DesiredLocation = new Vector2((1f - Surface.DesiredSize.Width) / 2, (1f - Surface.DesiredSize.Height) / 2);
        }

        #endregion Methods
    }
}
