using System;
using Cylarel.FieldGamesCommonUI.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI
{
    /// <summary>
    /// An element of the game panel that is measured (in sizes relative to the canvas), arranged (in pixels)
    /// and rendered.
    /// </summary>
    public abstract class UIElementRenderer : MeasuredObject, IDisposable
    {
        #region Fields

        private bool arrangementInvalidationDeferred;
        private bool measureInvalidationDeferred;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the names of the element and of its parents, from the outermost one.
        /// </summary>
        public string FullName => Parent != null ? $"{Parent.FullName}.{Name ?? GetType().Name}" : Name ?? GetType().Name;

        public bool IsArrangeValid { get; private set; }

        public bool IsMeasureValid { get; private set; }

        /// <summary>
        /// Gets or sets the absolute location, in pixels, worked out by <see cref="Arrange"/>.
        /// </summary>
        public Vector2 Location { get; set; }

        public string Name { get; set; }

        public UIElementRenderer Parent { get; internal set; }

        /// <summary>
        /// Gets or sets the absolute size, in pixels, worked out by <see cref="Arrange"/>.
        /// </summary>
        public Size Size { get; set; } = Size.Empty;

        /// <summary>
        /// Gets the stroke thickness of the style in pixels.
        /// </summary>
        public double StrokeThickness { get; private set; }

        public UIElementStyle Style { get; set; }

        public Visibility Visibility { get; set; } = Visibility.Visible;

        protected virtual bool CanBeRendered => Visibility == Visibility.Visible && IsMeasureValid && IsArrangeValid;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Works out the absolute location and size from the desired ones.
        /// </summary>
        /// <param name="gamePanel">The game panel.</param>
        /// <param name="availableSize">The size, in pixels, the relative sizes refer to.</param>
        public virtual void Arrange(BaseGamePanel gamePanel, Size availableSize)
        {
            IsArrangeValid = true;
        }

        public virtual void Dispose()
        {
        }

        public virtual void InvalidateArrangement(bool deferred = false)
        {
            if (deferred)
            {
                arrangementInvalidationDeferred = true;
            }
            else
            {
                IsArrangeValid = false;
            }
        }

        /// <summary>
        /// Marks the measure as out of date, at once or at the next <see cref="UpdateDeferredStates"/>.
        /// </summary>
        public virtual void InvalidateMeasure(bool deferred = false)
        {
            if (deferred)
            {
                measureInvalidationDeferred = true;
            }
            else
            {
                IsMeasureValid = false;
                IsArrangeValid = false;
            }
        }

        /// <summary>
        /// Works out the desired location and size; the base marks the measure valid and updates the
        /// resources that depend on the size.
        /// </summary>
        public virtual void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            IsMeasureValid = true;
            UpdateRelativeSizeResources(gamePanel, gamePanel.Canvas.Size);
        }

        /// <summary>
        /// Prepares the element for a measure on a canvas of the given size.
        /// </summary>
        public virtual void PrepareAppearance(BaseGamePanel gamePanel, Size canvasSize)
        {
            StrokeThickness = (Style?.StrokeThickness ?? 0) * Math.Min(canvasSize.Width, canvasSize.Height);
        }

        public abstract void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime);

        public abstract void UpdateAppearance(BaseGamePanel gamePanel, TimeSpan elapsedTime);

        /// <summary>
        /// Applies the invalidations that were deferred.
        /// </summary>
        public void UpdateDeferredStates()
        {
            if (measureInvalidationDeferred)
            {
                measureInvalidationDeferred = false;
                InvalidateMeasure();
            }

            if (arrangementInvalidationDeferred)
            {
                arrangementInvalidationDeferred = false;
                InvalidateArrangement();
            }
        }

        /// <summary>
        /// Measures and arranges the element when they are out of date.
        /// </summary>
        public void UpdateLayout(BaseGamePanel gamePanel)
        {
            var availableSize = gamePanel.Canvas.GetAbsoluteSize(gamePanel.Canvas.Size);
            if (!IsMeasureValid)
            {
                Measure(gamePanel, availableSize);
            }

            if (IsMeasureValid && !IsArrangeValid)
            {
                Arrange(gamePanel, availableSize);
            }
        }

        /// <summary>
        /// Updates what depends on the size of the element on the canvas, such as fonts.
        /// </summary>
        protected virtual void UpdateRelativeSizeResources(BaseGamePanel gamePanel, Size canvasSize)
        {
        }

        #endregion Methods
    }
}
