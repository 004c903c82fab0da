// Stand-in for the Android OS (Android.Graphics): only the members that the Digger code calls. The objects keep
// their parameters (so they can be read back) and draw nothing.
using Android.Content.Res;

namespace Android.Graphics
{
    /// <summary>An ARGB colour.</summary>
    public struct Color
    {
        /// <summary>
        /// Colours are packed and printed as hex. Gradients and bitmap shaders record what they
        /// were built with, for a Paint to hold. Bitmaps come from looking up a drawable resource's
        /// name by its id.
        /// </summary>
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        /// <summary>The colour packed as 0xAARRGGBB.</summary>
        public int ToArgb()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        public override string ToString()
        {
            return "#" + ToArgb().ToString("X8");
        }
    }

    /// <summary>A 3x3 affine matrix; here it keeps nothing, as nothing is drawn through it.</summary>
    public class Matrix
    {
        public void Reset()
        {
        }

        public bool PostScale(float sx, float sy)
        {
            return true;
        }

        public bool PostRotate(float degrees)
        {
            return true;
        }

        public bool PostRotate(float degrees, float px, float py)
        {
            return true;
        }
    }

    /// <summary>A picture; here only its resource name (no pixels are decoded).</summary>
    public class Bitmap
    {
        public Bitmap(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public static class BitmapFactory
    {
        /// <summary>The drawable resource with this id, or null when there is none.</summary>
        public static Bitmap DecodeResource(Resources resources, int id)
        {
            var name = resources.FindName(id, "drawable");
            return name == null ? null : new Bitmap(name);
        }
    }

    public class Shader
    {
        public enum TileMode
        {
            Clamp,
            Repeat,
            Mirror
        }

        public Matrix LocalMatrix { get; private set; }

        public void SetLocalMatrix(Matrix matrix)
        {
            LocalMatrix = matrix;
        }
    }

    public class LinearGradient : Shader
    {
        public LinearGradient(float x0, float y0, float x1, float y1, int[] colors, float[] positions, TileMode tile)
        {
            X0 = x0;
            Y0 = y0;
            X1 = x1;
            Y1 = y1;
            Colors = colors;
            Positions = positions;
            Tile = tile;
        }

        public float X0 { get; }
        public float Y0 { get; }
        public float X1 { get; }
        public float Y1 { get; }
        public int[] Colors { get; }
        public float[] Positions { get; }
        public TileMode Tile { get; }
    }

    public class RadialGradient : Shader
    {
        public RadialGradient(float centerX, float centerY, float radius, int[] colors, float[] stops, TileMode tileMode)
        {
            CenterX = centerX;
            CenterY = centerY;
            Radius = radius;
            Colors = colors;
            Stops = stops;
            Tile = tileMode;
        }

        public float CenterX { get; }
        public float CenterY { get; }
        public float Radius { get; }
        public int[] Colors { get; }
        public float[] Stops { get; }
        public TileMode Tile { get; }
    }

    public class BitmapShader : Shader
    {
        public BitmapShader(Bitmap bitmap, TileMode tileX, TileMode tileY)
        {
            Bitmap = bitmap;
            TileX = tileX;
            TileY = tileY;
        }

        public Bitmap Bitmap { get; }
        public TileMode TileX { get; }
        public TileMode TileY { get; }
    }

    public class Paint
    {
        public Color Color { get; set; }

        public Shader Shader { get; private set; }

        public Shader SetShader(Shader shader)
        {
            Shader = shader;
            return shader;
        }
    }
}
