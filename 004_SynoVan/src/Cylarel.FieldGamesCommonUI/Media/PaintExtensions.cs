/*
 * Configures an Android Paint from a library Brush. Gradients with two or more stops and image
 * brushes become shaders, while a one-stop gradient or a solid brush sets a plain color.
 */
using Android.Content;
using Android.Graphics;
using Android.Media;
using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesCommonUI.Media;

namespace Cylarel.FieldGamesCommonUI.Media
{
    public static class PaintExtensions
    {
        public static void SetBrush(this Paint paint, Context context, Brush brush, Rect boundingBox)
        {
            // The shader is cleared first so that a previous brush's shader does not stay on the
            // paint. A null brush gets only this reset, and the paint's color is kept.
            paint.SetShader(null);

            if (brush != null)
            {
                if (brush is GradientBrush gBrush)
                {
                    // A gradient needs at least two stops to become a shader. With one stop its
                    // color is used, and with none the paint keeps its current color.
                    if (gBrush.GradientStops.Count > 1)
                    {
                        var shader = gBrush.ToShader(context, boundingBox);
                        // For a non-identity transform, the shader's local matrix is replaced by a
                        // rotation about the transform origin only. When the rotation is zero, the
                        // matrix stays identity.
                        if (!brush.Transform.IsIdentity)
                        {
                            Matrix matrix = new Matrix();
                            matrix.Reset();

                            if (!FieldGamesBaseModel.ViewModelBase.AreEquals(brush.Transform.Rotation, 0))
                            {
                                matrix.PostRotate(brush.Transform.Rotation, brush.Transform.Origin.X,
                                    brush.Transform.Origin.Y);
                            }

                            shader.SetLocalMatrix(matrix);
                        }

                        paint.SetShader(shader);
                    }
                    else if (gBrush.GradientStops.Count > 0)
                    {
                        paint.Color = gBrush.GradientStops[0].Color.ToAndroidColor();
                    }
                }
                else if (brush is ImageBrush iBrush)
                {
                    var shader = iBrush.ToShader(context, boundingBox);
                    paint.SetShader(shader);
                }
                else if (brush is SolidColorBrush solidColorBrush)
                {
                    paint.Color = solidColorBrush.Color.ToAndroidColor();
                }
            }
        }
    }
}
