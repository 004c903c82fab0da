/*
 * Builds one result row from a result's name and score as two text blocks, left- and
 * right-aligned, that share the row's width three to one. Setting the style hands its text style
 * to both blocks. Measuring places them from the row's own desired size before the base measure
 * runs.
 */
using System.Globalization;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI.Controls;
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.ResultList
{
    /// <summary>
    /// One line of the result list: the name on the left, the score on the right.
    /// </summary>
    public class ResultListItemRenderer : ControlRenderer
    {
        /// <summary>
        /// The share of the row width given to the name; the score takes the rest.
        /// </summary>
        private const double NameShare = 0.75;

        public ResultListItemRenderer(Result result)
        {
            NameTextBlock = new TextBlock { Text = result.Name, HorizontalAlignment = Controls.HorizontalAlignment.Left, VerticalAlignment = Controls.VerticalAlignment.Center };
            // The invariant culture formats the score the same way whatever the device's locale.
            ScoreTextBlock = new TextBlock { Text = result.Score.ToString(CultureInfo.InvariantCulture), HorizontalAlignment = Controls.HorizontalAlignment.Right, VerticalAlignment = Controls.VerticalAlignment.Center };
            Children.Add(NameTextBlock);
            Children.Add(ScoreTextBlock);
        }

        public TextBlock NameTextBlock { get; }

        public TextBlock ScoreTextBlock { get; }

        public new ResultListItemStyle Style
        {
            get
            {
                return (ResultListItemStyle)base.Style;
            }
            set
            {
                base.Style = value;
                // A null style clears both text styles as well.
                NameTextBlock.Style = value?.TextStyle;
                ScoreTextBlock.Style = value?.TextStyle;
            }
        }

        public override void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            // A row 400 wide gives the name 300 at x 0 and the score 100 at x 300.
            NameTextBlock.DesiredLocation = Vector2.Zero;
            NameTextBlock.DesiredSize = new Size(DesiredSize.Width * NameShare, DesiredSize.Height);
            ScoreTextBlock.DesiredLocation = new Vector2((float)(DesiredSize.Width * NameShare), 0);
            ScoreTextBlock.DesiredSize = new Size(DesiredSize.Width * (1 - NameShare), DesiredSize.Height);
            base.Measure(gamePanel, availableSize);
        }
    }
}
