/*
 * Base for drawable UI elements with a two-pass layout: UpdateLayout measures when the measure is
 * invalid, then arranges when the measure is valid and the arrangement is not, and each base pass
 * marks its own flag valid. Invalidating either clears the flags at once or, when deferred, sets a
 * pending flag that UpdateDeferredStates later turns into an immediate invalidation. Clearing the
 * measure also clears the arrangement. Elements render only while visible and both passes are
 * valid.
 */
using System;
using Cylarel.FieldGamesCommonUI.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI
{
    // Measured in sizes relative to the canvas; arranged (Location, Size, StrokeThickness) in pixels.
    public abstract class UIElementRenderer : MeasuredObject, IDisposable
    {
        #region Fields

        private bool arrangementInvalidationDeferred;
        private bool measureInvalidationDeferred;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Dotted path from the root, using the type name where Name is null; e.g. an element named
        /// ok under an unnamed parent of type Panel gives "Panel.ok".
        /// </summary>
        public string FullName => Parent != null ? $"{Parent.FullName}.{Name ?? GetType().Name}" : Name ?? GetType().Name;

        public bool IsArrangeValid { get; private set; }

        public bool IsMeasureValid { get; private set; }

        public Vector2 Location { get; set; }

        public string Name { get; set; }

        public UIElementRenderer Parent { get; internal set; }

        public Size Size { get; set; } = Size.Empty;

        public double StrokeThickness { get; private set; }

        public UIElementStyle Style { get; set; }

        public Visibility Visibility { get; set; } = Visibility.Visible;

        protected virtual bool CanBeRendered => Visibility == Visibility.Visible && IsMeasureValid && IsArrangeValid;

        #endregion Properties

        #region Methods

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

        public virtual void InvalidateMeasure(bool deferred = false)
        {
            if (deferred)
            {
                measureInvalidationDeferred = true;
            }
            else
            {
                IsMeasureValid = false;
                // A new measure needs a new arrangement, so both passes run again.
                IsArrangeValid = false;
            }
        }

        public virtual void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            IsMeasureValid = true;
            // Relative-size resources are rebuilt against the canvas's own size, not the
            // availableSize passed in.
            UpdateRelativeSizeResources(gamePanel, gamePanel.Canvas.Size);
        }

        public virtual void PrepareAppearance(BaseGamePanel gamePanel, Size canvasSize)
        {
            // The style's thickness is a fraction of the canvas's smaller side: 0.01 on an 800 x
            // 480 canvas gives 4.8 pixels; no style gives 0.
            StrokeThickness = (Style?.StrokeThickness ?? 0) * Math.Min(canvasSize.Width, canvasSize.Height);
        }

        public abstract void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime);

        public abstract void UpdateAppearance(BaseGamePanel gamePanel, TimeSpan elapsedTime);

        public void UpdateDeferredStates()
        {
            if (measureInvalidationDeferred)
            {
                measureInvalidationDeferred = false;
                // The measure is handled first, since it clears the arrangement as well.
                InvalidateMeasure();
            }

            if (arrangementInvalidationDeferred)
            {
                arrangementInvalidationDeferred = false;
                InvalidateArrangement();
            }
        }

        public void UpdateLayout(BaseGamePanel gamePanel)
        {
            var availableSize = gamePanel.Canvas.GetAbsoluteSize(gamePanel.Canvas.Size);
            if (!IsMeasureValid)
            {
                Measure(gamePanel, availableSize);
            }

            // Checked again because an overriding Measure may leave the measure invalid, and
            // arranging then is skipped.
            if (IsMeasureValid && !IsArrangeValid)
            {
                Arrange(gamePanel, availableSize);
            }
        }

        protected virtual void UpdateRelativeSizeResources(BaseGamePanel gamePanel, Size canvasSize)
        {
        }

        #endregion Methods
    }
}
