/*
 * Drives the whole app as a player would and checks what appears and how it reacts: the start
 * screen with its four docked panels and info popup, keys and mouse moving and firing the digger,
 * pausing, resuming and reloading, earth rendering, enemies leaving the nest, and moving to the
 * next level with that progress kept in the data folder. Each test opens its own AppHarness in a
 * using block, so the app is disposed when the test ends. The game starts paused, so every test
 * that needs play clicks the GameInfoPopup before sending input. The counts passed to HoldKey and
 * Frames set how long a key is held and how long the game runs.
 */
using System.Linq;
using Cylarel.Digger;
using Cylarel.Digger.Engine;
using Cylarel.Digger.Popups;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesCommonUI.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Digger.Tests
{
    /// <summary>
    /// The app as a player runs it (under xvfb-run, with xdotool for the keys).
    /// </summary>
    [Collection("Graphics")]
    public class AppTests
    {
        [Fact]
        public void StartShowsLevelOneWithItsPanelsAndTheInfoPopupAndAClickStartsPlay()
        {
            using (var app = new AppHarness())
            {
                // A fresh start loads level 1 paused, with every docked panel already arranged and
                // the info popup showing, and the app writes a banner line to its output.
                Assert.Equal(1, app.Model.Level.Id);
                Assert.Equal(4, app.Panel.DockedPanels.Count);
                Assert.All(app.Panel.DockedPanels, p => Assert.True(p.IsArrangeValid));
                Assert.True(app.Model.IsPaused);
                Assert.Equal(Visibility.Visible, app.Popup<GameInfoPopup>().Visibility);
                Assert.Contains("[Ads] Banner", app.Output);

                // The field starts where the command panel ends, and its last row ends within the back buffer.
                var commandPanel = app.Panel.DockedPanels.OfType<CommandPanel>().Single();
                // The top of the field is read from the digger animator's measured viewport rather
                // than from the panel layout, so a mismatch between the two shows up here.
                var fieldTop = ((BaseAnimator)app.Digger.Animator).AnimationMeasure.ViewportLocation.Y;
                // The last argument is a tolerance, so the field may start within half a pixel of
                // the command panel's bottom edge.
                Assert.Equal(commandPanel.Location.Y + commandPanel.Size.Height, fieldTop, 0.5f);
                // The bottom of the last row is fieldTop plus the model's row count times the cell
                // height; it must fall between 0 and the back buffer height, with half a pixel of
                // slack.
                Assert.InRange(fieldTop + app.Model.Height * app.Panel.CellSize.Height, 0, app.Game.GraphicsDevice.PresentationParameters.BackBufferHeight + 0.5f);

                // A click on the info popup is what unpauses the game; the asserts below check
                // that it hides and that background music begins.
                app.Click(app.Popup<GameInfoPopup>());

                Assert.False(app.Model.IsPaused);
                Assert.Equal(Visibility.Hidden, app.Popup<GameInfoPopup>().Visibility);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
            }
        }

        [Fact]
        public void KeysMoveTheDiggerFireAndPauseResumeAndReload()
        {
            using (var app = new AppHarness())
            {
                app.Click(app.Popup<GameInfoPopup>());
                var start = app.Digger.Cell;

                // Holding "a" long enough to finish at least one step leaves the digger in a lower
                // column than where it started.
                app.HoldKey("a", 80);
                Assert.True(app.Digger.Cell.Column < start.Column);

                // This wait lets the fireball reload before space fires, so exactly one Bullet
                // exists afterwards.
                app.Frames(240);
                app.HoldKey("space", 2);
                Assert.Single(app.Model.AllObjects.OfType<Bullet>());

                // "p" pauses and brings the info popup back, and "o" resumes without a click.
                app.HoldKey("p", 2);
                Assert.True(app.Model.IsPaused);
                Assert.Equal(Visibility.Visible, app.Popup<GameInfoPopup>().Visibility);
                app.HoldKey("o", 2);
                Assert.False(app.Model.IsPaused);

                // "r" reloads the level, which puts the digger back on the cell recorded before
                // any movement.
                app.HoldKey("r", 2);
                Assert.Equal(start, app.Digger.Cell);
            }
        }

        [Fact]
        public void InLevelOneABulletFiredUpTheColumnTenTunnelIsGoneAtTheTopRow()
        {
            using (var app = new AppHarness())
            {
                app.Click(app.Popup<GameInfoPopup>());
                // Moving right and then letting the step finish brings the digger to row 10,
                // column 10, under the level's tunnel in that column.
                app.HoldKey("d", 70);
                app.Frames(60);
                Assert.Equal(new Coordinates(10, 10), app.Digger.Cell);

                // Up the tunnel, once the fireball has reloaded (5 s from the start).
                app.HoldKey("w", 2);
                // These frames pass the 5 s reload time counted from the start of play, so the
                // fire key produces a bullet.
                app.Frames(170);
                app.HoldKey("space", 2);
                var bullet = app.Model.AllObjects.OfType<Bullet>().Single();
                // The loop is capped at 300 frames so a bullet that never reaches row 1 fails the
                // assert below instead of hanging the test.
                for (var i = 0; i < 300 && bullet.Cell.Row > 1; i++)
                {
                    app.Frames(1);
                }

                // The earth of the field's edge breaks it there, before the first enemy comes near.
                Assert.Equal(new Coordinates(1, 10), bullet.Cell);
                // The bullet is removed a few frames after it stops; the score staying 0 shows
                // that it hit no enemy.
                app.Frames(10);
                Assert.DoesNotContain(bullet, app.Model.AllObjects);
                Assert.Equal(0, app.Model.PretenderBar.Value);
            }
        }

        [Fact]
        public void DugEarthIsDrawnWithoutLeavingEffectsBehindAndTheBoundingBoxOutlastsTheDeferredBatch()
        {
            using (var app = new AppHarness())
            {
                // The drawing work is passed to app.Run as a single action, and the asserts about
                // the graphics device run inside it.
                app.Run(() =>
                {
                    var device = app.Game.GraphicsDevice;
                    var earths = app.Model.AllObjects.OfType<Earth>().ToList();
                    var dug = earths[0];
                    // Marking the first earth as dug from the left makes its animator draw the dug
                    // image, the path whose resource use is measured below.
                    dug.State = EarthState.EmptyLeft;
                    var filled = (EarthAnimator)earths.Last().Animator;
                    using (var spriteBatch = new SpriteBatch(device))
                    using (var target = new RenderTarget2D(device, device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight))
                    {
                        // Each call wraps its renders in a single Begin/End pair, so all of them
                        // belong to one deferred batch.
                        void Draw(EarthAnimator animator, int times)
                        {
                            spriteBatch.Begin();
                            for (var i = 0; i < times; i++)
                            {
                                animator.Render(app.Panel, spriteBatch, new GameTime());
                            }

                            spriteBatch.End();
                        }

                        // The first draw creates whatever the dug earth needs on first use;
                        // collecting garbage and waiting for finalizers then removes dead
                        // resources, so the count is a stable baseline.
                        Draw((EarthAnimator)dug.Animator, 1);
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                        var resources = GraphicsFixture.LiveResources(device);
                        Draw((EarthAnimator)dug.Animator, 3);
                        // Three more draws must leave the live resource count unchanged, so
                        // drawing dug earth does not create a graphics resource on each frame.
                        Assert.Equal(resources, GraphicsFixture.LiveResources(device));

                        // Over see-through earth the red box shows: the batch draws it at its end.
                        var seeThrough = new Texture2D(device, filled.Image.Width, filled.Image.Height);
                        seeThrough.SetData(new Color[filled.Image.Width * filled.Image.Height]);
                        filled.SetupSpriteAnimation(new SpriteSheet(seeThrough, filled.SpriteSheet.AnimatorParameters));
                        // Passing null makes the animator apply the sprite sheet that was just
                        // swapped in.
                        filled.UpdateAnimationSettings(null);
                        filled.AnimatorParameters.DrawBoundingBox = true;
                        device.SetRenderTarget(target);
                        device.Clear(Color.Transparent);
                        Draw(filled, 1);
                        device.SetRenderTarget(null);
                        // The flag is turned off again so later rendering of this animator draws
                        // no box.
                        filled.AnimatorParameters.DrawBoundingBox = false;

                        var pixels = new Color[target.Width * target.Height];
                        target.GetData(pixels);
                        var box = filled.DestinationRect;
                        // The sampled pixel lies one row below the top of the box, halfway across
                        // its width (index = row * width + column); a red value above 128 shows
                        // the outline was still drawn when the deferred batch ran at End.
                        Assert.True(pixels[((int)box.Y + 1) * target.Width + (int)(box.X + box.Width / 2)].R > 128);
                    }
                });
            }
        }

        [Fact]
        public void CommandPanelButtonsAndTheOnScreenControllerActByMouse()
        {
            using (var app = new AppHarness())
            {
                app.Click(app.Popup<GameInfoPopup>());
                var start = app.Digger.Cell;
                var controller = app.Popup<VirtualGameController>();
                Assert.Equal(Visibility.Visible, controller.Visibility);

                // A point five sixths of the way across the controller and halfway down lies in
                // its right-hand part, which should map to a move-right region.
                var right = controller.Location + new Microsoft.Xna.Framework.Vector2(controller.Size.Width * 5 / 6, controller.Size.Height / 2);
                var region = app.Panel.GetRegionByLocation(right);
                // The region's press and release commands are run directly through a
                // MouseCommandManager, with 80 frames between them standing for a held mouse
                // button.
                app.Run(() => new Cylarel.FieldGamesCommonUI.Input.MouseCommandManager().ExecuteCommand(app.Panel, region.Owner, region.PointerPressedCommand));
                app.Frames(80);
                app.Run(() => new Cylarel.FieldGamesCommonUI.Input.MouseCommandManager().ExecuteCommand(app.Panel, region.Owner, region.PointerReleasedCommand));
                // These extra frames let the digger finish the step it started before the column
                // is compared.
                app.Frames(70);
                Assert.True(app.Digger.Cell.Column > start.Column);

                var commandPanel = app.Panel.DockedPanels.OfType<CommandPanel>().Single();
                // The pause button is searched for among the grandchildren of the command panel
                // and matched by its command rather than by position.
                var pauseButton = commandPanel.Children.SelectMany(c => c.Children).OfType<Button>().First(b => b.Command == MainCommands.PauseCommand);
                app.Click(pauseButton);

                Assert.True(app.Model.IsPaused);
                Assert.Equal(Visibility.Visible, app.Popup<GameInfoPopup>().Visibility);
            }
        }

        [Fact]
        public void EnemiesFromTheNestGetTheirAnimatorsAndChase()
        {
            using (var app = new AppHarness())
            {
                app.Click(app.Popup<GameInfoPopup>());
                // Polls in batches of 30 frames, at most 30 times, until the nest has released an
                // enemy; the cap keeps the test from running forever.
                for (var i = 0; i < 30 && !app.Model.AllObjects.OfType<Enemy>().Any(); i++)
                {
                    app.Frames(30);
                }

                // Extra frames give the new enemy time to step off its nest, so its cell differs
                // from the first nest listed for the level.
                app.Frames(150);
                var enemy = app.Model.AllObjects.OfType<Enemy>().First();
                Assert.IsType<EnemyAnimator>(enemy.Animator);
                Assert.NotEqual(app.Model.Level.NestList[0], enemy.Cell);
            }
        }

        [Fact]
        public void TheLastEmeraldShowsTheNextLevelPopupWhoseClickStartsLevelTwoWhichTheNextStartRestores()
        {
            string dataFolder;
            using (var app = new AppHarness())
            {
                // The data folder is kept so a second harness can start on the same saved data.
                dataFolder = app.DataFolder;
                app.Click(app.Popup<GameInfoPopup>());
                app.Run(() =>
                {
                    // ToList copies the emeralds first, so queueing them for destruction does not
                    // change the sequence being enumerated.
                    foreach (var emerald in app.Model.AllObjects.OfType<Emerald>().ToList())
                    {
                        app.Model.AddObjectToDestroy(emerald);
                    }
                });
                // A few frames let the model carry out the queued removals and notice that the
                // level is complete.
                app.Frames(5);

                Assert.Equal(Visibility.Visible, app.Popup<NextLevel>().Visibility);
                Assert.Contains("[Analytics] level_up", app.Output);

                app.Click(app.Popup<NextLevel>());

                Assert.Equal(2, app.Model.Level.Id);
                Assert.False(app.Model.IsPaused);
                Assert.NotEmpty(app.Model.AllObjects.OfType<Emerald>());
            }

            // A new app started on the same data folder resumes at level 2 with 4 lives, the
            // values it had after the next-level click.
            using (var app = new AppHarness(dataFolder))
            {
                Assert.Equal(2, app.Model.Level.Id);
                Assert.Equal(4, app.Model.AvailablePlayerObjects);
            }
        }
    }
}
