using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Cylarel.Digger;
using Cylarel.Digger.Engine;
using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesCommonUI.Controls;
using Cylarel.FieldGamesCommonUI.Input;
using Cylarel.FieldGamesCommonUI.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace Digger.Tests
{
    /// <summary>
    /// Starts the app as MainActivity.OnCreate does (a window under Xvfb), but runs the game a frame at a time on the
    /// graphics thread, so that a test can act between frames; what the app prints is kept.
    /// </summary>
    public sealed class AppHarness : IDisposable
    {
        private readonly StringWriter output = new StringWriter();

        public AppHarness(string dataFolder = null)
        {
            // A fresh temp folder unless one is given. Passing one lets a second harness reopen
            // the first one's saves.
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "digger-app-" + Guid.NewGuid().ToString("N"));
            // Set before the app starts. ReadSavedSettings reads the same variable back.
            Environment.SetEnvironmentVariable("DIGGER_DATA_DIR", DataFolder);
            // All console output is captured from here on into Output, including the "[Android]",
            // "[Ads]" and "[Analytics]" lines the tests look for.
            Console.SetOut(output);
            Run(() =>
            {
                Activity = new MainActivity();
                Android.App.Application.Context = Activity;
                ApplicationData.CreateApplicationDataHandler = () => new DroidApplicationData();
                Game = new DiggerGame();
                Game.Services.AddService<Microsoft.Xna.Framework.AndroidGameActivity>(Activity);
                // The activity keeps its game in a private field. It is set by reflection so the
                // activity holds this game just as if it had created it itself.
                typeof(MainActivity).GetField("diggerGame", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Activity, Game);
                typeof(MainActivity).GetMethod("CreateAds", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Activity, new object[] { Game });
                Game.RunOneFrame();

                // MonoGame's run loop shows the window first; only a shown window gets the keys.
                var showWindow = typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Sdl+Window").GetField("Show", BindingFlags.Public | BindingFlags.Static);
                ((Delegate)showWindow.GetValue(null)).DynamicInvoke(Game.Window.Handle);
            });
            // Ten frames let the start screen settle before a test acts.
            Frames(10);
        }

        public MainActivity Activity { get; private set; }

        public string DataFolder { get; }

        public DiggerGame Game { get; private set; }

        public GameFieldModel Model => (GameFieldModel)Game.Panel.Model;

        public GameFieldPanel Panel => Game.Panel;

        public string Output => output.ToString();

        public Cylarel.Digger.Engine.Digger Digger => Model.AllObjects.OfType<Cylarel.Digger.Engine.Digger>().Single();

        public T Popup<T>() where T : PopupWindow => Panel.PopupWindows.OfType<T>().Single();

        /// <summary>
        /// Stops the app as the host does when its window closes: the activity's OnStop, which flushes the saves.
        /// </summary>
        public void Dispose()
        {
            Run(() =>
            {
                // OnStop runs before Game.Dispose, while the game still exists.
                new Android.App.Instrumentation().CallActivityOnStop(Activity);
                Game.Dispose();
            });
        }

        /// <summary>
        /// Runs the given number of frames (each about 1/60 s of game time), first handing the window's events
        /// (keys) to MonoGame as its run loop does.
        /// </summary>
        public void Frames(int count)
        {
            Run(() =>
            {
                // MonoGame's platform and its private SdlRunLoop take the pending SDL events.
                // Without this pump, keys sent by xdotool never reach the game.
                var platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
                var pumpEvents = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
                for (var i = 0; i < count; i++)
                {
                    pumpEvents.Invoke(platform, null);
                    Game.RunOneFrame();
                }
            });
        }

        /// <summary>
        /// Clicks (presses and releases the pointer on) the topmost clickable region at the location, as the mouse does.
        /// </summary>
        public void Click(Vector2 location)
        {
            Run(() =>
            {
                var region = Panel.GetRegionByLocation(location);
                var pointer = new MouseCommandManager();
                // Some regions have no press command; for those only the release runs.
                if (region.PointerPressedCommand != null)
                {
                    pointer.ExecuteCommand(Panel, region.Owner, region.PointerPressedCommand);
                }

                pointer.ExecuteCommand(Panel, region.Owner, region.PointerReleasedCommand);
            });
            // Two frames let the click take effect before the test checks it.
            Frames(2);
        }

        /// <summary>
        /// Clicks the centre of the element.
        /// </summary>
        public void Click(UIElementRenderer element) => Click(element.Location + new Vector2(element.Size.Width / 2, element.Size.Height / 2));

        /// <summary>
        /// Holds a key of the X display down for the given time while the game runs, as a player does.
        /// </summary>
        public void HoldKey(string key, int frames)
        {
            XdoTool("keydown " + key);
            Frames(frames);
            XdoTool("keyup " + key);
            // Three more frames so the game sees the key-up.
            Frames(3);
        }

        public void Run(Action action) => GraphicsThread.Run(action);

        private void XdoTool(string arguments)
        {
            var window = Game.Window.ClientBounds;
            // The pointer is first moved one pixel inside the window, so the key events go to the
            // game's window.
            using (var process = Process.Start("xdotool", $"mousemove {window.X + 1} {window.Y + 1} {arguments}"))
            {
                // A hung xdotool fails the test after 10 s instead of blocking it.
                Assert.True(process.WaitForExit(10000), "xdotool " + arguments);
            }
        }
    }
}
