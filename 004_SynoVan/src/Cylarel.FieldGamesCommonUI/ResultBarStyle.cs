/*
 * Holds the result bar's appearance: the header text style, the bar's rectangle style, asset names
 * per bar state and the textures loaded for them. LoadResources loads each named asset through the
 * panel's content manager into StateImages. DisposeImages disposes only textures that have no
 * asset name, meaning those placed in StateImages directly; the content manager keeps ownership of
 * the loaded ones.
 */
using System.Collections.Generic;
using Android.OS;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI.Controls;
using Cylarel.FieldGamesCommonUI.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI
{
    public class ResultBarStyle : DockedPanelStyle
    {
        public const double HeaderBaseFontSize = .006;
        private double resultBarRelativeEmptySpace = 0.06;
        public TextBlockStyle HeaderStyle { get; set; } = new() { FontSize = HeaderBaseFontSize, Foreground = new SolidColorBrush(Color.Red) };

        public RectangleStyle RectangleStyle { get; set; } = new()
                                                             {
                                                                 Background = new SolidColorBrush(Color.Red),
                                                                 RadiusX = 20,
                                                                 RadiusY = 20
                                                             };

        public Dictionary<ResultBarState, string> StateImageNames { get; } = new();
        public Dictionary<ResultBarState, Texture2D> StateImages { get; } = new();

        /// <summary>
        /// Example: with StrokeThickness 0.02 the shift is 0.06 + 0.01 = 0.07.
        /// </summary>
        public double ContentShift => resultBarRelativeEmptySpace + StrokeThickness / 2;

        public override void Dispose()
        {
            base.Dispose();
            DisposeImages();
        }

        public void DisposeImages()
        {
            foreach (var pair in StateImages)
            {
                if (!StateImageNames.TryGetValue(pair.Key, out _))
                {
                    pair.Value.Dispose();
                }
            }

            IsResourcesLoaded = false;
        }

        public override void LoadResources(BaseGamePanel gameField)
        {
            foreach (var pair in StateImageNames)
            {
                // A texture already stored under the same state is replaced without being
                // disposed.
                StateImages[pair.Key] = gameField.Content.Load<Texture2D>(pair.Value);
            }

            IsResourcesLoaded = true;
        }
    }
}
