/*
 * Builds and lays out a pause or results popup that fills the middle of the screen. It has a logo
 * header, a result list, a localized "click to continue" line, and Restart and Help buttons that
 * send their commands to the top-level executor. Any pointer release on the popup area issues a
 * Resume command. PrepareAppearance picks the button row's orientation from the screen's aspect
 * ratio. Measure then uses that orientation to localize the button texts and size the buttons, and
 * copies the matching button height into the result list's style.
 */
using System.Collections.Generic;
using System.Linq;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesCommonUI.Controls;
using Cylarel.FieldGamesCommonUI.Media;
using Cylarel.FieldGamesCommonUI.ResultList;
using Microsoft.Xna.Framework;

namespace Cylarel.Digger.Popups
{
    public class GameInfoPopup : PopupWindow
    {
        #region Constants
        public const float ButtonRelativeHeightForVertical = 0.05f;
        public const float ButtonRelativeHeightForHorizontal = 0.07f;
        private const float HeaderRelativeHeight = 0.08f;
        #endregion

        #region Fields

        /// <summary>
        /// One instance is shared by both command buttons and by the result list's buttons, so a
        /// change to it affects all of them.
        /// </summary>
        private readonly ButtonStyle buttonStyle = new ButtonStyle("SkyBlueTransparent", "SkyBlueTransparentPressed")
        {
            Margin = new Thickness(0.001, 0.003, 0.001, 0.003),
            ZIndex = 2
        };

        /// <summary>
        /// Set in the constructor because it needs Style.StrokeThickness. It must be assigned
        /// before CreateCommandButton runs, or the button labels get no style.
        /// </summary>
        private readonly TextBlockStyle buttonTextStyle;

        /// <summary>
        /// No orientation is set here. PrepareAppearance sets it on each layout pass.
        /// </summary>
        private readonly StackPanelRenderer buttonsStackPanel = new StackPanelRenderer
        {
            Style = new StackPanelStyle
            {
                Background = new SolidColorBrush(Color.Green)
            },
            HorizontalAlignment = FieldGamesCommonUI.Controls.HorizontalAlignment.Center,
            VerticalAlignment = FieldGamesCommonUI.Controls.VerticalAlignment.Bottom
        };

        /// <summary>
        /// Gets its text in Measure, not at construction.
        /// </summary>
        private readonly TextBlock clickToContinue;

        private readonly StackPanelRenderer bottomStackPanel = new StackPanelRenderer
        {
            Style = new StackPanelStyle
            {
                Background = new SolidColorBrush(Color.Green),
                Orientation = Orientation.Vertical
            },
            HorizontalAlignment = FieldGamesCommonUI.Controls.HorizontalAlignment.Center,
            VerticalAlignment = FieldGamesCommonUI.Controls.VerticalAlignment.Bottom
        };

        #endregion

        #region	Constructors and Destructors

        public GameInfoPopup(BaseAnimatedGameModel gameModel, ICommandExecutor topLevelExecutor)
        {
            // These are relative units: 0.2 + 0.6 = 0.8 and 0.13 + 0.74 = 0.87, so the popup
            // leaves equal margins on both sides and is centred.
            DesiredLocation = new Vector2(0.2f, 0.13f);
            DesiredSize = new Size(0.6, 0.74);
            // Must come before any read of Style.StrokeThickness or Style.TextStyle below, because
            // the Style getter casts base.Style.
            Style = new GameInfoPopupStyle();

            var headerDescription = new GameObjectDescription("Header", -1)
            {
                Style = new GameObjectDescriptionStyle("CylarelLogo")
                {
                    TextStyle = Style.TextStyle
                },
                ImageSizeMultiplier = new Size(1, 1),
                ShiftOfTheItemsList = new Vector2(0, 0)
            };
            headerDescription.HorizontalAlignment = FieldGamesCommonUI.Controls.HorizontalAlignment.Center;

            Children.Add(headerDescription);
            // Side margins are three strokes wide and the bottom margin is one stroke. For
            // example, a stroke of 0.01 gives 0.03 at the sides and 0.01 at the bottom.
            buttonsStackPanel.Style.Margin = new Thickness(3 * Style.StrokeThickness, 0, 3 * Style.StrokeThickness, Style.StrokeThickness);
            buttonTextStyle = new TextBlockStyle
            {
                FontSize = 0.006,
                Background = new SolidColorBrush(new Color(0, 0, 0, 10)),
                Foreground = new SolidColorBrush(Color.White),
                Margin = new Thickness(3 * Style.StrokeThickness, Style.StrokeThickness, 3 * Style.StrokeThickness,
                    Style.StrokeThickness)
            };

            Children.Add(bottomStackPanel);

            // The label spans the popup width minus one stroke. It is added before the buttons
            // panel, so the vertical panel shows it above the buttons.
            bottomStackPanel.Children.Add(clickToContinue = new TextBlock
            {
                DesiredSize = new Size(DesiredSize.Width - Style.StrokeThickness, 0.045),
                HorizontalAlignment = FieldGamesCommonUI.Controls.HorizontalAlignment.Center,
                Style = new TextBlockStyle
                {
                    FontSize = 0.006,
                    Background = new SolidColorBrush(new Color(0, 0, 0, 10)),
                    Foreground = new SolidColorBrush(new Color(255, 255, 255, 200)),
                    Margin = new Thickness(3 * Style.StrokeThickness, 0, 3 * Style.StrokeThickness,
                        Style.StrokeThickness),
                    ZIndex = 1
                }
            });

            // Each button's Name is also the prefix of its localization key: Measure looks up
            // "RestartButtonText" and "HelpButtonText".
            buttonsStackPanel.Children.Add(CreateCommandButton(topLevelExecutor, MainCommands.RestartGameCommand,
                "RestartButton"));

            buttonsStackPanel.Children.Add(CreateCommandButton(topLevelExecutor, MainCommands.HelpCommand,
                "HelpButton"));

            bottomStackPanel.Children.Add(buttonsStackPanel);


            // Offset by half a stroke on each side and placed below the header. With a stroke of
            // 0.01, the list starts at (0.005, 0.085).
            ResultListRenderer = new ResultListRenderer(gameModel)
            {
                DesiredLocation = new Vector2((float)(Style.StrokeThickness / 2), (float)(HeaderRelativeHeight + Style.StrokeThickness / 2)),
                DesiredSize = new Size(DesiredSize.Width - Style.StrokeThickness, DesiredSize.Height - Style.StrokeThickness),
                Style = new ResultListRendererStyle
                {
                    ButtonHeight = 0.07,
                    HeaderStyle =
                    {
                        Foreground = Style.TextStyle.Foreground,
                        FontSize = 0.065
                    },
                    ItemStyle = {TextStyle = Style.TextStyle},
                    ButtonStyle = buttonStyle,
                    ButtonTextStyle = buttonTextStyle,
                    ZIndex = 2
                }
            };
            Children.Add(ResultListRenderer);

            // The polygon covers the full unit square, so a release anywhere on the popup resumes
            // the game.
            ClickableRegions.Add(new ClickableRegion(new List<Vector2>
            {
                new Vector2(0, 0),
                new Vector2(1, 0),
                new Vector2(1, 1),
                new Vector2(0, 1),
                    })
            {
                PointerReleasedCommand = new GameObjectCommand
                {
                    CommandParameters = TopLevelActions.Resume
                }
            }); 
        }

        #endregion

        #region Properties

        public ResultListRenderer ResultListRenderer { get; }

        /// <summary>
        /// Gives a typed view of the base style. If a style of another type were assigned through
        /// the base class, this getter would throw InvalidCastException.
        /// </summary>
        public new GameInfoPopupStyle Style
        {
            get => (GameInfoPopupStyle)base.Style;

            set => base.Style = value;
        }

        #endregion

        public override void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            // Only direct Button children are handled. A button without a TextBlock child is still
            // resized but gets no text.
            foreach (var button in buttonsStackPanel.Children.OfType<Button>())
            {
                var tb = button.Children.OfType<TextBlock>().FirstOrDefault();
                if (tb != null)
                {
                    tb.Text = gamePanel.GetLocalizedString(button.Name + "Text");                   
                }
                // The button width is the popup width minus two strokes, split in half when the
                // buttons sit side by side. For example, with width 0.6 and stroke 0.01, a
                // vertical button is 0.58 × 0.05 and a horizontal one is 0.29 × 0.07.
                button.DesiredSize = buttonsStackPanel.Style.Orientation == Orientation.Vertical ? 
                    new Size(DesiredSize.Width - 2* Style.StrokeThickness, ButtonRelativeHeightForVertical): 
                    new Size((DesiredSize.Width - 2*Style.StrokeThickness)/ 2, ButtonRelativeHeightForHorizontal);
            }
            clickToContinue.Text = gamePanel.GetLocalizedString("ClickHearToContinueText");
            // Keeps the result list's buttons the same height as the popup's own buttons for the
            // current orientation.
            ResultListRenderer.Style.ButtonHeight =
                buttonsStackPanel.Style.Orientation == Orientation.Vertical ? ButtonRelativeHeightForVertical : ButtonRelativeHeightForHorizontal;
            // Runs last so that the base layout sees the sizes and texts set above.
            base.Measure(gamePanel, availableSize);
        }

        public override void PrepareAppearance(BaseGamePanel gamePanel, Size availableSize)
        {
            base.PrepareAppearance(gamePanel, availableSize);
            // A portrait area (width < height) stacks the buttons vertically. Measure reads this
            // value, so the button sizes follow whichever orientation the last call here chose.
            buttonsStackPanel.Style.Orientation = availableSize.Width < availableSize.Height ? Orientation.Vertical : Orientation.Horizontal;
        }

        /// <summary>
        /// Builds a button that runs the given command through the top-level executor. Its
        /// TextBlock starts empty and is filled in Measure.
        /// </summary>
        private Button CreateCommandButton(ICommandExecutor topLevelExecutor, GameObjectCommand command,
            string buttonName)
        {
            var button = new Button
            {
                Command = command,
                Name = buttonName,
                Style = buttonStyle,

                    TopLevelCommandsExecutor = topLevelExecutor
            };
            button.Children.Add(new TextBlock
            {
                HorizontalAlignment = FieldGamesCommonUI.Controls.HorizontalAlignment.Center,
                Style = buttonTextStyle,
                VerticalAlignment = FieldGamesCommonUI.Controls.VerticalAlignment.Center
            });
            return button;
        }
    }
}
