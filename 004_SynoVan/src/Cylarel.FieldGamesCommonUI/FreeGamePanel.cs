/*
 * A game panel with no grid: its surface fills the whole canvas, and UpdateAppearance changes
 * nothing.
 */
using Microsoft.Xna.Framework;
using System;

namespace Cylarel.FieldGamesCommonUI
{
    public class FreeGamePanel : BaseGamePanel
    {
        #region Methods

        public override void UpdateAppearance(BaseGamePanel gamePanel, TimeSpan elapsedTime)
        {
        }

        protected override void MeasureMajorContainers()
        {
            // In relative units, size 1 by 1 at the origin spans the full canvas.
            this.Surface.DesiredSize = new Size(1, 1);
            this.Surface.DesiredLocation = Vector2.Zero;
        }

        #endregion Methods
    }
}
