// Stand-in for the Android OS (Android.App): only the members that the Digger code calls. Android's screens are
// answered on the terminal: Activity.StartActivity prints what it would open, StartActivityForResult shows the
// started activity's views and AlertDialog.Show the dialog on stdout and read the answers from Console.In.
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Application : Context
    {
        private static Context context;

        /// <summary>The app's context: the one the host set (the started activity), else a plain one.</summary>
        public static Context Context
        {
            get => context ?? (context = new Context());
            set => context = value;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class ActivityManager
    {
        /// <summary>Fills <paramref name="outInfo"/> with this machine's memory (from /proc/meminfo).</summary>
        public void GetMemoryInfo(MemoryInfo outInfo)
        {
            var lines = File.ReadAllLines("/proc/meminfo");
            long Kilobytes(string key) => long.Parse(lines.First(l => l.StartsWith(key + ":")).Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]);
            outInfo.AvailMem = Kilobytes("MemAvailable") * 1024;
        }

        public class MemoryInfo
        {
            /// <summary>Available memory in bytes.</summary>
            public long AvailMem { get; set; }
        }
    }

    /// <summary>Calls an activity's lifecycle methods, as the system does (used by the host).</summary>
    public class Instrumentation
    {
        public void CallActivityOnCreate(Activity activity, Bundle icicle)
        {
            activity.OnCreate(icicle);
        }

        public void CallActivityOnStop(Activity activity)
        {
            activity.OnStop();
        }
    }

    public class Activity : Context
    {
        private Result resultCode = Result.Canceled;
        private Intent resultData;

        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        /// <summary>The view given to SetContentView.</summary>
        public View ContentView { get; private set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnStop()
        {
        }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public void SetContentView(View view)
        {
            ContentView = view;
        }

        public void SetResult(Result resultCode, Intent data)
        {
            this.resultCode = resultCode;
            resultData = data;
        }

        public void Finish()
        {
            IsFinishing = true;
        }

        /// <summary>Sends the app to the background: here only printed.</summary>
        public bool MoveTaskToBack(bool nonRoot)
        {
            Console.WriteLine("[Android] Move task to back");
            return true;
        }

        /// <summary>Prints the address a VIEW intent would open; an intent for an activity class starts it.</summary>
        public void StartActivity(Intent intent)
        {
            if (intent.ActivityType != null)
            {
                Run(intent);
            }
            else
            {
                Console.WriteLine("[Android] Open " + intent.Data);
            }
        }

        /// <summary>
        /// Starts the activity class of the intent, lets the person answer it on the terminal until it finishes,
        /// then calls OnActivityResult with the result it set (Canceled and null when none).
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            var started = Run(intent);
            OnActivityResult(requestCode, started.resultCode, started.resultData);
        }

        private static Activity Run(Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.ActivityType);
            activity.Intent = intent;
            activity.OnCreate(null);
            while (!activity.IsFinishing)
            {
                Console.WriteLine("[Android] Activity " + intent.ActivityType.Name);
                var views = Terminal.Print(activity.ContentView, "  ");
                if (!Terminal.Answer(views))
                {
                    activity.Finish();
                }
            }

            Console.WriteLine("[Android] Activity " + intent.ActivityType.Name + " finished: " + activity.resultCode);
            return activity;
        }
    }

    public class AlertDialog
    {
        private readonly Builder builder;

        private AlertDialog(Builder builder)
        {
            this.builder = builder;
        }

        /// <summary>
        /// Shows the dialog on the terminal and waits (modal): prints title, message, field and buttons, reads a line
        /// for the field (empty keeps its text) and a line choosing a button (number or text), then runs that
        /// button's handler. At the end of input the negative button is chosen (none when there is none).
        /// </summary>
        public void Show()
        {
            var buttons = new[] { (Which: -1, builder.Positive.Text, builder.Positive.Handler),
                (Which: -3, builder.Neutral.Text, builder.Neutral.Handler),
                (Which: -2, builder.Negative.Text, builder.Negative.Handler) }.Where(b => b.Text != null).ToArray();
            Console.WriteLine("[Android] Dialog: " + builder.Title);
            if (builder.Message != null)
            {
                Console.WriteLine(builder.Message);
            }

            var index = -1;
            if (!(builder.View is EditText field) || Terminal.AskText(field))
            {
                index = Terminal.Choose(buttons.Select(b => b.Text).ToArray(), false);
            }

            var button = index >= 0 ? buttons[index] : buttons.FirstOrDefault(b => b.Which == -2);
            Console.WriteLine("[Android] Dialog answered: " + (button.Text ?? "nothing"));
            button.Handler?.Invoke(this, new DialogClickEventArgs(button.Which));
        }

        public class Builder
        {
            public Builder(Context context, int themeResId)
            {
            }

            public string Title { get; private set; }
            public string Message { get; private set; }
            public View View { get; private set; }
            internal (string Text, EventHandler<DialogClickEventArgs> Handler) Positive, Negative, Neutral;

            public Builder SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                Message = message;
                return this;
            }

            public Builder SetView(View view)
            {
                View = view;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                Positive = (text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                Negative = (text, handler);
                return this;
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                Neutral = (text, handler);
                return this;
            }

            public AlertDialog Create()
            {
                return new AlertDialog(this);
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}
