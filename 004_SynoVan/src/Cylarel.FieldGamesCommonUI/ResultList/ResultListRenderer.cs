/*
 * Draws a best-results list: a header, a clear-results button, and one item control per result,
 * rebuilt from the game model in descending score order. The constructor subscribes to the model's
 * PropertyChanged and rebuilds the children whenever Results changes. The button's command routes
 * back to this object, which clears the model's results. Measure stacks the children vertically,
 * then gives all item text one common font size; Render draws the background and then each child.
 * Every method here that touches Children holds a lock on that collection, and Dispose
 * unsubscribes from the model.
 */
using System.Linq;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cylarel.FieldGamesCommonUI.ResultList
{
    public class ResultListRenderer : ControlRenderer, ICommandExecutor
    {
        /// <summary>
        /// A null model is accepted: in that case nothing is subscribed and no children are built.
        /// </summary>
        public ResultListRenderer(BaseAnimatedGameModel gameModel)
        {
            // The label is the button's first child; the Style setter reaches it as Children[0],
            // and Measure finds it as the first TextBlock.
            var clearResultsButtonText = new TextBlock() {HorizontalAlignment = Controls.HorizontalAlignment.Center, VerticalAlignment = Controls.VerticalAlignment.Center};
            clearResultsListButton.Children.Add(clearResultsButtonText);
            // The command's executor is this renderer, so activating the button lands in Execute
            // below.
            clearResultsListButton.Command = new GameObjectCommand() { Id = "ClearResultsList", Executor = this};
            clearResultsListButton.Command.CommandParameters = "ClearResultsList";
            this.gameModel = gameModel;

            if (gameModel != null)
            {
                this.gameModel.PropertyChanged += GameModel_PropertyChanged;
                ReloadResults();
            }

        }

        private void GameModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a Results change triggers a rebuild; any other model property notification is
            // ignored.
            if (e.PropertyName == "Results")
                ReloadResults();
        }

        /// <summary>
        /// Rebuilds all children under the lock: header first, then button, then items by
        /// descending score (equal scores keep model order, since OrderByDescending is stable).
        /// Each item takes the current item style if one is set, and the layout is then invalidated
        /// for a new measure pass.
        /// </summary>
        private void ReloadResults()
        {
            lock (Children)
            {
                Children.Clear();
                Children.Add(headerText);
                Children.Add(clearResultsListButton);
                foreach (var result in gameModel.Results.OrderByDescending(res => res.Score))
                {
                    var resultItem = new ResultListItemRenderer(result) { Style = Style?.ItemStyle };
                    Children.Add(resultItem);

                }
                InvalidateMeasure(false);
            }
        }

        /// <summary>
        /// Setting a non-null style pushes the header, button, button-text and item sub-styles onto
        /// the existing children. A null value only clears the base style.
        /// </summary>
        public ResultListRendererStyle Style
        {
            get { return (ResultListRendererStyle)base.Style; }
            set
            {
                base.Style = value;

                if (value != null)
                {
                    lock (Children)
                    {
                        headerText.Style = value.HeaderStyle;
                        clearResultsListButton.Style = value.ButtonStyle;
                        clearResultsListButton.Children[0].Style = value.ButtonTextStyle;
                        foreach (var item in Children)
                        {
                            if (item is ResultListItemRenderer itemControl) itemControl.Style = value.ItemStyle;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Child layout is recomputed only when the panel is a GameFieldPanel with a non-empty cell
        /// size; otherwise only the base measure and the text pass run.
        /// </summary>
        public override void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            if (gamePanel is GameFieldPanel gameField && gameField.CellSize.IsEmpty == false)
            {
                lock (Children)
                {
                    headerText.Text = gamePanel.GetLocalizedString("ResultsHeaderText");
                    TextBlock buttonTextBlock = clearResultsListButton.Children.OfType<TextBlock>().FirstOrDefault();

                    if (buttonTextBlock != null)
                    {
                        buttonTextBlock.Text = gamePanel.GetLocalizedString("ClearResultsText");
                    }

                    int index = 0;

                    // Item height is the cell height divided by twice the available height. For
                    // example, a 40-unit cell in 400 units available gives 40 / 800 = 0.05.
                    Size itemSize = new Size(
                        gameField.CellSize.Width / (2 * availableSize.Width),
                        gameField.CellSize.Height / (2 * availableSize.Height));

                    // Header, button and items are as wide as this control's desired width minus
                    // one stroke thickness.
                    double controlWidth = DesiredSize.Width - Style.StrokeThickness;
                    headerText.DesiredSize = new Size(controlWidth, Style.HeaderStyle.FontSize);
                    // The button sits below the header, separated by the header's bottom margin
                    // plus the button's own top margin.
                    clearResultsListButton.DesiredLocation =
                        new Vector2(
                            0,
                            headerText.DesiredSize.Height + (float)headerText.Style.Margin.Bottom + (float)clearResultsListButton.Style.Margin.Top);
                    clearResultsListButton.DesiredSize = new Size(controlWidth, Style.ButtonHeight);

                    Size resultItemSize = new Size(controlWidth, itemSize.Height);
                    // Items start below the button's bottom edge plus its bottom margin.
                    float firstResultOffset = (float)(
                        clearResultsListButton.DesiredLocation.Y +
                        clearResultsListButton.DesiredSize.Height +
                        clearResultsListButton.Style.Margin.Bottom);

                    foreach (var control in Children)
                    {
                        if (control is ResultListItemRenderer resultItemControl)
                        {

                            resultItemControl.DesiredSize = resultItemSize;
                            resultItemControl.Measure(gamePanel, availableSize);

                            // Items are inset by the stroke thickness and stacked at a pitch of
                            // item height plus stroke. For example, height 0.05, stroke 0.005 and
                            // offset 0.2 place the third item (index 2) at 0.2 + 2 * 0.055 = 0.31.
                            // The index counts only result items.
                            resultItemControl.DesiredLocation = new Vector2(
                                (float)Style.StrokeThickness,
                                (float)(index * (itemSize.Height + Style.StrokeThickness) + firstResultOffset));
                            index++;
                        }
                    }
                }
            }

            // The base measure always runs, after child sizes and positions have been assigned.
            base.Measure(gamePanel, availableSize);

            this.ApplyTextMeasurements(gamePanel);
        }

        /// <summary>
        /// Gives every text block in every item the smallest name font size found among the items,
        /// so all rows share one size. Does nothing while the measure is invalid or when there are
        /// no items.
        /// </summary>
        private void ApplyTextMeasurements(BaseGamePanel gameField)
        {
            lock (Children)
            {
                var resultItemsList = Children.OfType<ResultListItemRenderer>().ToList();

                if (IsMeasureValid && resultItemsList.Any())
                {
                    float absoluteFontSize = resultItemsList.Min(r => (float)r.NameTextBlock.Measurements.AbsoluteFontSize);
                    float relativeFontSize = resultItemsList.Min(r => (float)r.NameTextBlock.Measurements.RelativeFontSize);
                    foreach (var record in resultItemsList)
                    {
                        var textBlocks = record.Children.OfType<TextBlock>().ToList();
                        foreach (var textBlock in textBlocks)
                        {
                            textBlock.Measurements.AbsoluteFontSize = absoluteFontSize;
                            textBlock.Measurements.RelativeFontSize = relativeFontSize;
                            // An empty text is replaced by a fixed sample string so the
                            // measurement still has characters to size.
                            var stringToMeasure = string.IsNullOrEmpty(textBlock.Text) ? "fgwaFУШЖ" : textBlock.Text;

                            PlatformSpecificExtensions.UpdateStringMeasurements(
                                textBlock.Measurements,
                                stringToMeasure,
                                Style.ItemStyle.TextStyle.FontFamily,
                                gameField.Canvas.GetAbsoluteSize(gameField.Canvas.Size));

                            // The font size the block will use is taken from the measurements
                            // after they have been updated.
                            textBlock.FontSize = textBlock.Measurements.AbsoluteFontSize;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is drawn unless CanBeRendered is true. The background texture is created from
        /// the style on each call and disposed right after drawing; children are then drawn on top
        /// in list order.
        /// </summary>
        public override void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (CanBeRendered)
            {
                lock (Children)
                {
                    Rect controlRect = new Rect(Location, Size);

                    if (Style.Background != null)
                    {
                        using (Texture2D controlTexture = Utilities.CreateRectangleTexture(gamePanel, controlRect, StrokeThickness, Style))
                        {
                            Rect textureRect = new Rect(Vector2.Zero, new Size(controlTexture.Width, controlTexture.Height));
                            spriteBatch.Draw(controlTexture, controlRect.ToRectangle(), textureRect.ToRectangle(), Color.White);
                        }
                    }

                    foreach (var control in Children)
                    {
                        control.Render(gamePanel, spriteBatch, gameTime);
                    }
                }
            }
        }

        /// <summary>
        /// The clear command is always allowed.
        /// </summary>
        public bool CanExecute(GameObjectCommand command)
        {
            return true;
        }

        public void Execute(GameObjectCommand command)
        {
            // Any command routed here clears the model's results; the command id is not checked.
            this.gameModel.ClearResults();
        }

        /// <summary>
        /// Unsubscribes before base disposal, so the model no longer holds a handler pointing at
        /// this renderer.
        /// </summary>
        public override void Dispose()
        {
            if (this.gameModel != null)
                this.gameModel.PropertyChanged -= GameModel_PropertyChanged;
            base.Dispose();
        }

        private readonly BaseAnimatedGameModel gameModel;
        private readonly Button clearResultsListButton = new Button();
        private readonly TextBlock headerText = new TextBlock() { DesiredLocation = Vector2.Zero, HorizontalAlignment = Controls.HorizontalAlignment.Center, Text = "Best results" };
    }
}
