/*
 * Drives the app's Android-facing screens through AppHarness: each test clicks popups or holds
 * keys on the X display, and supplies the dialog answers the app reads from the console by
 * swapping Console.In with a StringReader just before the action that opens the dialog. Results
 * are checked on the game model, popup visibility, the media player state, the printed output and
 * the settings file saved in the data folder. LoseAllLives plays a game to its end, and StartAtRun
 * starts the app with a chosen run count. The settings file is checked only after the harness is
 * disposed, since disposal runs the activity's stop, which flushes the saves.
 */
using System;
using System.IO;
using System.Linq;
using Cylarel.Digger;
using Cylarel.Digger.Engine;
using Cylarel.Digger.Popups;
using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesCommonUI.Controls;
using Cylarel.FieldGamesCommonUI.ResultList;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Digger.Tests
{
    /// <summary>
    /// The Android screens the game opens (settings, name and rate dialogs, help), answered on the terminal.
    /// </summary>
    [Collection("Graphics")]
    public class AndroidScreenTests
    {
        private const string StoreAddress = "[Android] Open https://play.google.com/store/apps/details?id=com.cylarel.digger";

        [Fact]
        public void SettingsTurnTheSoundOffAndTheScreenControlsOnAndLeavingKeepsThem()
        {
            using (var app = new AppHarness())
            {
                app.Click(app.Popup<GameInfoPopup>());
                Assert.Equal(MediaState.Playing, MediaPlayer.State);

                // The answers are read in order by the settings screen that holding T opens; the
                // asserts below show the first two turned sound and the screen controls off.
                Console.SetIn(new StringReader("n\nn\n\nSave\n"));
                // The key stays down for two frames; HoldKey then releases it and runs three more
                // frames.
                app.HoldKey("t", 2);

                Assert.False(app.Model.Settings.PlaySound);
                Assert.False(app.Model.Settings.ShowScreenControls);
                Assert.Equal(Visibility.Hidden, app.Popup<VirtualGameController>().Visibility);
                // Turning sound off stops the music that started when the info popup was clicked.
                Assert.NotEqual(MediaState.Playing, MediaPlayer.State);
                Assert.False(app.Model.IsPaused);

                // The settings button is found by its command among the command panel's
                // grandchildren, not by its position.
                var configure = app.Panel.DockedPanels.OfType<CommandPanel>().Single().Children.SelectMany(c => c.Children).OfType<Button>()
                    .First(b => b.Command == MainCommands.ShowSettingsCommand);
                Console.SetIn(new StringReader("\ny\n\n1\n"));
                app.Click(configure);
                Assert.Equal(Visibility.Visible, app.Popup<VirtualGameController>().Visibility);

                // These answers differ from the saved ones, but leaving with back keeps the
                // settings: sound stays off, the controls stay on and the best results count stays
                // at 10.
                Console.SetIn(new StringReader("y\nn\n5\nback\n"));
                app.Click(configure);

                Assert.False(app.Model.IsPaused);
                Assert.False(app.Model.Settings.PlaySound);
                Assert.True(app.Model.Settings.ShowScreenControls);
                Assert.Equal(10, app.Model.Settings.BestResultsCount);
            }

            // This is read after the using block because the settings file is written only when
            // the harness is disposed.
            Assert.Contains("\"PlaySound\":false", ReadSavedSettings());
        }

        [Fact]
        public void AtGameOverTheNameDialogPutsTheResultIntoTheListAndOnTheChampionBarCancelKeepsTheListAndClearEmptiesIt()
        {
            using (var app = new AppHarness())
            {
                app.Click(app.Popup<GameInfoPopup>());
                // The name dialog shown at game over reads the name, and the Continue answer
                // stores it.
                Console.SetIn(new StringReader("Jürgen\nContinue\n"));
                // 700 is the score then expected in the result list and on the champion bar.
                LoseAllLives(app, 700);

                Assert.Equal(Visibility.Visible, app.Popup<GameInfoPopup>().Visibility);
                Assert.Contains(app.Model.Results, r => r.Name == "Jürgen" && r.Score == 700);
                Assert.Equal("Jürgen", app.Model.ChampionBar.UserName);
                // Two more frames run before the result list renderer's items are checked.
                app.Frames(2);
                Assert.Contains(app.Popup<GameInfoPopup>().ResultListRenderer.Children.OfType<ResultListItemRenderer>(), i => i.NameTextBlock.Text == "Jürgen");

                // Cancel drops this result, so the list still holds only the first one.
                Console.SetIn(new StringReader("Nobody\nCancel\n"));
                LoseAllLives(app, 50);

                Assert.Single(app.Model.Results);
                Assert.Contains("[Android] Dialog: Enter your name", app.Output);

                // The result list's only button clears every result.
                app.Click(app.Popup<GameInfoPopup>().ResultListRenderer.Children.OfType<Button>().Single());
                Assert.Empty(app.Model.Results);
            }
        }

        [Fact]
        public void AfterTenRunsTheRateDialogFollowsTheNameDialog()
        {
            // Rate now: the store's web address (no market app here), and never again.
            using (var app = StartAtRun(10))
            {
                // The first answer is the name and the second is a further answer; the third is
                // the rate dialog's choice.
                Console.SetIn(new StringReader("Ann\n1\nRate now\n"));
                LoseAllLives(app, 300);

                // With no market app present, the store opens as a web address.
                Assert.Contains(StoreAddress, app.Output);
                Assert.True(app.Model.Settings.IsRated);
            }

            // Remind me later: asked again ten runs later, not before.
            using (var app = StartAtRun(10))
            {
                Console.SetIn(new StringReader("Ann\n1\nRemind me later\n"));
                LoseAllLives(app, 300);
                Assert.False(app.Model.Settings.IsRated);

                // Nineteen runs is fewer than ten after the reminder, so no rate dialog is
                // expected.
                app.Model.Settings.NumberOfApplicationRuns = 19;
                // Only what is printed after this length is searched, so earlier dialogs do not
                // count.
                var before = app.Output.Length;
                Console.SetIn(new StringReader("Ann\n1\n"));
                LoseAllLives(app, 300);
                Assert.DoesNotContain("Rate now", app.Output.Substring(before));

                // At twenty runs, ten after the reminder, the rate dialog shows again.
                app.Model.Settings.NumberOfApplicationRuns = 20;
                Console.SetIn(new StringReader("Ann\n1\nDo not show again\n"));
                LoseAllLives(app, 300);
                Assert.Contains("Dialog answered: Do not show again", app.Output);
                Assert.True(app.Model.Settings.IsRated);

                // Don't show again: never asked any more.
                app.Model.Settings.NumberOfApplicationRuns = 40;
                before = app.Output.Length;
                Console.SetIn(new StringReader("Ann\n1\n"));
                LoseAllLives(app, 300);
                Assert.DoesNotContain("Rate now", app.Output.Substring(before));
            }
        }

        [Fact]
        public void TheHelpButtonPrintsTheHelpPageAddress()
        {
            using (var app = new AppHarness())
            {
                var help = app.Popup<GameInfoPopup>().Children.SelectMany(c => c.Children).SelectMany(c => c.Children).OfType<Button>().First(b => b.Name == "HelpButton");
                app.Click(help);

                Assert.Contains("[Android] Open http://www.gamehelp.example/Digger/DiggerHelp.aspx", app.Output);
            }
        }

        /// <summary>
        /// Starts the app whose saved settings count the given number of runs, this one included.
        /// </summary>
        private static AppHarness StartAtRun(int run)
        {
            var dataFolder = Path.Combine(Path.GetTempPath(), "digger-app-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dataFolder, "app_"));
            // The saved count is one lower because starting the app counts this run too.
            File.WriteAllText(Path.Combine(dataFolder, "app_", "appSettings.dat"), new GameSettings { NumberOfApplicationRuns = run - 1 }.ToStoreString());
            var app = new AppHarness(dataFolder);
            app.Click(app.Popup<GameInfoPopup>());
            return app;
        }

        /// <summary>
        /// Restarts the game, scores the given points, then lets a Nobbin beside the digger take each life, continuing after each death
        /// as the C key does, until the game is over (the info popup shows).
        /// </summary>
        private static void LoseAllLives(AppHarness app, int score)
        {
            app.Run(() =>
            {
                app.Game.Execute(MainCommands.RestartGameCommand);
                app.Model.IncreaseScore(score);
            });
            // Each pass is one death, and the loop ends once the model pauses at game over; ten
            // deaths without an end fail the test.
            for (var death = 0; app.Model.IsPaused == false; death++)
            {
                Assert.True(death < 10, "the game did not end");
                app.Run(() =>
                {
                    app.Game.Execute(MainCommands.ContinueCommand);
                    // A Nobbin is placed one cell to the right of the digger, and the 40 frames
                    // below give it time to take the life.
                    app.Model.CreateEnemy(EneyMode.Nobbin, app.Digger.Cell + Cylarel.FieldGamesBaseModel.Coordinates.Right, null);
                });
                app.Frames(40);
            }
        }

        private static string ReadSavedSettings()
        {
            // AppHarness sets this variable to its own data folder, so it points to the most
            // recently created harness.
            var folder = Environment.GetEnvironmentVariable("DIGGER_DATA_DIR");
            return File.ReadAllText(Path.Combine(folder, "app_", "appSettings.dat"));
        }
    }
}
