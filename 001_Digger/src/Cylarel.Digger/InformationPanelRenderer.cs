/*
 * Builds the docked status panel that shows a localized level label, the current level number and
 * one digger image per available player object. It listens to the game model and rebuilds the
 * stack panel's children when the level or that count changes. Measure sizes the children from the
 * panel's size and orientation and lets the base measure run. It then gives both text blocks the
 * smaller of their two font sizes so they match. PrepareAppearance moves the dock to suit the
 * shape of the available area.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI;
using Cylarel.Digger.Engine;
using Cylarel.FieldGamesCommonUI.Controls;
using Cylarel.FieldGamesCommonUI.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dock = Cylarel.FieldGamesCommonUI.Controls.Dock;
using HorizontalAlignment = Cylarel.FieldGamesCommonUI.Controls.HorizontalAlignment;
using Image = Cylarel.FieldGamesCommonUI.Controls.Image;
using Orientation = Cylarel.FieldGamesCommonUI.Controls.Orientation;
using VerticalAlignment = Cylarel.FieldGamesCommonUI.Controls.VerticalAlignment;

namespace Cylarel.Digger
{
	public class InformationPanelRenderer : DockedPanelRenderer
	{
		/// <summary>
		/// This holds the two text blocks first and then the digger images, and UpdateContent
		/// rebuilds it in that order.
		/// </summary>
		private readonly StackPanelRenderer stackPanel;
		private readonly TextBlock levelLabelTextBlock;
		private readonly TextBlock levelNumberTextBlock;
		private readonly GameFieldModel gameModel;

		public InformationPanelRenderer(GameFieldModel gameModel)
		{
			stackPanel = new StackPanelRenderer
			{
				Style = new StackPanelStyle()
				{
					Background = new SolidColorBrush(Color.Green)
				},
				HorizontalAlignment = FieldGamesCommonUI.Controls.HorizontalAlignment.Right,
				VerticalAlignment = FieldGamesCommonUI.Controls.VerticalAlignment.Bottom
			};
			this.gameModel = gameModel;

			Style = new DockedPanelStyle
			{
				Dock = Dock.Bottom,
				StrokeThickness = 0.01
			};

			Children.Add(stackPanel);

			levelLabelTextBlock = new TextBlock
			{
				HorizontalAlignment = FieldGamesCommonUI.Controls.HorizontalAlignment.Center,
				VerticalAlignment = FieldGamesCommonUI.Controls.VerticalAlignment.Center,
				Style = new TextBlockStyle
				{
					FontSize = 0.006,
					Background = new SolidColorBrush(new Color(0, 0, 0, 10)),
					Foreground = new SolidColorBrush(Color.White),
					ZIndex = 1
				}
			};

			stackPanel.Children.Add(levelLabelTextBlock);

			levelNumberTextBlock = new TextBlock
			{
				HorizontalAlignment = FieldGamesCommonUI.Controls.HorizontalAlignment.Center,
				VerticalAlignment = FieldGamesCommonUI.Controls.VerticalAlignment.Center,
				Style = new TextBlockStyle
				{
					FontSize = 0.006,
					Background = new SolidColorBrush(new Color(0, 0, 0, 10)),
					Foreground = new SolidColorBrush(Color.White),
					ZIndex = 1
				}
			};

			stackPanel.Children.Add(levelNumberTextBlock);

			// With no model the panel is never subscribed or filled, and Dispose also skips the
			// unsubscribe.
			if (this.gameModel != null)
			{
				this.gameModel.PropertyChanged += GameModel_PropertyChanged;
				UpdateContent();
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			
			if (gameModel != null)
			{
				// Detaching the handler stops the model's event from keeping this panel reachable.
				gameModel.PropertyChanged -= GameModel_PropertyChanged;
			}
		}

		public override Size GetSizeInCells()
		{
			// Any orientation that is not horizontal asks for 1.6 cells of width, while a
			// horizontal one asks for 1.6 cells of height, and the other side is given as zero.
			if (Style.Orientation != Orientation.Horizontal)
			{
				return new Size(1.6, 0.0);
			}

			return new Size(0.0, 1.6);
		}

		public override void Measure(BaseGamePanel gamePanel, Size availableSize)
		{
			if (gamePanel is GameFieldPanel gameFieldPanel)
			{
				// Sizes are only set once the field has a cell size; before that, the base measure
				// runs with the previous values.
				if (!gameFieldPanel.CellSize.IsEmpty)
				{
					levelLabelTextBlock.Text = gamePanel.GetLocalizedString("LevelText");
					// In a horizontal panel of width 1.0 and stroke 0.01, the label gets 0.99 / 5
					// = 0.198 and the number gets 0.99 / 8 = 0.12375, both at full height.
					levelLabelTextBlock.DesiredSize = Style.Orientation == Orientation.Vertical
						? new Size(DesiredSize.Width - Style.StrokeThickness, 0.045)
						: new Size((DesiredSize.Width - Style.StrokeThickness) / 5.0, DesiredSize.Height);

					levelNumberTextBlock.Text = gameModel.Level.Id.ToString();
					levelNumberTextBlock.DesiredSize = Style.Orientation == Orientation.Vertical
						? new Size(DesiredSize.Width - Style.StrokeThickness, 0.045)
						: new Size((DesiredSize.Width - Style.StrokeThickness) / 8.0, DesiredSize.Height);
					levelNumberTextBlock.Style.Margin = Style.Orientation != Orientation.Vertical
						? new Thickness(Style.StrokeThickness, 0, Style.StrokeThickness, 0)
						: new Thickness();

					foreach (Image toDraw in stackPanel.Children.OfType<Image>())
					{
						// Each digger image is 1.4 cells on each side, less the stroke.
						toDraw.DesiredSize = new Size(gameFieldPanel.RelativeCellSize.Width * 1.4 - Style.StrokeThickness, gameFieldPanel.RelativeCellSize.Height * 1.4 - Style.StrokeThickness);
					}
				}
			}

			base.Measure(gamePanel, availableSize);
			// This runs after base.Measure, whose result it checks through IsMeasureValid before
			// reading each block's measurements.
			ApplyTextMeasurements(gamePanel);
		}

		public override void PrepareAppearance(BaseGamePanel gamePanel, Size availableSize)
		{
			base.PrepareAppearance(gamePanel, availableSize);

			// A portrait area, narrower than it is tall, docks a top or bottom panel at Bottom and
			// a side panel at Right, while a landscape area uses Top and Left.
			Style.Dock = availableSize.Width < availableSize.Height
				? Style.Dock == Dock.Top || Style.Dock == Dock.Bottom ? Dock.Bottom : Dock.Right
				: Style.Dock == Dock.Top || Style.Dock == Dock.Bottom ? Dock.Top : Dock.Left;

			stackPanel.Style.Orientation = Style.Orientation;
		}

		private void ApplyTextMeasurements(BaseGamePanel gamePanel)
		{
			// Locks the panel's child list while both blocks' sizes are changed and measured
			// again.
			lock (Children)
			{
				if (IsMeasureValid)
				{
					float smallestAbsoluteTextSize = (float)Math.Min(levelLabelTextBlock.Measurements.AbsoluteFontSize, levelNumberTextBlock.Measurements.AbsoluteFontSize);
					float smallestRelativeTextSize = (float)Math.Min(levelLabelTextBlock.Measurements.RelativeFontSize, levelNumberTextBlock.Measurements.RelativeFontSize);
					levelLabelTextBlock.Measurements.AbsoluteFontSize = smallestAbsoluteTextSize;
					levelNumberTextBlock.Measurements.AbsoluteFontSize = smallestAbsoluteTextSize;
					levelLabelTextBlock.Measurements.RelativeFontSize = smallestRelativeTextSize;
					levelNumberTextBlock.Measurements.RelativeFontSize = smallestRelativeTextSize;

					levelLabelTextBlock.UpdateStringMeasurements(gamePanel);
					levelNumberTextBlock.UpdateStringMeasurements(gamePanel);
				}
			}
		}

		private void GameModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Other property changes are ignored.
			if (string.Equals(e.PropertyName, nameof(GameFieldModel.Level)) ||
				string.Equals(e.PropertyName, nameof(GameFieldModel.AvailablePlayerObjects)))
			{
				UpdateContent();
			}
		}

		private void UpdateContent()
		{
			// Clearing and re-adding keeps the two text blocks first, and a count of zero or less
			// adds no images.
			stackPanel.Children.Clear();
			stackPanel.Children.Add(levelLabelTextBlock);
			stackPanel.Children.Add(levelNumberTextBlock);

			for (int i = 0; i < gameModel.AvailablePlayerObjects; i++)
			{
				stackPanel.Children.Add(new Image()
				{
					Texture = GameResources.DiggerTexture,
					HorizontalAlignment = FieldGamesCommonUI.Controls.HorizontalAlignment.Center,
					VerticalAlignment = FieldGamesCommonUI.Controls.VerticalAlignment.Center
				});
			}

			// Marks the layout for measuring again so the new children get sized.
			InvalidateMeasure(false);
		}
	}
}
