using System;
using System.Collections.Generic;
using System.Linq;
using Cylarel;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesBaseModel.Animation;
using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesCommonUI.Controls;
using Xunit;

namespace Digger.Tests
{
    /// <summary>
    /// Library calls that the Digger game itself does not make: the platform-game base and the touch pad.
    /// </summary>
    public class LibraryTests
    {
        [Fact]
        public void ForcesAccelerateFreeObjectsWithinTheLevelAndStopWhenRemoved()
        {
            var model = new PlatformModel();
            var ball = new FreeAnimatedObject("Ball", model, null) { Size = new Size(0.1, 0.1), Position = new Position(0.5, 0) };
            model.AddAnimatedObject(ball);
            ball.ApplyForce(ForceVectorDescription.GravityForce, new System.Numerics.Vector2(0, 2),
                new DoubleAnimation { From = 0.01, To = 0.01, Duration = TimeSpan.FromSeconds(10) });

            model.Run(3);
            var afterThree = ball.Position.Y;
            model.Run(3);

            Assert.Equal(0.5, ball.Position.X, 6);
            Assert.True(ball.Position.Y - afterThree > afterThree, "the fall speeds up");
            Assert.True(ball.IsForceApplied(ForceVectorDescription.GravityForce));

            model.Run(100);
            Assert.Equal(0.9, ball.Position.Y, 5);

            ball.RemoveForce(ForceVectorDescription.GravityForce);
            Assert.False(ball.IsForceApplied(ForceVectorDescription.GravityForce));
            Assert.Equal(System.Numerics.Vector2.Zero, ball.Velocity);
        }

        [Fact]
        public void ATouchPadDragMovesAndEndsWithoutAClickWhileATapClicks()
        {
            var pad = new RecordingTouchPad();
            var region = pad.ClickableRegions.Single();

            Execute(region.PointerPressedCommand);
            region.PointerMoveCommand.CommandParameters = new PointerMoveCommandParameters
            {
                PreviousLocation = new Microsoft.Xna.Framework.Vector2(10, 10),
                Location = new Microsoft.Xna.Framework.Vector2(14, 7)
            };
            Execute(region.PointerMoveCommand);
            Execute(region.PointerReleasedCommand);

            Assert.Equal(new[] { "moved 4,-3", "released" }, pad.Events);

            Execute(region.PointerPressedCommand);
            Execute(region.PointerReleasedCommand);

            Assert.Equal(new[] { "moved 4,-3", "released", "clicked" }, pad.Events);
        }

        private static void Execute(GameObjectCommand command) => command.Execute();

        /// <summary>
        /// A platform game with no levels of its own: free objects under forces.
        /// </summary>
        private class PlatformModel : BasePlatformGameModel, IDisruptor
        {
            private readonly FrameCounter frameCounter = new FrameCounter();

            public PlatformModel()
            {
                Disruptor = this;
            }

            public void DisposeObject(BaseAnimatedObject gameObject)
            {
            }

            public override void FromStoreString(string storeString)
            {
            }

            public override void InitGame(bool setupPretenderBar = true)
            {
            }

            public void Run(int frames)
            {
                for (var i = 0; i < frames; i++)
                {
                    frameCounter.Update(1.0 / 60);
                    Update(new AnimationTimingInformation { ElapsedTime = TimeSpan.FromSeconds(1.0 / 60), FrameCounter = frameCounter });
                }
            }

            public override string ToStoreString() => string.Empty;

            protected override void OnSettingsChanged()
            {
            }

            protected override void ResetChampionBarToDefaultState()
            {
            }
        }

        private class RecordingTouchPad : TouchPadRenderer
        {
            public List<string> Events { get; } = new List<string>();

            public override void Render(BaseGamePanel gamePanel, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.GameTime gameTime)
            {
            }

            protected override void OnClicked() => Events.Add("clicked");

            protected override void OnMoved(Microsoft.Xna.Framework.Vector2 delta) => Events.Add($"moved {delta.X},{delta.Y}");

            protected override void OnReleased() => Events.Add("released");
        }
    }

    /// <summary>
    /// The plain controls drawn by their renderers (under xvfb-run).
    /// </summary>
    [Collection("Graphics")]
    public class ControlRenderTests : IClassFixture<GraphicsFixture>
    {
        private readonly GraphicsFixture graphics;

        public ControlRenderTests(GraphicsFixture graphics)
        {
            this.graphics = graphics;
        }

        [Fact]
        public void RectangleEllipseImageAndCheckBoxDrawWhatTheyHold()
        {
            var red = new Microsoft.Xna.Framework.Color(200, 0, 0);
            var rectangle = Render(new RectangleRenderer { Style = new RectangleStyle { Background = new Cylarel.FieldGamesCommonUI.Media.SolidColorBrush(red) } });
            Assert.Equal(red, rectangle[0]);
            Assert.Equal(red, rectangle[Center]);

            var ellipse = Render(new EllipseRenderer { Style = new RectangleStyle { Background = new Cylarel.FieldGamesCommonUI.Media.SolidColorBrush(red) } });
            Assert.Equal(0, ellipse[0].A);
            Assert.Equal(red, ellipse[Center]);

            Microsoft.Xna.Framework.Graphics.Texture2D texture = null;
            graphics.Run(() =>
            {
                texture = new Microsoft.Xna.Framework.Graphics.Texture2D(graphics.Panel.Graphics.GraphicsDevice, 1, 1);
                texture.SetData(new[] { Microsoft.Xna.Framework.Color.Lime });
            });
            var image = Render(new Image { Texture = texture, Style = new ControlStyle() });
            Assert.Equal(Microsoft.Xna.Framework.Color.Lime, image[Center]);

            var style = new CheckBoxStyle("Winner", "Looser");
            graphics.Run(() => style.LoadResources(graphics.Panel));
            var checkedImage = new Microsoft.Xna.Framework.Color[1];
            var uncheckedImage = new Microsoft.Xna.Framework.Color[1];
            graphics.Run(() =>
            {
                style.CheckedImage.GetData(0, new Microsoft.Xna.Framework.Rectangle(1, 1, 1, 1), checkedImage, 0, 1);
                style.UncheckedImage.GetData(0, new Microsoft.Xna.Framework.Rectangle(1, 1, 1, 1), uncheckedImage, 0, 1);
            });
            Assert.Equal(checkedImage[0], Render(new CheckBoxRenderer { IsChecked = true, Style = style })[Center]);
            Assert.Equal(uncheckedImage[0], Render(new CheckBoxRenderer { IsChecked = false, Style = style })[Center]);
        }

        private const int Width = 64;

        private const int Center = 16 * Width + 32;

        /// <summary>
        /// Lays the control out over a 64 x 32 canvas and draws it into a texture of that size.
        /// </summary>
        private Microsoft.Xna.Framework.Color[] Render(ControlRenderer control)
        {
            var pixels = new Microsoft.Xna.Framework.Color[Width * 32];
            graphics.Run(() =>
            {
                var panel = graphics.Panel;
                var device = panel.Graphics.GraphicsDevice;
                panel.Canvas.Size = new Size(Width, 32);
                control.DesiredSize = new Size(1, 1);
                control.Measure(panel, panel.Canvas.Size);
                control.Arrange(panel, panel.Canvas.Size);
                using (var target = new Microsoft.Xna.Framework.Graphics.RenderTarget2D(device, Width, 32))
                using (var spriteBatch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(device))
                {
                    device.SetRenderTarget(target);
                    device.Clear(Microsoft.Xna.Framework.Color.Transparent);
                    spriteBatch.Begin();
                    control.Render(panel, spriteBatch, new Microsoft.Xna.Framework.GameTime());
                    spriteBatch.End();
                    device.SetRenderTarget(null);
                    target.GetData(pixels);
                }
            });
            return pixels;
        }
    }
}
