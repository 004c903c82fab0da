/*
 * Converts the library's brush types into Android Shader objects for a Paint. Tile and spread
 * modes map to Shader.TileMode, and image brushes become BitmapShaders over a drawable resource.
 * Gradient brushes dispatch by concrete type to a LinearGradient or RadialGradient built from the
 * points GetGradientPoints computes for the bounding box. Stops are sorted by offset before their
 * colors and positions are passed on as matching arrays.
 */
using Android.Content;
using Android.Graphics;
using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesCommonUI.Media;
using System.Linq;

namespace Cylarel.FieldGamesCommonUI.Media
{
    public static class BrushExtensions
    {
        public static Shader.TileMode GetTileMode(this GradientBrush brush)
        {
            // Pad maps to Clamp, Reflect to Mirror and Repeat to Repeat, and any other value falls
            // back to Clamp.
            Shader.TileMode result = Shader.TileMode.Clamp;
            switch (brush.SpreadMethod)
            {
                case GradientSpreadMethod.Pad:
                    result = Shader.TileMode.Clamp;
                    break;
                case GradientSpreadMethod.Reflect:
                    result = Shader.TileMode.Mirror;
                    break;
                case GradientSpreadMethod.Repeat:
                    result = Shader.TileMode.Repeat;
                    break;
            }

            return result;
        }

        public static Shader.TileMode ToPlatform(this TileMode xnaTileMode)
        {
            // Any value not listed falls back to Clamp.
            Shader.TileMode platformTileMode = Shader.TileMode.Clamp;
            switch (xnaTileMode)
            {
                case TileMode.Clamp:
                    platformTileMode = Shader.TileMode.Clamp;
                    break;
                case TileMode.Mirror:
                    platformTileMode = Shader.TileMode.Mirror;
                    break;
                case TileMode.Repeat:
                    platformTileMode = Shader.TileMode.Repeat;
                    break;
            }

            return platformTileMode;
        }

        public static Shader ToShader(this ImageBrush brush, Context context, Rect boundingBox)
        {
            // The Bitmap string is used as a drawable resource name in the app's package and
            // resolved to its integer id.
            int id = context.Resources.GetIdentifier(brush.Bitmap, "drawable", context.PackageName);

            var bitmapShader = new BitmapShader(BitmapFactory.DecodeResource(context.Resources, id),
                brush.TileX.ToPlatform(), brush.TileY.ToPlatform());

            // Scale is applied before rotation, and PostRotate without a pivot rotates by the
            // given degrees about (0,0).
            var matrix = new Matrix();
            matrix.PostScale(brush.Transform.Scale.X, brush.Transform.Scale.Y);
            matrix.PostRotate(brush.Transform.Rotation);

            bitmapShader.SetLocalMatrix(matrix);

            return bitmapShader;
        }

        public static Shader ToShader(this GradientBrush brush, Context context, Rect boundingBox)
        {
            // Returns null for a gradient brush that is neither linear nor radial.
            Shader shader = null;
            if (brush is LinearGradientBrush linearBrush)
            {
                shader = linearBrush.ToShader(context, boundingBox);
            }
            else if (brush is RadialGradientBrush radialBrush)
            {
                shader = radialBrush.ToShader(context, boundingBox);
            }

            return shader;
        }

        public static Shader ToShader(this LinearGradientBrush brush, Context context, Rect boundingBox)
        {
            var points = brush.GetGradientPoints(boundingBox);
            var tileMode = brush.GetTileMode();

            // Colors and positions are sorted separately by the same key. OrderBy is stable, so
            // each color stays aligned with its offset. Example: stops (0.8, red) and (0.2, blue)
            // give colors [blue, red] and positions [0.2, 0.8].
            return new LinearGradient(points.StartPoint.X, points.StartPoint.Y, points.EndPoint.X, points.EndPoint.Y,
                brush.GradientStops.OrderBy(gs => gs.Offset).Select(gs => gs.Color.ToAndroidColor().ToArgb()).ToArray(),
                brush.GradientStops.OrderBy(gs => gs.Offset).Select(gs => (float) gs.Offset).ToArray(),
                tileMode);
        }

        public static Shader ToShader(this RadialGradientBrush brush, Context context, Rect boundingBox)
        {
            var points = brush.GetGradientPoints(boundingBox);
            var tileMode = brush.GetTileMode();

            // Uses the same stop ordering as the linear case, with the center and radius taken
            // from GetGradientPoints.
            return new RadialGradient(points.Center.X, points.Center.Y, points.Radius,
                brush.GradientStops.OrderBy(gs => gs.Offset).Select(gs => gs.Color.ToAndroidColor().ToArgb()).ToArray(),
                brush.GradientStops.OrderBy(gs => gs.Offset).Select(gs => (float)gs.Offset).ToArray(),
                tileMode);
        }

    }
}
