/*
 * Draws a docked result bar made of a header, a filled rectangle and a state image. The header is
 * either three stacked text blocks or one combined line, and the rectangle's length is the model's
 * value relative to its maximum. Measure lays out the children and the image as fractions of the
 * available size. Arrange turns the image's fractions into an absolute rectangle, and Render draws
 * the texture for the model's current state there, so Measure must run before Arrange and Render.
 * Model property changes refresh the texts and invalidate the measure so the bar length follows
 * the value. PrepareAppearance picks the dock side from the screen's aspect ratio.
 */
using System;
using System.ComponentModel;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI
{
    public class ResultBarRenderer : DockedPanelRenderer
    {
        /// <summary>
        /// In vertical orientation this holds only the title. In horizontal orientation it holds
        /// the combined title, user name and value line, and the other two blocks are collapsed.
        /// </summary>
        private readonly TextBlock titleText = new TextBlock
                                                   {
                                                       HorizontalAlignment = Controls.HorizontalAlignment.Center
                                                   };

        private readonly TextBlock nameText = new TextBlock
                                                  {
                                                      HorizontalAlignment = Controls.HorizontalAlignment.Center
                                                  };

        private readonly TextBlock valueText = new TextBlock
                                                   {
                                                       HorizontalAlignment = Controls.HorizontalAlignment.Center
                                                   };

        /// <summary>
        /// The filled bar; its length along the orientation axis is proportional to the shown
        /// value.
        /// </summary>
        private readonly RectangleRenderer scoreBar = new RectangleRenderer();
        private ResultBarModel model;
        /// <summary>
        /// The image rectangle as fractions of the available size, computed in Measure; imageRect
        /// is its absolute form, computed in Arrange.
        /// </summary>
        private Rect imageRelativeRect;
        private Rect imageRect;

        public ResultBarRenderer()
        {
            Children.Add(titleText);
            Children.Add(nameText);
            Children.Add(valueText);
            Children.Add(scoreBar);
        }

        /// <summary>
        /// Unsubscribing the old model first means it no longer holds this renderer through its
        /// event and stops refreshing it. Assigning the same model again unsubscribes and
        /// resubscribes, so the handler is never attached twice.
        /// </summary>
        public ResultBarModel Model
        {
            get => model;

            set
            {
                if (model != null)
                {
                    model.PropertyChanged -= Model_PropertyChanged;
                }

                model = value;

                if (model != null)
                {
                    model.PropertyChanged += Model_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// The getter casts the base style, so it fails if a style of another type was set through
        /// the base class. A null value clears the base style but leaves the children's styles as
        /// they were. All three text blocks share HeaderStyle.
        /// </summary>
        public new ResultBarStyle Style
        {
            get => (ResultBarStyle)base.Style;

            set
            {
                base.Style = value;

                if (value != null)
                {
                    titleText.Style = value.HeaderStyle;
                    nameText.Style = value.HeaderStyle;
                    valueText.Style = value.HeaderStyle;
                    scoreBar.Style = value.RectangleStyle;
                }
            }
        }

        public override void Arrange(BaseGamePanel gamePanel, Size availableSize)
        {
            base.Arrange(gamePanel, availableSize);

            // Scales the relative rectangle by the available size and offsets it by this panel's
            // Location. For example, a relative location (0.1, 0.5) in 800x600 adds (80, 300).
            var loc = Location + (imageRelativeRect.Location * availableSize.ToVector2());
            var size = new Size(imageRelativeRect.Width * availableSize.Width, imageRelativeRect.Height * availableSize.Height);
            imageRect = new Rect(loc, size);
        }

        /// <summary>
        /// A panel docked left or right asks for 1 cell across and 0 down; docked top or bottom it
        /// asks for 0 across and 2 down.
        /// </summary>
        public override Size GetSizeInCells()
        {
            return Style.Dock != Controls.Dock.Top
                   && Style.Dock != Controls.Dock.Bottom
                       ? new Size(1, 0)
                       : new Size(0, 2);
        }

        public override void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            base.Measure(gamePanel, availableSize);

            // Layout is computed only on a GameFieldPanel; on other panels the children keep their
            // previous layout.
            if (gamePanel is GameFieldPanel gameField)
            {
                var scoreBarRect = GetScoreBarRect(gameField);
                scoreBar.DesiredSize = scoreBarRect.Size;
                scoreBar.DesiredLocation = scoreBarRect.Location;

                // Half the stroke thickness is scaled by the smaller side and clamped at zero,
                // then expressed as a fraction of each axis. With StrokeThickness 0.02 in 800x600,
                // the indent is 6 units, which is (0.0075, 0.01).
                var strokeThickness = Math.Max((float)Style.RectangleStyle.StrokeThickness / 2, 0) * Math.Min(availableSize.Height, availableSize.Width);
                var strokeIndent = new Size(strokeThickness / availableSize.Width, strokeThickness / availableSize.Height);

                if (Style.Orientation == Controls.Orientation.Vertical)
                {
                    // Vertical layout stacks the title, name and value rows, each a third of one
                    // cell high, from the top.
                    var textAreaSize = new Size(gameField.RelativeCellSize.Width, gameField.RelativeCellSize.Height / 3);

                    titleText.DesiredLocation = Vector2.Zero;
                    titleText.DesiredSize = textAreaSize;

                    nameText.DesiredLocation = new Vector2(0, titleText.DesiredLocation.Y + titleText.DesiredSize.Height);
                    nameText.DesiredSize = textAreaSize;
                    nameText.Visibility = Visibility.Visible;

                    valueText.DesiredLocation = new Vector2(0, nameText.DesiredLocation.Y + nameText.DesiredSize.Height);
                    valueText.DesiredSize = textAreaSize;
                    valueText.Visibility = Visibility.Visible;

                    // The image is square in absolute terms. Its width is the bar width and its
                    // height is that width converted to a height fraction by W/H, each minus both
                    // indents. For a bar 0.1 wide in 800x600, the height is 0.133 before indents,
                    // 80 units on both axes. The image is then centred on the bar's height.
                    var scoreImageSize = new Size(scoreBarRect.Width - 2 * strokeIndent.Width, scoreBarRect.Width * availableSize.Width / availableSize.Height - 2 * strokeIndent.Height);

                    imageRelativeRect = new Rect(
                                                new Vector2(scoreBarRect.X + strokeIndent.Width, scoreBarRect.Y + (scoreBarRect.Height - scoreImageSize.Height) / 2),
                                                scoreImageSize);
                }
                else
                {
                    // Horizontal layout uses one title line half a cell high, centred vertically
                    // in the first cell row.
                    titleText.DesiredSize = new Size(DesiredSize.Width, gameField.RelativeCellSize.Height / 2);
                    titleText.DesiredLocation = new Vector2(0, (gameField.RelativeCellSize.Height - titleText.DesiredSize.Height) / 2);
                    nameText.Visibility = Visibility.Collapsed;
                    valueText.Visibility = Visibility.Collapsed;

                    // Mirrors the vertical case. The height follows the bar height, the width is
                    // converted by H/W, and the image is centred along the bar's length.
                    var scoreImageSize = new Size(scoreBarRect.Height * availableSize.Height / availableSize.Width - 2 * strokeIndent.Width, scoreBarRect.Height - 2 * strokeIndent.Height);

                    imageRelativeRect = new Rect(
                                                new Vector2(scoreBarRect.X + (scoreBarRect.Width - scoreImageSize.Width) / 2, scoreBarRect.Y + strokeIndent.Height),
                                                scoreImageSize);
                }
            }
        }

        public override void PrepareAppearance(BaseGamePanel gamePanel, Size availableSize)
        {
            base.PrepareAppearance(gamePanel, availableSize);

            // Portrait screens dock top or bottom, landscape screens left or right. Right and
            // Bottom map to the far side, and anything else maps to the near side. For example,
            // Right becomes Bottom in portrait and returns to Right in landscape.
            Style.Dock = availableSize.Width < availableSize.Height
                             ? Style.Dock == Controls.Dock.Right || Style.Dock == Controls.Dock.Bottom
                                   ? Controls.Dock.Bottom
                                   : Controls.Dock.Top
                             : Style.Dock == Controls.Dock.Right || Style.Dock == Controls.Dock.Bottom
                                 ? Controls.Dock.Right
                                 : Controls.Dock.Left;
        }

        public override void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime)
        {
            base.Render(gamePanel, spriteBatch, gameTime);
            // Needs a non-null Model. States without a loaded texture draw no image; a found
            // texture is drawn whole, stretched into imageRect and untinted.
            if (Style.StateImages.TryGetValue(Model.State, out var texture))
            {
                var textureRect = new Rect(0, 0, texture.Width, texture.Height);
                spriteBatch.Draw(texture, imageRect.ToRectangle(), textureRect.ToRectangle(), Color.White);
            }
        }

        public override void UpdateAppearance(BaseGamePanel gamePanel, TimeSpan elapsedTime)
        {
            // Runs every update, so a change of orientation switches the text format even when the
            // model has not changed.
            UpdateTexts();
        }

        /// <summary>
        /// In vertical orientation the container is the desired height minus one header cell and a
        /// small gap; in horizontal orientation it is the full desired width. With Max &gt; 0 the
        /// value is capped at Max and scaled: for Max 10 in a 0.5 container, value 4 gives 0.2 and
        /// value 15 gives 0.5. With Max &lt;= 0 the bar is full for a positive value and empty
        /// otherwise. Negative lengths clamp to 0.
        /// </summary>
        private Rect GetScoreBarRect(GameFieldPanel gameField)
        {
            double headerScoreIndent = 0.01;
            double strokeIndent = 0.01;
            var barContainerSize = (Style.Orientation == Controls.Orientation.Vertical ? DesiredSize.Height : DesiredSize.Width) -
                    (Style.Orientation == Controls.Orientation.Vertical ? gameField.RelativeCellSize.Height + headerScoreIndent : 0);

            var maxValue = Model.Max;
            var shownValue = maxValue > 0 ? Math.Min(Model.Value, Model.Max) : Model.Value;
            var barSize = maxValue > 0 ? shownValue * barContainerSize / maxValue : shownValue > 0 ? barContainerSize : 0;
            barSize = Math.Max(barSize, 0);

            Rect scoreBarRect;
            if (Style.Orientation == Controls.Orientation.Vertical)
            {
                // The vertical bar grows upward from the container's bottom edge. It is narrowed
                // by strokeIndent and shifted right by half of it.
                scoreBarRect = new Rect((float)strokeIndent / 2,
                                        (float)(gameField.RelativeCellSize.Height + headerScoreIndent + barContainerSize - barSize),
                                        (float)(gameField.RelativeCellSize.Width - strokeIndent),
                                        (float)barSize);
            }
            else
            {
                // The horizontal bar starts at X 0 in the second cell row and grows to the right.
                scoreBarRect = new Rect(0, gameField.RelativeCellSize.Height + (float)strokeIndent / 2, (float)barSize, (float)(gameField.RelativeCellSize.Height - strokeIndent));
            }

            return scoreBarRect;
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateTexts();
            // The bar length depends on Value and Max, so the layout must be recomputed, not just
            // the texts.
            InvalidateMeasure(false);
        }

        private void UpdateTexts()
        {
            if (Style.Orientation == Controls.Orientation.Vertical)
            {
                titleText.Text = Model.Title;
                nameText.Text = Model.UserName;
                valueText.Text = Model.Value.ToString();
            }
            else
            {
                titleText.Text = $"{Model.Title}: {Model.UserName} {Model.Value}";
                nameText.Text = null;
                valueText.Text = null;
            }
        }
    }
}
