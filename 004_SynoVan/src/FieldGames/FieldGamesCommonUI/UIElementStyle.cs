using System;

namespace Cylarel.FieldGamesCommonUI
{
    /// <summary>
    /// The look of an element: its brushes, its stroke and its drawing order, and the resources it loads.
    /// </summary>
    public class UIElementStyle : IDisposable
    {
        #region Properties

        public Media.Brush Background { get; set; }

        /// <summary>
        /// Gets a value indicating whether <see cref="LoadResources"/> has run.
        /// </summary>
        public bool IsResourcesLoaded { get; protected set; }

        public Media.Brush Stroke { get; set; }

        /// <summary>
        /// Gets or sets the stroke thickness relative to the smaller side of the canvas.
        /// </summary>
        public double StrokeThickness { get; set; }

        /// <summary>
        /// Gets or sets the drawing and hit-testing order: a greater index is on top.
        /// </summary>
        public int ZIndex { get; set; }

        #endregion Properties

        #region Methods

        public virtual void Dispose()
        {
            IsResourcesLoaded = false;
        }

        /// <summary>
        /// Loads the images and other content the style needs.
        /// </summary>
        public virtual void LoadResources(BaseGamePanel gameField)
        {
            IsResourcesLoaded = true;
        }

        #endregion Methods
    }
}
