/*
 * Joins the SynoVan UI pieces to the game model and checks each path through them. The layout
 * checks build a GameFieldPanel with docked test panels, set the canvas size, call UpdateLayout
 * and compare each renderer's pixel rectangle with sums in cell units. The input checks feed game
 * pad states and pointer commands through the same objects the game uses, and record executed
 * commands in order. The storage check points the data folder at a fresh temporary directory
 * through an environment variable, saves, then reads everything back into a new model. The sound
 * check plays a content song through MediaPlayer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Cylarel;
using Cylarel.Digger.Engine;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesCommonUI.Controls;
using Cylarel.FieldGamesCommonUI.Input;
using Cylarel.FieldGamesCommonUI.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Digger.Tests
{
    /// <summary>
    /// The SynoVan UI core (layout, input, storage, sound) joined with the game model as DiggerGame joins them. In the
    /// "Graphics" collection, as the app tests share its data folder setting, its writer thread and its sound device.
    /// </summary>
    [Collection("Graphics")]
    public class SynoVanCoreTests
    {
        /// <summary>
        /// Runs once landscape and once portrait, so the cell size is limited by the height in one
        /// case and by the width in the other.
        /// </summary>
        [Theory]
        [InlineData(1280, 720)]
        [InlineData(720, 1280)]
        public void GameFieldPanelFitsTheFieldAndItsDockedPanelsInTheCanvas(int width, int height)
        {
            var panel = new GameFieldPanel { Model = new GameFieldModel(new GameSettings()) };
            // Panel sizes are in cells: the left panel is one cell wide, the top one two cells
            // high and the bottom one 1.4 cells high.
            var left = new TestPanel(Dock.Left, new Size(1, 0));
            var top = new TestPanel(Dock.Top, new Size(0, 2));
            var bottom = new TestPanel(Dock.Bottom, new Size(0, 1.4));
            panel.DockedPanels.AddRange(new DockedPanelRenderer[] { left, top, bottom });
            panel.Canvas.Size = new Size(width, height);

            panel.UpdateLayout(panel);

            // The field is 17 by 12 cells, so with the panels the canvas must hold 18 cells across
            // and 15.4 down, and the cell is the smaller ratio. At 1280 x 720 that is min(71.1,
            // 46.75) = 46.75, so the viewport starts near x = 219.2 + 46.75 = 266 and y = 2 *
            // 46.75 = 93.5. At 720 x 1280 it is min(40, 83.1) = 40, giving x = 40 and y = (1280 -
            // 616) / 2 + 80 = 412.
            var cell = Math.Min(width / 18.0, height / 15.4);
            Assert.True(panel.IsMeasureValid && panel.IsArrangeValid);
            Assert.Equal(cell, panel.CellSize.Width, 3);
            // Viewport location and size are stored relative to the canvas and are turned into
            // pixels here.
            var viewport = new Rect(panel.Viewport.GetAbsoluteLocation(panel.Canvas.Size), panel.Viewport.GetAbsoluteSize(panel.Canvas.Size));
            Assert.Equal((width - 18 * cell) / 2 + cell, viewport.X, 2);
            Assert.Equal((height - 15.4 * cell) / 2 + 2 * cell, viewport.Y, 2);
            Assert.Equal(17 * cell, viewport.Width, 2);
            Assert.Equal(12 * cell, viewport.Height, 2);
            // The left panel runs the full 15.4-cell height of the centred block and sits one cell
            // left of the viewport.
            AssertRect(viewport.X - cell, (height - 15.4 * cell) / 2, cell, 15.4 * cell, left);
            // The top and bottom panels share the field's 17-cell width and sit directly above and
            // below the viewport.
            AssertRect(viewport.X, viewport.Y - 2 * cell, 17 * cell, 2 * cell, top);
            AssertRect(viewport.X, viewport.Bottom, 17 * cell, 1.4 * cell, bottom);
        }

        [Fact]
        public void AlignedControlsKeepTheMarginsOfTheirSidesAndStretchingOneAxisKeepsTheOther()
        {
            var panel = new GameFieldPanel { Model = new GameFieldModel(new GameSettings()) };
            panel.Canvas.Size = new Size(1000, 500);
            RectangleRenderer Child(Cylarel.FieldGamesCommonUI.Controls.HorizontalAlignment? horizontal, Cylarel.FieldGamesCommonUI.Controls.VerticalAlignment? vertical)
            {
                // 200 x 100, with margins of 100 left, 50 top, 300 right and 150 bottom.
                return new RectangleRenderer
                {
                    DesiredSize = new Size(0.2, 0.2),
                    HorizontalAlignment = horizontal,
                    VerticalAlignment = vertical,
                    Style = new RectangleStyle { Margin = new Thickness(0.1, 0.1, 0.3, 0.3) }
                };
            }

            // The margins leave a 600 x 300 area from (100, 50). Centring 200 x 100 in it gives
            // (100 + 200, 50 + 100) = (300, 150).
            var centred = Child(Cylarel.FieldGamesCommonUI.Controls.HorizontalAlignment.Center, Cylarel.FieldGamesCommonUI.Controls.VerticalAlignment.Center);
            // With no vertical alignment, the wide child keeps its desired location: 0.4 of the
            // 500-pixel height puts it at y = 200. Stretching only affects the horizontal axis,
            // where it fills the 600-pixel area between the margins.
            var wide = Child(Cylarel.FieldGamesCommonUI.Controls.HorizontalAlignment.Stretch, null);
            wide.DesiredLocation = new Vector2(0, 0.4f);
            // Right alignment puts the child at 700 - 200 = 500. Vertical stretching gives it the
            // full 300-pixel height between the margins.
            var tall = Child(Cylarel.FieldGamesCommonUI.Controls.HorizontalAlignment.Right, Cylarel.FieldGamesCommonUI.Controls.VerticalAlignment.Stretch);
            // The parent asks for the whole canvas, so child positions are compared with its
            // location plus the margin sums.
            var parent = new RectangleRenderer { DesiredSize = new Size(1, 1), Style = new RectangleStyle(), Children = { centred, wide, tall } };

            parent.Measure(panel, panel.Canvas.Size);
            parent.Arrange(panel, panel.Canvas.Size);

            AssertRect(parent.Location.X + 300, parent.Location.Y + 150, 200, 100, centred);
            AssertRect(parent.Location.X + 100, parent.Location.Y + 200, 600, 100, wide);
            AssertRect(parent.Location.X + 500, parent.Location.Y + 50, 200, 300, tall);
        }

        [Fact]
        public void GamePadButtonsGiveTheirCommandsWhenPressedHeldAndReleased()
        {
            var button = new GamePadButtonCommand(Buttons.DPadLeft)
            {
                PressedCommand = DiggerCommand(PlayerAction.MoveLeft),
                HoldCommand = DiggerCommand(PlayerAction.MoveLeft),
                ReleasedCommand = DiggerCommand(PlayerAction.ClearMovememtDirection)
            };
            // GetCommand takes the previous state first and the current state second. Here up then
            // down is a press, down then down is a hold, and down then up is a release.
            var up = new GamePadState();
            var down = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.DPadLeft);
            Assert.Same(button.PressedCommand, button.GetCommand(up, down));
            Assert.Same(button.HoldCommand, button.GetCommand(down, down));
            Assert.Same(button.ReleasedCommand, button.GetCommand(down, up));
            // A button that is up in both states gives no command at all.
            Assert.Null(button.GetCommand(up, up));
        }

        [Fact]
        public void PointerPressAndReleaseOnAClickableRegionExecuteItsCommandsAndClickAButton()
        {
            var executor = new RecordingExecutor();
            // The executor records each executed command's CommandParameters, so the final list
            // shows both which commands ran and in what order.
            var panel = new GameFieldPanel { Model = new GameFieldModel(new GameSettings()) { TopLevelCommandsExecutor = executor } };
            var dockedPanel = new TestPanel(Dock.Top, new Size(0, 2));
            var button = new Button { Command = new GameObjectCommand { CommandParameters = "button" }, TopLevelCommandsExecutor = executor, Style = new ButtonStyle() };
            dockedPanel.Children.Add(button);
            // The region covers the whole docked panel in unit coordinates. Its release command
            // should run only for pointers that miss the button.
            dockedPanel.ClickableRegions.Add(new ClickableRegion(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) })
            {
                PointerReleasedCommand = new GameObjectCommand { CommandParameters = "region" }
            });
            panel.DockedPanels.Add(dockedPanel);
            panel.Canvas.Size = new Size(1280, 720);
            panel.UpdateLayout(panel);
            var pointer = new MouseCommandManager();

            // The button's centre also lies inside the panel-wide square. FindRegion takes the
            // first match, so the button's own region must come first in GetClickableRegions for
            // this to hit the button.
            var onButton = FindRegion(panel, button.Location + new Vector2(button.Size.Width / 2, button.Size.Height / 2));
            pointer.ExecuteCommand(panel, onButton.Owner, onButton.PointerPressedCommand);
            Assert.True(button.IsPressed);
            // A press only puts the button into its pressed state. Its command runs on release.
            Assert.Empty(executor.Executed);
            pointer.ExecuteCommand(panel, onButton.Owner, onButton.PointerReleasedCommand);
            Assert.False(button.IsPressed);

            // Two pixels in from the panel's corner is outside the button, which TestPanel centres
            // at half the panel's size, so only the square region contains this point.
            var besideButton = FindRegion(panel, dockedPanel.Location + new Vector2(2, 2));
            pointer.ExecuteCommand(panel, besideButton.Owner, besideButton.PointerReleasedCommand);

            Assert.Equal(new object[] { "button", "region" }, executor.Executed);
        }

        [Fact]
        public void SettingsResultsAndTheCurrentGameAreSavedToAndLoadedFromTheDataFolder()
        {
            // A new GUID folder for each run keeps saves from earlier runs from being read back.
            var dataFolder = Path.Combine(Path.GetTempPath(), "digger-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("DIGGER_DATA_DIR", dataFolder);
            ApplicationData.CreateApplicationDataHandler = () => new DroidApplicationData();
            // Running the engine for a while leaves a game in progress, so there is a current game
            // to save and reload.
            var game = new EngineHarness(EngineHarness.NoEnemies, "DE......E");
            game.Run(600, PlayerAction.MoveRight);
            game.Model.Settings.PlaySound = false;
            game.Model.Settings.NumberOfApplicationRuns = 7;
            game.Model.LoadResults(new ResultCollection { new Result { Name = "Ann", Score = 1200 } }.ToStoreString());

            // A save that cannot be written (a folder holds its name) loses only itself.
            Directory.CreateDirectory(Path.Combine(dataFolder, "app_", game.Model.GameFileName));
            // The folder created above sits where the save file should go. The writes after this
            // one must still succeed.
            game.Model.SaveGame();
            game.Model.SaveSettings();
            game.Model.WriteResultsToStorage();
            game.Model.SaveCurrentGame();
            // The saves go through the storage writer thread. That thread is stopped before the
            // files are read back below.
            StorageExtensions.StopWritingThread();

            // A fresh model with default settings proves that the values come from disk and not
            // from the first model.
            var loaded = new GameFieldModel(new GameSettings());
            loaded.Initialize();
            loaded.LoadSettings();
            loaded.ReadResultsFromStorage();
            Assert.True(loaded.LoadCurrentGame());
            Assert.False(loaded.Settings.PlaySound);
            Assert.Equal(7, loaded.Settings.NumberOfApplicationRuns);
            Assert.Equal("Ann", Assert.Single(loaded.Results).Name);
            Assert.Equal(game.Model.PretenderBar.Value, loaded.PretenderBar.Value);
            // Files are written into the "app_" subfolder of the data folder.
            Assert.True(File.Exists(Path.Combine(dataFolder, "app_", game.Model.CurrentGameFileName)));
        }

        [Fact]
        public void SoundsQueuedByTheModelArePlayedThroughThePanelOnlyWhenSoundIsOn()
        {
            // OpenAL reads the native environment: no sound card here, so mix to nothing.
            setenv("ALSOFT_DRIVERS", "null", 0);
            var content = new ContentManager(new GameServiceContainer(), ContentFolder());
            var panel = new GameFieldPanel { Model = new GameFieldModel(new GameSettings()) };
            // The panel looks songs up by name, so the song is registered under the same key the
            // animator queues.
            panel.SoundFiles["DiggerDies"] = content.Load<Song>("DiggerDies");
            var animator = new SoundAnimator();

            panel.Model.Settings.PlaySound = false;
            // With sound off, a queued sound is dropped when rendered and the player stays
            // stopped.
            animator.PlaySound("DiggerDies", false);
            animator.Render(panel, null, new GameTime());
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);

            panel.Model.Settings.PlaySound = true;
            animator.PlaySound("DiggerDies", false);
            // PlaySound only queues the sound. Nothing plays until the animator is rendered.
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);
            animator.Render(panel, null, new GameTime());
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Assert.Equal("DiggerDies", MediaPlayer.Queue.ActiveSong.Name);

            // Stopping the background player takes effect on the next render.
            animator.StopBackgroundPlayer();
            animator.Render(panel, null, new GameTime());
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);
        }

        /// <summary>
        /// The POSIX setenv from the C library, called directly so that the change reaches the
        /// process's native environment.
        /// </summary>
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        /// <summary>
        /// Compares the renderer's pixel location and size with the expected values to two decimal
        /// places.
        /// </summary>
        private static void AssertRect(double x, double y, double width, double height, UIElementRenderer renderer)
        {
            Assert.Equal(x, renderer.Location.X, 2);
            Assert.Equal(y, renderer.Location.Y, 2);
            Assert.Equal(width, renderer.Size.Width, 2);
            Assert.Equal(height, renderer.Size.Height, 2);
        }

        /// <summary>
        /// Climbs from the build output folder until a parent holds the game project's folder, then
        /// returns that project's Content folder.
        /// </summary>
        private static string ContentFolder()
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(folder.FullName, "001_Digger")))
            {
                folder = folder.Parent;
            }

            return Path.Combine(folder.FullName, "001_Digger", "Content");
        }

        private static GameObjectCommand DiggerCommand(PlayerAction action)
        {
            // The command is addressed by the engine's Digger type name and carries the player
            // action as its parameter, matching how the game builds its game pad commands.
            return new GameObjectCommand { Name = typeof(Cylarel.Digger.Engine.Digger).Name, CommandParameters = action };
        }

        private static ClickableRegion FindRegion(BaseGamePanel panel, Vector2 location)
        {
            // Searches every docked panel's clickable regions and returns the first one that
            // contains the pixel point. It throws if no region contains it.
            return panel.DockedPanels.SelectMany(p => p.GetClickableRegions()).First(r => r.Contains(location));
        }

        /// <summary>
        /// A docked panel of a fixed number of cells, with a centred button when it has one.
        /// </summary>
        private class TestPanel : DockedPanelRenderer
        {
            /// <summary>
            /// The panel's size in cells, reported to GameFieldPanel's layout through
            /// GetSizeInCells.
            /// </summary>
            private readonly Size cells;

            public TestPanel(Dock dock, Size cells)
            {
                this.cells = cells;
                Style = new DockedPanelStyle { Dock = dock };
            }

            public override Size GetSizeInCells() => cells;

            public override void Measure(BaseGamePanel gamePanel, Size availableSize)
            {
                // Before the base measure, every child is centred and given half of the panel's
                // desired size. This is how the button ends up in the middle with room around it.
                foreach (var child in Children)
                {
                    child.HorizontalAlignment = Cylarel.FieldGamesCommonUI.Controls.HorizontalAlignment.Center;
                    child.VerticalAlignment = Cylarel.FieldGamesCommonUI.Controls.VerticalAlignment.Center;
                    child.DesiredSize = new Size(DesiredSize.Width / 2, DesiredSize.Height / 2);
                }

                base.Measure(gamePanel, availableSize);
            }
        }

        private class RecordingExecutor : ICommandExecutor
        {
            public List<object> Executed { get; } = new List<object>();

            /// <summary>
            /// Accepts every command, so nothing is filtered before it is recorded.
            /// </summary>
            public bool CanExecute(GameObjectCommand command) => true;

            public void Execute(GameObjectCommand command) => Executed.Add(command.CommandParameters);
        }

        /// <summary>
        /// An animator that draws nothing and plays its queued sounds when rendered, as the game's animators do.
        /// </summary>
        private class SoundAnimator : BaseAnimator
        {
            /// <summary>
            /// Never reports a collision, since this animator has no shape.
            /// </summary>
            public override bool IntersectWith(IObjectAnimator otherObject, double toleranceLevel) => false;

            /// <summary>
            /// Rendering only plays whatever sounds have been queued, which lets the sound check
            /// drive playback one render at a time.
            /// </summary>
            public override void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime) => PlaySound(gamePanel);

            public override void UpdateAnimationSettings(object updateParameters)
            {
            }

            public override void UpdateAppearance(BaseGamePanel gamePanel, TimeSpan elapsedTime)
            {
            }

            public override void UpdatePosition()
            {
            }
        }
    }
}
