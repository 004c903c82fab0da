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
    /// Library calls that the Digger game itself does not make: the platform-game base and the touch pad
    /// (the plain controls are drawn in SynoVanDrawingTests).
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
}
