/*
 * Tests the SynoVan library in two groups. Geometry and brush checks run on any thread and use
 * plain values. Drawing checks create MonoGame textures and read their pixels back. All MonoGame
 * work goes through GraphicsThread.Run, which queues an action onto one background thread, waits
 * up to two minutes, and rethrows any failure on the caller's thread. GraphicsFixture creates the
 * game, the device, the content folder and a FreeGamePanel once on that thread and shares them
 * across the drawing checks. Draw and Render create or draw a texture there and copy its pixels
 * out. AssertColor then compares them channel by channel with a tolerance of 3.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using Cylarel;
using Cylarel.Digger.Engine;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesCommonUI.Controls;
using Cylarel.FieldGamesCommonUI.Drawing;
using Cylarel.FieldGamesCommonUI.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using Paint = Android.Graphics.Paint;
using Shader = Android.Graphics.Shader;

namespace Digger.Tests
{
    /// <summary>
    /// Geometry of the SynoVan library: hit tests of clickable regions, polygon checks, arc boxes.
    /// </summary>
    public class SynoVanGeometryTests
    {
        [Fact]
        public void ClickInsideConvexAndNonConvexRegionsHitsThemAndOutsideMisses()
        {
            // The region's unit coordinates are scaled onto the owner's rectangle, so this square
            // covers x 100 to 300 and y 50 to 150. The point (99, 100) lies one pixel left of it.
            var square = CreateRegion(new Rect(100, 50, 200, 100), 0, 0, 1, 0, 1, 1, 0, 1);
            Assert.True(square.Contains(new Vector2(150, 120)));
            Assert.True(square.Contains(new Vector2(290, 60)));
            Assert.False(square.Contains(new Vector2(99, 100)));

            // An L: its notch lies inside the bounding box but outside the region.
            var shapeL = CreateRegion(new Rect(0, 0, 100, 100), 0, 0, 1, 0, 1, 0.5f, 0.5f, 0.5f, 0.5f, 1, 0, 1);
            Assert.True(shapeL.Contains(new Vector2(25, 90)));
            Assert.True(shapeL.Contains(new Vector2(90, 25)));
            Assert.False(shapeL.Contains(new Vector2(75, 75)));

            // The same square given as a closed ring (last point = first) is triangulated as a polygon.
            var ring = CreateRegion(new Rect(0, 0, 10, 10), 0, 0, 1, 0, 1, 1, 0, 1, 0, 0);
            Assert.True(ring.Contains(new Vector2(9, 9)));

            // The L with its points in the other order is cut into the same triangles.
            ClickableRegion reversedL = null;
            // Triangulation runs on a task with a ten-second limit, so a triangulation that never
            // ends fails here instead of hanging the run.
            Assert.True(System.Threading.Tasks.Task.Run(() => reversedL = CreateRegion(new Rect(0, 0, 100, 100), 0, 1, 0.5f, 1, 0.5f, 0.5f, 1, 0.5f, 1, 0, 0, 0))
                                                     .Wait(TimeSpan.FromSeconds(10)), "the triangulation ends");
            Assert.True(reversedL.Contains(new Vector2(25, 90)));
            Assert.False(reversedL.Contains(new Vector2(75, 75)));
        }

        [Fact]
        public void PolygonMathTellsSimpleAndConvexPolygonsAndPointsTheirDistance()
        {
            // A comb keeps many edges on the sweep line at once; a closed ring repeats its first point.
            Assert.True(PolygonMath.IsSimplePolygon(Polygon(0, 0, 5, 0, 5, 3, 4, 3, 4, 1, 3, 1, 3, 3, 2, 3, 2, 1, 1, 1, 1, 3, 0, 3)));
            Assert.True(PolygonMath.IsSimplePolygon(Polygon(0, 0, 1, 0, 1, 1, 0, 1, 0, 0)));

            // A bow tie: the edges (0,0)-(1,1) and (1,0)-(0,1) cross in the middle.
            Assert.False(PolygonMath.IsSimplePolygon(Polygon(0, 0, 1, 1, 1, 0, 0, 1)));
            // Two loops touching at one vertex, and a vertical edge crossing a horizontal one.
            Assert.False(PolygonMath.IsSimplePolygon(Polygon(0, 0, 2, 0, 1, 1, 2, 2, 0, 2, 1, 1)));
            Assert.False(PolygonMath.IsSimplePolygon(Polygon(0, 0, 2, 0, 2, 2, 1, 2, 1, -1, 0, -1)));
            // A point given twice in a row leaves an edge of no length, and the polygon simple.
            Assert.True(PolygonMath.IsSimplePolygon(Polygon(0, 0, 1, 0, 1, 0, 1, 1, 0, 1)));

            // A unit square given counter-clockwise with no repeated point.
            Assert.True(PolygonMath.IsConvexPolygon(Polygon(0, 0, 1, 0, 1, 1, 0, 1)));
            // A dart whose only inward corner is its first point.
            Assert.False(PolygonMath.IsConvexPolygon(Polygon(0.5f, 0.5f, 1, 0, 1, 1, 0, 1, 0, 0)));

            // A segment whose ends coincide measures the distance to that single point: sqrt(3² +
            // 4²) = 5.
            Assert.Equal(5, new Vector2(3, 4).DistanceToLineSegment(Vector2.Zero, Vector2.Zero), 5);
        }

        [Fact]
        public void ArcToGivesTheBoxOfTheArcThatIsDrawn()
        {
            var start = Vector2.Zero;
            // A half circle of radius 1 from the origin to (2, 0). Clockwise it bulges to y = -1,
            // and counter-clockwise to y = +1.
            AssertRect(new Rect(0, -1, 2, 1), new ArcTo(new Size(1, 1), false, SweepDirection.Clockwise, new Vector2(2, 0)).GetBoundingBox(start));
            AssertRect(new Rect(0, 0, 2, 1), new ArcTo(new Size(1, 1), false, SweepDirection.Counterclockwise, new Vector2(2, 0)).GetBoundingBox(start));
            // The large arc to (1, 1) is three quarters of the circle around (1, 0), so its box
            // runs from x 0 to 2 and y -1 to 1.
            AssertRect(new Rect(0, -1, 2, 2), new ArcTo(new Size(1, 1), true, SweepDirection.Clockwise, new Vector2(1, 1)).GetBoundingBox(start));

            // Too small a radius grows until the arc reaches the end point.
            AssertRect(new Rect(0, -2, 4, 2), new ArcTo(new Size(0.5, 0.5), false, SweepDirection.Clockwise, new Vector2(4, 0)).GetBoundingBox(start));

            // A rotated ellipse (reference values sampled along the arc).
            var rotated = new ArcTo(new Size(2, 1), true, SweepDirection.Counterclockwise, new Vector2(3, 1)) { RotationAngle = Math.PI / 6 };
            AssertRect(new Rect(-0.197f, 0, 3.6056f, 2.4689f), rotated.GetBoundingBox(start));
        }

        [Fact]
        public void BoundingBoxBuildersStartAtTheFirstItemAndGrowToHoldTheOthers()
        {
            var drawingBuilder = new Cylarel.FieldGamesCommonUI.Drawing.BoundingBoxBuilder();
            drawingBuilder.Add(new Vector2(5, 5));
            drawingBuilder.Add(new Rect(7, 1, 2, 2));
            drawingBuilder.Add(new[] { new Vector2(6, 8) });
            // The point (5, 5), the rectangle 7-9 by 1-3 and the point (6, 8) together span x 5 to
            // 9 and y 1 to 8.
            Assert.Equal(new Rect(5, 1, 4, 7), drawingBuilder.BoundingBox);

            var controlsBuilder = new Cylarel.FieldGamesCommonUI.Controls.BoundingBoxBuilder();
            controlsBuilder.Add(new Rect(7, 1, 2, 2));
            controlsBuilder.Add(new Vector2(5, 5));
            // Here the rectangle comes first and the point extends it, giving x 5 to 9 and y 1 to
            // 5.
            Assert.Equal(new Rect(5, 1, 4, 4), controlsBuilder.BoundingBox);
        }

        [Fact]
        public void ColourStringsAreReadAsHexOrByName()
        {
            var converter = new Cylarel.FieldGamesCommonUI.Converters.StringToColorConverter();
            // An eight-digit code puts alpha first, then red, green and blue.
            Assert.Equal(new Color(0x11, 0x22, 0x33, 0x80), converter.ConvertFrom("#80112233"));
            Assert.Equal(new Color(0x11, 0x22, 0x33, 0xFF), converter.ConvertFrom("#112233"));
            // In the three-digit form each digit is doubled, so F, 8 and 0 become FF, 88 and 00.
            // The alpha is FF.
            Assert.Equal(new Color(0xFF, 0x88, 0x00, 0xFF), converter.ConvertFrom("#F80"));
            // Names are matched case-insensitively against the XNA colour names.
            Assert.Equal(Color.LightGray, converter.ConvertFrom("lightgray"));
            // A digit count with no defined form raises FormatException.
            Assert.Throws<FormatException>(() => converter.ConvertFrom("#12345"));
        }

        [Fact]
        public void SetBrushGivesAPaintTheSolidColourOrAGradientShaderWithSortedStops()
        {
            var paint = new Paint();
            var box = new Rect(10, 20, 100, 50);

            // A solid brush sets the paint's colour and clears any shader.
            paint.SetBrush(null, new SolidColorBrush(new Color(10, 20, 30, 40)), box);
            Assert.Equal(new Android.Graphics.Color(10, 20, 30, 40).ToArgb(), paint.Color.ToArgb());
            Assert.Null(paint.Shader);

            var linear = new LinearGradientBrush
            {
                StartPoint = new Vector2(0, 0),
                EndPoint = new Vector2(1, 0),
                SpreadMethod = GradientSpreadMethod.Reflect,
                GradientStops = { Stop(1, Color.Blue), Stop(0, Color.Red), Stop(0.5, Color.Lime) }
            };
            paint.SetBrush(null, linear, box);
            var shader = Assert.IsType<Android.Graphics.LinearGradient>(paint.Shader);
            Assert.Equal(new[] { 0f, 0.5f, 1f }, shader.Positions);
            Assert.Equal(new[] { Argb(Color.Red), Argb(Color.Lime), Argb(Color.Blue) }, shader.Colors);
            // Relative start and end points map onto the box: (0, 0) becomes (10, 20), and (1, 0)
            // becomes (10 + 100, 20) = (110, 20).
            Assert.Equal(new[] { 10f, 20f, 110f, 20f }, new[] { shader.X0, shader.Y0, shader.X1, shader.Y1 });
            // A Reflect spread is expected to become Android's Mirror tile mode.
            Assert.Equal(Shader.TileMode.Mirror, shader.Tile);

            // A radial gradient's radius is the smaller of its radii, in the box's pixels.
            var radial = new RadialGradientBrush { GradientStops = { Stop(1, Color.Blue), Stop(0, Color.Red) } };
            paint.SetBrush(null, radial, box);
            var radialShader = Assert.IsType<Android.Graphics.RadialGradient>(paint.Shader);
            // The expected centre (60, 45) is the middle of the box. The radius 25 is half of the
            // 50-pixel height, which is smaller than half of the 100-pixel width.
            Assert.Equal(new[] { 60f, 45f, 25f }, new[] { radialShader.CenterX, radialShader.CenterY, radialShader.Radius });
        }

        private static int Argb(Color color)
        {
            // Converts through the library's Android colour so that shader colour integers can be
            // compared directly.
            return color.ToAndroidColor().ToArgb();
        }

        /// <summary>
        /// Compares each side of two rectangles to three decimal places.
        /// </summary>
        private static void AssertRect(Rect expected, Rect actual)
        {
            Assert.Equal(expected.X, actual.X, 3);
            Assert.Equal(expected.Y, actual.Y, 3);
            Assert.Equal(expected.Width, actual.Width, 3);
            Assert.Equal(expected.Height, actual.Height, 3);
        }

        private static ClickableRegion CreateRegion(Rect owner, params float[] coordinates)
        {
            // The region keeps its points relative to its owner. UpdateClickableRegions converts
            // them into the owner's pixel rectangle before any hit test.
            var region = new ClickableRegion(Polygon(coordinates));
            var renderer = new RectangleRenderer { Location = owner.Location, Size = owner.Size };
            renderer.ClickableRegions.Add(region);
            renderer.UpdateClickableRegions();
            return region;
        }

        private static List<Vector2> Polygon(params float[] coordinates)
        {
            // Takes the coordinates in x, y pairs. With an odd count, integer division drops the
            // last value.
            return Enumerable.Range(0, coordinates.Length / 2)
                             .Select(i => new Vector2(coordinates[2 * i], coordinates[2 * i + 1])).ToList();
        }

        internal static GradientStop Stop(double offset, Color color)
        {
            return new GradientStop { Offset = offset, Color = color };
        }
    }

    /// <summary>
    /// The one thread of the test run that makes MonoGame calls: MonoGame takes the first thread that uses it for
    /// its UI thread and refuses graphics calls from any other.
    /// </summary>
    public static class GraphicsThread
    {
        /// <summary>
        /// The queue of actions waiting for the graphics thread. Callers add to it from any thread.
        /// </summary>
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        /// <summary>
        /// The static constructor starts one background thread that runs queued actions forever, in
        /// the order they were added. Being a background thread, it does not keep the process
        /// alive.
        /// </summary>
        static GraphicsThread()
        {
            new Thread(() =>
            {
                foreach (var action in Work.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Runs the action on the thread and waits for it.
        /// </summary>
        public static void Run(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                // The error is caught inside the queued action, and the event is set in finally,
                // so the caller wakes even when the action throws.
                Work.Add(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                // A wait with a limit turns a stuck graphics call into a TimeoutException instead
                // of a run that never ends.
                if (!done.Wait(TimeSpan.FromMinutes(2)))
                {
                    throw new TimeoutException("The graphics thread did not finish its work in two minutes.");
                }
            }

            if (error != null)
            {
                // ExceptionDispatchInfo rethrows the original exception with its stack trace, so
                // assertion failures raised on the graphics thread report as if they were thrown
                // here.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }
    }

    /// <summary>
    /// A MonoGame graphics device (in a window under Xvfb) on a thread of its own, as MonoGame wants all
    /// graphics calls on the thread that made the device, and a game panel that draws with it.
    /// </summary>
    public sealed class GraphicsFixture : IDisposable
    {
        /// <summary>
        /// The MonoGame game that owns the graphics device. It is created and disposed on the
        /// graphics thread.
        /// </summary>
        private Game game;

        public GraphicsFixture()
        {
            // Everything is built on the graphics thread, because every later graphics call must
            // come from the thread that created the device.
            Run(() =>
            {
                game = new Game();
                var graphics = new GraphicsDeviceManager(game);
                ((IGraphicsDeviceManager)graphics).CreateDevice();
                game.Content.RootDirectory = FindContentFolder();
                Panel = new FreeGamePanel { Graphics = graphics, Content = game.Content };
                // The font is loaded once here, before any text is measured or drawn.
                PlatformSpecificExtensions.LoadFont(game.Content);
            });
        }

        public FreeGamePanel Panel { get; private set; }

        public void Dispose()
        {
            // Disposes the game and its device on the thread that created them.
            Run(() => game.Dispose());
        }

        /// <summary>
        /// Runs the action on the graphics thread and waits for it.
        /// </summary>
        public void Run(Action action) => GraphicsThread.Run(action);

        /// <summary>
        /// How many graphics resources of the device are not disposed (MonoGame's own list of them); the garbage
        /// collector finalizes those that nothing holds, so a test settles it first.
        /// </summary>
        public static int LiveResources(GraphicsDevice device)
        {
            // Reads the device's private resource list through reflection, so the count depends on
            // that field's name.
            var resources = (System.Collections.IList)typeof(GraphicsDevice)
                .GetField("_resources", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(device);
            return resources.Count;
        }

        private static string FindContentFolder()
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            // Same upward search as the core tests, but it stops at a folder whose project folder
            // actually contains Content.
            while (!Directory.Exists(Path.Combine(folder.FullName, "001_Digger", "Content")))
            {
                folder = folder.Parent;
            }

            return Path.Combine(folder.FullName, "001_Digger", "Content");
        }
    }

    /// <summary>
    /// Shapes and texts that the SynoVan library draws into textures (run under xvfb-run). In the "Graphics"
    /// collection, so that no other test making a MonoGame game runs at the same time.
    /// </summary>
    [Collection("Graphics")]
    public class SynoVanDrawingTests : IClassFixture<GraphicsFixture>
    {
        private readonly GraphicsFixture graphics;

        public SynoVanDrawingTests(GraphicsFixture graphics)
        {
            this.graphics = graphics;
        }

        [Fact]
        public void RoundedCornersAreCutOutAndTheStrokeFollowsThem()
        {
            // A 100 x 50 rectangle with corner radii of 20 across and 10 down and a 2-pixel
            // stroke. Pixel indexes are width * row + column.
            var style = new RectangleStyle
            {
                RadiusX = 20,
                RadiusY = 10,
                Background = new SolidColorBrush(Color.White),
                Stroke = new SolidColorBrush(Color.Black)
            };

            var rectangle = Draw(() => Utilities.CreateRectangleTexture(graphics.Panel, new Rect(0, 0, 100, 50), 2, style), out var width, out _);
            // Pixel (1, 1) lies in the cut-away corner. Pixel (0, 10) is the left stroke where the
            // straight edge starts, 10 rows down. Pixel (10, 5) is inside both the curve and the
            // stroke.
            AssertColor(Color.Transparent, rectangle[width * 1 + 1]);
            AssertColor(Color.Black, rectangle[width * 10 + 0]);
            AssertColor(Color.White, rectangle[width * 5 + 10]);
            AssertColor(Color.White, rectangle[width * 25 + 50]);

            var ellipse = Draw(() => Utilities.CreateEllipseTexture(graphics.Panel, new Rect(0, 0, 100, 50), 2, style), out width, out _);
            // Pixel (8, 4) is outside the ellipse's curve. The top middle and left middle are on
            // its stroke, and the centre is fill.
            AssertColor(Color.Transparent, ellipse[width * 4 + 8]);
            AssertColor(Color.Black, ellipse[width * 0 + 50]);
            AssertColor(Color.Black, ellipse[width * 25 + 0]);
            AssertColor(Color.White, ellipse[width * 25 + 50]);
        }

        [Fact]
        public void GradientPadsReflectsOrRepeatsBeyondItsEndAndRadialOnesRunToTheirRadius()
        {
            // The gradient spans the first quarter; pixel 29 lies at 1.18 of it.
            Color At(GradientSpreadMethod spread, int x)
            {
                var brush = new LinearGradientBrush
                {
                    StartPoint = new Vector2(0, 0),
                    EndPoint = new Vector2(0.25f, 0),
                    SpreadMethod = spread,
                    GradientStops = { SynoVanGeometryTests.Stop(0, Color.Red), SynoVanGeometryTests.Stop(1, Color.Blue) }
                };
                // A 100 x 4 strip is drawn, and the returned index is a column of the first row.
                var pixels = Draw(() => Utilities.CreateRectangleTexture(graphics.Panel, new Rect(0, 0, 100, 4), 0, new RectangleStyle { Background = brush }), out _, out _);
                return pixels[x];
            }

            // Pad holds the end colour. Repeat restarts at 0.18, giving about 0.18 * 255 ≈ 46 blue
            // and 209 red. Reflect mirrors back to 0.82, which swaps those values.
            AssertColor(Color.Blue, At(GradientSpreadMethod.Pad, 29));
            AssertColor(new Color(209, 0, 46), At(GradientSpreadMethod.Repeat, 29));
            AssertColor(new Color(46, 0, 209), At(GradientSpreadMethod.Reflect, 29));

            var radial = new RadialGradientBrush { GradientStops = { SynoVanGeometryTests.Stop(0, Color.Red), SynoVanGeometryTests.Stop(1, Color.Blue) } };
            var circle = Draw(() => Utilities.CreateEllipseTexture(graphics.Panel, new Rect(0, 0, 100, 100), 0, new RectangleStyle { Background = radial }), out var width, out _);
            // At the centre the gradient has barely begun. Half a radius out, at (75, 50), it is
            // about halfway between red and blue. The corner (0, 0) lies outside the circle and
            // stays transparent.
            AssertColor(new Color(250, 0, 5), circle[width * 50 + 50]);
            AssertColor(new Color(125, 0, 130), circle[width * 50 + 75]);
            AssertColor(Color.Transparent, circle[0]);
        }

        [Fact]
        public void BrushRotationTurnsTheGradientAroundItsOrigin()
        {
            var brush = new LinearGradientBrush
            {
                StartPoint = new Vector2(0, 0),
                EndPoint = new Vector2(1, 0),
                GradientStops = { SynoVanGeometryTests.Stop(0, Color.Red), SynoVanGeometryTests.Stop(1, Color.Blue) },
                Transform = new Transformation { Rotation = 90, Origin = new Vector2(50, 50), Scale = Vector2.One }
            };

            // Turned clockwise by a quarter, the gradient runs from the top down.
            var pixels = Draw(() => Utilities.CreateRectangleTexture(graphics.Panel, new Rect(0, 0, 100, 100), 0, new RectangleStyle { Background = brush }), out var width, out _);
            // After the quarter turn, the colour is constant along a row, so pixels at columns 20
            // and 80 of row 5 match. Red then sits at the top and blue at the bottom.
            AssertColor(pixels[width * 5 + 20], pixels[width * 5 + 80]);
            Assert.True(pixels[width * 5 + 50].R > 200 && pixels[width * 95 + 50].B > 200);
        }

        [Fact]
        public void AResultBarWithAMaxOfZeroIsEmptyForAScoreOfZeroAndFullForAScoreAboveIt()
        {
            // Only layout is exercised here, so no graphics-thread call is needed.
            var panel = new GameFieldPanel { Model = new GameFieldModel(new GameSettings()) };
            var model = new ResultBarModel();
            var bar = new ResultBarRenderer { Style = new DefaultResultBarStyle { Dock = Dock.Right }, Model = model };
            panel.DockedPanels.Add(bar);
            panel.Canvas.Size = new Size(800, 480);
            // The score is drawn by the bar's only RectangleRenderer child, and its desired height
            // is what changes with the score.
            var scoreBar = bar.Children.OfType<RectangleRenderer>().Single();

            double ScoreBarHeight(int max, int value)
            {
                model.Max = max;
                model.Value = value;
                // Changing the model does not trigger a new layout by itself, so measure is
                // invalidated before UpdateLayout is called again.
                panel.InvalidateMeasure();
                panel.UpdateLayout(panel);
                return scoreBar.DesiredSize.Height;
            }

            var fullBar = ScoreBarHeight(25, 25);
            Assert.True(fullBar > 0);
            // With a maximum of 0, a score of 0 gives an empty bar, and any score above 0 gives
            // the same height as a full bar.
            Assert.Equal(0, ScoreBarHeight(0, 0));
            Assert.Equal(fullBar, ScoreBarHeight(0, 25), 6);
        }

        [Fact]
        public void TextBlockFitsItsTextIntoItsBoxAndDrawsIt()
        {
            // Text is measured with the font the fixture loaded, so measuring and drawing both run
            // on the graphics thread.
            graphics.Run(() =>
            {
                var panel = graphics.Panel;
                panel.Canvas.Size = new Size(800, 600);

                TextBlock Arranged(string text)
                {
                    var block = new TextBlock
                    {
                        Text = text,
                        DesiredSize = new Size(0.5, 0.1),
                        Style = new TextBlockStyle { FontSize = 0.006, Foreground = new SolidColorBrush(Color.White) }
                    };
                    block.Measure(panel, panel.Canvas.Size);
                    block.Arrange(panel, panel.Canvas.Size);
                    return block;
                }

                // A short text fills the height of its 400 x 60 box, a long one its width.
                var word = Arranged("Digger");
                Assert.Equal(60, word.Measurements.AbsoluteTextSize.Height, 3);
                Assert.InRange(word.Measurements.AbsoluteTextSize.Width, 60, 400);
                // The block's FontSize is replaced by the size it computed to fit the box.
                Assert.Equal(word.Measurements.AbsoluteFontSize, word.FontSize);
                // The arranged width is the text width rounded up, and the height is the full
                // 60-pixel box.
                Assert.Equal(new Size(Math.Ceiling(word.Measurements.AbsoluteTextSize.Width), 60), word.Size);

                var sentence = Arranged("Копатель Digger, копатель Digger");
                // The long text is limited by the box width instead of its height, so its font
                // ends up smaller than the short word's.
                Assert.Equal(400, sentence.Measurements.AbsoluteTextSize.Width, 3);
                Assert.True(sentence.FontSize < word.FontSize);

                // Rendering the block fills its CachedTexture, which is read back below.
                using (var spriteBatch = new SpriteBatch(panel.Graphics.GraphicsDevice))
                {
                    spriteBatch.Begin();
                    word.Render(panel, spriteBatch, new GameTime());
                    spriteBatch.End();
                }

                var texture = word.CachedTexture;
                var pixels = new Color[texture.Width * texture.Height];
                texture.GetData(pixels);
                // The cached texture has exactly the block's arranged pixel size.
                Assert.Equal(((int)word.Size.Width, 60), (texture.Width, texture.Height));
                // White glyph pixels and a transparent background should both be present.
                Assert.Contains(pixels, p => p == Color.White);
                Assert.Contains(pixels, p => p == Color.Transparent);
            });
        }

        [Fact]
        public void ImageAndCheckBoxDrawWhatTheyHold()
        {
            Texture2D texture = null;
            graphics.Run(() =>
            {
                // A one-pixel lime texture, created on the graphics thread like every other
                // texture here.
                texture = new Texture2D(graphics.Panel.Graphics.GraphicsDevice, 1, 1);
                texture.SetData(new[] { Color.Lime });
            });
            var image = Render(new Image { Texture = texture, Style = new ControlStyle() });
            Assert.Equal(Color.Lime, image[Center]);

            var style = new CheckBoxStyle("Winner", "Looser");
            // Loading the style's images needs the device, so it runs on the graphics thread.
            graphics.Run(() => style.LoadResources(graphics.Panel));
            var checkedImage = new Color[1];
            var uncheckedImage = new Color[1];
            graphics.Run(() =>
            {
                // Pixel (1, 1) of each image serves as the reference colour that the checkbox's
                // centre pixel must match.
                style.CheckedImage.GetData(0, new Microsoft.Xna.Framework.Rectangle(1, 1, 1, 1), checkedImage, 0, 1);
                style.UncheckedImage.GetData(0, new Microsoft.Xna.Framework.Rectangle(1, 1, 1, 1), uncheckedImage, 0, 1);
            });
            Assert.Equal(checkedImage[0], Render(new CheckBoxRenderer { IsChecked = true, Style = style })[Center]);
            Assert.Equal(uncheckedImage[0], Render(new CheckBoxRenderer { IsChecked = false, Style = style })[Center]);

            // A frame drawn over the image: drawn again, it leaves no more textures behind than the first time.
            var framed = new Image { Texture = texture, Style = new ControlStyle(), RenderFrame = true, RenderFrameBackground = new SolidColorBrush(Color.Red) };
            Assert.Equal(Color.Red, Render(framed)[Center]);
            var resources = 0;
            graphics.Run(() =>
            {
                // Unreachable textures are collected and finalized before counting, so the count
                // includes only resources that are still held.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                resources = GraphicsFixture.LiveResources(graphics.Panel.Graphics.GraphicsDevice);
            });
            Assert.Equal(Color.Red, Render(framed)[Center]);
            // A second render of the same framed image must leave the live resource count
            // unchanged.
            graphics.Run(() => Assert.Equal(resources, GraphicsFixture.LiveResources(graphics.Panel.Graphics.GraphicsDevice)));
        }

        /// <summary>
        /// The render canvas is 64 pixels wide and 32 high.
        /// </summary>
        private const int Width = 64;

        /// <summary>
        /// Index 16 * 64 + 32 = 1056, which is pixel (32, 16), the middle of the canvas.
        /// </summary>
        private const int Center = 16 * Width + 32;

        /// <summary>
        /// Lays the control out over a 64 x 32 canvas and draws it into a texture of that size.
        /// </summary>
        private Color[] Render(ControlRenderer control)
        {
            var pixels = new Color[Width * 32];
            graphics.Run(() =>
            {
                var panel = graphics.Panel;
                var device = panel.Graphics.GraphicsDevice;
                panel.Canvas.Size = new Size(Width, 32);
                // A desired size of (1, 1) is relative, so the control fills the whole 64 x 32
                // canvas.
                control.DesiredSize = new Size(1, 1);
                control.Measure(panel, panel.Canvas.Size);
                control.Arrange(panel, panel.Canvas.Size);
                using (var target = new Microsoft.Xna.Framework.Graphics.RenderTarget2D(device, Width, 32))
                using (var spriteBatch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(device))
                {
                    // The control is drawn into an offscreen target cleared to transparent. The
                    // device is switched back to the screen before the pixels are copied out.
                    device.SetRenderTarget(target);
                    device.Clear(Color.Transparent);
                    spriteBatch.Begin();
                    control.Render(panel, spriteBatch, new Microsoft.Xna.Framework.GameTime());
                    spriteBatch.End();
                    device.SetRenderTarget(null);
                    target.GetData(pixels);
                }
            });
            return pixels;
        }

        /// <summary>
        /// Creates the texture on the graphics thread, copies its pixels, and disposes it there.
        /// The size passes through local variables because out parameters cannot be used inside a
        /// lambda.
        /// </summary>
        private Color[] Draw(Func<Texture2D> create, out int width, out int height)
        {
            Color[] pixels = null;
            int w = 0, h = 0;
            graphics.Run(() =>
            {
                using (var texture = create())
                {
                    w = texture.Width;
                    h = texture.Height;
                    pixels = new Color[w * h];
                    texture.GetData(pixels);
                }
            });
            width = w;
            height = h;
            return pixels;
        }

        private static void AssertColor(Color expected, Color actual)
        {
            // Each of the four channels may differ by at most 3. On failure, the message shows
            // both colours.
            var tolerance = 3;
            Assert.True(Math.Abs(expected.R - actual.R) <= tolerance && Math.Abs(expected.G - actual.G) <= tolerance
                        && Math.Abs(expected.B - actual.B) <= tolerance && Math.Abs(expected.A - actual.A) <= tolerance,
                $"expected {expected}, got {actual}");
        }
    }
}
