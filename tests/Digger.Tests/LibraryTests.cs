/*
 * Checks library pieces directly, apart from the Digger model: forces acting on free objects in a
 * platform model, one free object collecting another, restarting a DoubleAnimation, and the touch
 * pad telling a drag from a tap. PlatformModel is a minimal BasePlatformGameModel whose Run
 * advances fixed 1/60 s frames on one shared FrameCounter. Token is a free object that can be made
 * collectable and is worth 10, and RecordingTouchPad writes each pad callback to a list in order.
 */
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
            // Gravity pulls along +Y with a vector of (0, 2), scaled by an animation held at 0.01
            // for 10 s, so the test ends long before the force does.
            ball.ApplyForce(ForceVectorDescription.GravityForce, new System.Numerics.Vector2(0, 2),
                new DoubleAnimation { From = 0.01, To = 0.01, Duration = TimeSpan.FromSeconds(10) });

            model.Run(3);
            var afterThree = ball.Position.Y;
            model.Run(3);

            Assert.Equal(0.5, ball.Position.X, 6);
            // The distance fallen in frames 4 to 6 is more than in frames 1 to 3, which shows the
            // fall speeds up rather than moving at a constant rate.
            Assert.True(ball.Position.Y - afterThree > afterThree, "the fall speeds up");
            Assert.True(ball.IsForceApplied(ForceVectorDescription.GravityForce));

            model.Run(100);
            // After 100 more frames the ball rests at Y 0.9, where its 0.1 height reaches the
            // bottom of a level that spans 0 to 1.
            Assert.Equal(0.9, ball.Position.Y, 5);

            ball.RemoveForce(ForceVectorDescription.GravityForce);
            Assert.False(ball.IsForceApplied(ForceVectorDescription.GravityForce));
            // Removing the force also sets the velocity back to zero.
            Assert.Equal(System.Numerics.Vector2.Zero, ball.Velocity);

            // A place or size beyond the level is kept within it, and told as it is kept.
            ValueChangedEventArgs<Position> toldPosition = null;
            ValueChangedEventArgs<Size> toldSize = null;
            ball.PositionChanged += (sender, args) => toldPosition = args;
            ball.SizeChanged += (sender, args) => toldSize = args;
            ball.Position = new Position(1.5, -0.5);
            ball.Size = new Size(2, 0.1);
            // X 1.5 is clamped to 1, Y -0.5 to 0, and width 2 to 1, and the change events carry
            // these clamped values, not the requested ones.
            Assert.Equal(new Position(1, 0), ball.Position);
            Assert.Equal(ball.Position, toldPosition.NewValue);
            Assert.Equal(new Size(1, 0.1), ball.Size);
            Assert.Equal(ball.Size, toldSize.NewValue);
        }

        [Fact]
        public void AFreeObjectCollectsTheCollectableObjectItMeetsForItsScore()
        {
            var model = new PlatformModel();
            // Only the coin is collectable; the ball starts half a level above it in the same
            // column.
            var ball = new Token("Ball", model, false) { Size = new Size(0.1, 0.1), Position = new Position(0.5, 0) };
            var coin = new Token("Coin", model, true) { Size = new Size(0.1, 0.1), Position = new Position(0.5, 0.5) };
            model.AddAnimatedObject(ball);
            model.AddAnimatedObject(coin);
            ball.ApplyForce(ForceVectorDescription.GravityForce, new System.Numerics.Vector2(0, 1),
                new DoubleAnimation { From = 0.01, To = 0.01, Duration = TimeSpan.FromSeconds(10) });

            // After 2 frames the falling ball has not yet reached the coin; 30 more frames bring
            // it there.
            model.Run(2);
            Assert.Contains(coin, model.AllObjects);
            model.Run(30);

            Assert.DoesNotContain(coin, model.AllObjects);
            Assert.Contains(ball, model.AllObjects);
            // The coin is removed, the ball that collected it stays, and its 10 points reach the
            // score bar.
            Assert.Equal(10, model.PretenderBar.Value);
        }

        [Fact]
        public void ADoubleAnimationBegunAgainRunsAgainFromItsStart()
        {
            var value = 0.0;
            // The animation moves from 0 to 1 over 1 s and writes each value into the local
            // variable.
            var animation = new DoubleAnimation { From = 0, To = 1, Duration = TimeSpan.FromSeconds(1), SetValueAction = v => value = v };
            var clock = new FrameCounter();

            void Run(int frames)
            {
                for (var i = 0; i < frames; i++)
                {
                    // Each frame advances the shared clock by 0.1 s before the animation is
                    // progressed by the same amount.
                    clock.Update(0.1);
                    animation.Progress(TimeSpan.FromSeconds(0.1), clock);
                }
            }

            animation.Begin();
            // 15 frames (1.5 s) outrun the 1 s duration, so the animation is complete and holds
            // its end value.
            Run(15);
            Assert.True(animation.IsCompleted);
            Assert.Equal(1, value);

            // Calling Begin again restarts from From rather than staying at 1: after three 0.1 s
            // frames the value is 0.2 and the animation is not complete.
            animation.Begin();
            Run(3);
            Assert.False(animation.IsCompleted);
            Assert.Equal(0.2, value, 6);
        }

        [Fact]
        public void ATouchPadDragMovesAndEndsWithoutAClickWhileATapClicks()
        {
            var pad = new RecordingTouchPad();
            // The pad exposes a single clickable region, which receives all the pointer commands
            // below.
            var region = pad.ClickableRegions.Single();

            Execute(region.PointerPressedCommand);
            // A move from (10, 10) to (14, 7) is reported as the delta (4, -3).
            region.PointerMoveCommand.CommandParameters = new PointerMoveCommandParameters
            {
                PreviousLocation = new Microsoft.Xna.Framework.Vector2(10, 10),
                Location = new Microsoft.Xna.Framework.Vector2(14, 7)
            };
            Execute(region.PointerMoveCommand);
            Execute(region.PointerReleasedCommand);

            // A press followed by a move and a release reports the move and the release but no
            // click.
            Assert.Equal(new[] { "moved 4,-3", "released" }, pad.Events);

            Execute(region.PointerPressedCommand);
            Execute(region.PointerReleasedCommand);

            // A press and release with no move in between adds a click.
            Assert.Equal(new[] { "moved 4,-3", "released", "clicked" }, pad.Events);
        }

        /// <summary>
        /// Commands are executed directly, with no panel or mouse manager in between.
        /// </summary>
        private static void Execute(GameObjectCommand command) => command.Execute();

        /// <summary>
        /// A platform game with no levels of its own: free objects under forces.
        /// </summary>
        private class PlatformModel : BasePlatformGameModel, IDisruptor
        {
            /// <summary>
            /// One counter lives as long as the model, so frame timing builds up across Run calls.
            /// </summary>
            private readonly FrameCounter frameCounter = new FrameCounter();

            public PlatformModel()
            {
                // The model acts as its own disruptor; DisposeObject does nothing, so removed
                // objects are not disposed here.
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
                    // The counter advances before each Update, and both use the same 1/60 s step.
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

        /// <summary>
        /// A free object worth 10 to the one that collects it, when it is collectable.
        /// </summary>
        private class Token : FreeAnimatedObject
        {
            public Token(string name, BaseAnimatedGameModel model, bool collectable)
                : base(name, model, null)
            {
                // Collectability is set from the constructor; the ball is created with false and
                // the coin with true.
                IsCollectable = collectable;
            }

            /// <summary>
            /// Any collector is accepted, so whether a Token can be taken depends only on
            /// IsCollectable.
            /// </summary>
            public override bool CanBeCollectedBy(BaseAnimatedObject collector) => true;

            /// <summary>
            /// Every collection is worth 10, whoever collects.
            /// </summary>
            protected override int GetScoreIncrement(BaseAnimatedObject neighborObject) => 10;
        }

        private class RecordingTouchPad : TouchPadRenderer
        {
            /// <summary>
            /// Each callback adds one string, so a test can compare the whole list in order.
            /// </summary>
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
