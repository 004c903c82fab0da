/*
 * Visual settings for an element: brushes, stroke thickness and z-index. IsResourcesLoaded is set
 * by LoadResources and cleared by Dispose, both virtual so subclasses can load or free their own
 * resources.
 */
using System;

namespace Cylarel.FieldGamesCommonUI
{
    public class UIElementStyle : IDisposable
    {
        #region Properties

        public Media.Brush Background { get; set; }

        public bool IsResourcesLoaded { get; protected set; }

        public Media.Brush Stroke { get; set; }

        // Relative to the smaller side of the canvas.
        public double StrokeThickness { get; set; }

        public int ZIndex { get; set; }

        #endregion Properties

        #region Methods

        public virtual void Dispose()
        {
            IsResourcesLoaded = false;
        }

        public virtual void LoadResources(BaseGamePanel gameField)
        {
            IsResourcesLoaded = true;
        }

        #endregion Methods
    }
}
