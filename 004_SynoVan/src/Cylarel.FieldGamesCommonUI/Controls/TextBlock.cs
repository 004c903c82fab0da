/*
 * Text control whose font size is derived from its relative area. UpdateRelativeSizeResources
 * measures the text against the absolute size and stores the result in Measurements and FontSize,
 * and rendering waits until both exist. Measure gives a text block with no size of its own its
 * parent's area less margins; Arrange then sets Size to the measured text and places the block
 * again. Style must be a set TextBlockStyle, since it is read without null checks.
 */
using Cylarel.FieldGamesCommonUI.Media;
using Microsoft.Xna.Framework;
using System;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    public class TextBlock : CachedTextureRenderer
    {
        private string text;

        public double FontSize { get; set; }

        public TextMeasurementsResult Measurements { get; private set; }

        public new TextBlockStyle Style
        {
            get
            {
                return (TextBlockStyle)base.Style;
            }
            set
            {
                base.Style = value;
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                // Ordinal comparison: only a real change invalidates measurement, so setting the
                // same text again costs nothing.
                if (!string.Equals(text, value, StringComparison.Ordinal))
                {
                    text = value;
                    InvalidateMeasure(); 
                }
            }
        }

        protected override bool CanBeRendered
        {
            get
            {
                // Adds the need for measurements and a positive font size to the base conditions.
                return base.CanBeRendered && Measurements != null && FontSize > 0;
            }
        }

        public override void Arrange(BaseGamePanel gamePanel, Size availableSize)
        {
            base.Arrange(gamePanel, availableSize);
            if(Measurements != null)
            {
                // Rounded up to whole pixels. UpdateLocation runs again because the base Arrange
                // placed the control with its earlier size.
                Size = new Size(Math.Ceiling(Measurements.AbsoluteTextSize.Width), Math.Ceiling(Measurements.AbsoluteTextSize.Height)); 
                UpdateLocation(gamePanel, availableSize);   
            }
        }

        public override void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            // Applies only when no size was given: a parent of 0.5×0.2 with every margin 0.05
            // gives 0.4×0.1 at (0.05, 0.05).
            if(DesiredSize.IsEmpty && Parent != null)
            {
                if (!Parent.DesiredSize.IsEmpty)
                {
                    DesiredSize = new Size(Parent.DesiredSize.Width - Style.Margin.Left - Style.Margin.Right, Parent.DesiredSize.Height - Style.Margin.Top - Style.Margin.Bottom);
                    DesiredLocation = new Vector2((float)Style.Margin.Left, (float)Style.Margin.Top);
                }
            }
            
            base.Measure(gamePanel, availableSize);
        }    

        protected override void VerifyTexture(BaseGamePanel gamePanel)
        {
            if(CachedTexture == null)
            {
                CachedTexture = Utilities.CreateTextTexture(gamePanel, this);
            }
        }

        /// <summary>
        /// Overridden with no body, so nothing is forwarded to children from here.
        /// </summary>
        public override void UpdateAppearance(BaseGamePanel gameField, TimeSpan elapsedTime)
        {
           
        }

        /// <summary>
        /// Re-measures into the existing Measurements object; does nothing before the first
        /// measurement.
        /// </summary>
        public void UpdateStringMeasurements(BaseGamePanel gamePanel)
        {
            if(Measurements != null)
            {
                PlatformSpecificExtensions.UpdateStringMeasurements(Measurements, Text, Style.FontFamily, gamePanel.Canvas.Size);
                FontSize = Measurements.AbsoluteFontSize;
            }
        }

        protected override void UpdateRelativeSizeResources(BaseGamePanel gamePanel, Size canvasSize)
        {
            // Throws for a zero or negative style font size.
            if(Style.FontSize <= 0)
            {
                throw new ArgumentOutOfRangeException($"{FullName}.Style.FontSize");
            }

            if (DesiredSize.IsValid)
            {
                var absoluteSize = new Size(DesiredSize.Width * canvasSize.Width, DesiredSize.Height * canvasSize.Height);
                // Empty text is measured with a fixed sample string so a font size can still be
                // found.
                var textToMeasure = string.IsNullOrEmpty(Text) ? "fgwaFУШЖ" : Text;

                var measurements = PlatformSpecificExtensions.GetFontSizeProportionally(canvasSize, textToMeasure, absoluteSize, Style.FontFamily, Style.FontSize);
                FontSize = measurements.AbsoluteFontSize;
                Measurements = measurements;
            }
            // Measurements still null means DesiredSize was not valid, so measurement is
            // invalidated and layout runs again.
            if (Measurements == null)
            {
                InvalidateMeasure();
            }
        }
    }
}
