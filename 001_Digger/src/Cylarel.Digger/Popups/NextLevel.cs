/*
 * Shows a centred panel with a localized message over the game. A pointer release anywhere on it
 * becomes a Resume command sent to the executor given to the constructor. Place, style and
 * clickable region are fixed once in the constructor, while the text is fetched again on each
 * Measure.
 */
using System.Collections.Generic;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesCommonUI.Controls;
using Cylarel.FieldGamesCommonUI.Media;
using Microsoft.Xna.Framework;

namespace Cylarel.Digger.Popups
{
    /// <summary>
    /// The popup shown when a level is completed: a click on it resumes the game, which starts the next level.
    /// </summary>
    public class NextLevel : PopupWindow
    {
        #region Fields

        private readonly TextBlock text = new TextBlock
        {
            HorizontalAlignment = FieldGamesCommonUI.Controls.HorizontalAlignment.Center,
            VerticalAlignment = FieldGamesCommonUI.Controls.VerticalAlignment.Center,
            Style = new TextBlockStyle
            {
                FontSize = 0.006,
                Background = new SolidColorBrush(new Color(0, 0, 0, 10)),
                Foreground = new SolidColorBrush(Color.White),
                Margin = new Thickness(0.02, 0.02, 0.02, 0.02)
            }
        };

        #endregion

        #region	Constructors and Destructors

        public NextLevel(ICommandExecutor game)
        {
            // The popup starts at 0.2 and is 0.6 wide, so it spans 0.2 to 0.8 and is centred
            // horizontally. Vertically 0.35 + 0.3 = 0.65 leaves 0.35 above and below.
            DesiredLocation = new Vector2(0.2f, 0.35f);
            DesiredSize = new Size(0.6, 0.3);
            Style = new PopupWindowStyle
            {
                Background = new SolidColorBrush(new Color(0, 60, 0, 220)),
                Stroke = new SolidColorBrush(Color.Gold),
                StrokeThickness = 0.006,
                ZIndex = 10
            };
            Children.Add(text);
            // The corners (0,0) to (1,1) cover the whole unit square, the same frame the
            // controller's grid regions use, so every point of the popup is clickable.
            ClickableRegions.Add(new ClickableRegion(new List<Vector2>
            {
                new Vector2(0, 0),
                new Vector2(1, 0),
                new Vector2(1, 1),
                new Vector2(0, 1)
            })
            {
                // Only the release is bound, so a press alone does nothing. The command carries
                // Resume as its parameter and is run by the game passed in.
                PointerReleasedCommand = new GameObjectCommand
                {
                    CommandParameters = TopLevelActions.Resume,
                    Executor = game
                }
            });
        }

        #endregion

        #region Methods

        public override void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            // The string is set before base.Measure, so the text block is measured with its
            // current text.
            text.Text = gamePanel.GetLocalizedString("NextLevelText");
            base.Measure(gamePanel, availableSize);
        }

        #endregion
    }
}
