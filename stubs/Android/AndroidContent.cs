// Stand-in for the Android OS (Android.Content): only the members that the Digger code calls. Files live under a
// data folder on this machine, the package name comes from the app's Properties/AndroidManifest.xml.
using System;
using System.IO;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    /// <summary>
    /// Contexts, intents and package lookups for the Digger code: app files go under a local data
    /// folder, and most of what an intent carries is dropped.
    /// </summary>
    public enum FileCreationMode
    {
        Private = 0
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        ResetTaskIfNeeded = 0x200000
    }

    public class Context
    {
        public const string ActivityService = "activity";

        private static readonly Lazy<string> packageName = new Lazy<string>(() => XDocument.Load(
            Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Root.Attribute("package").Value);

        /// <summary>
        /// The data folder of the app: the environment variable DIGGER_DATA_DIR when set, else
        /// $XDG_DATA_HOME (or ~/.local/share) + /Digger.
        /// </summary>
        private static string DataDirectory
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("DIGGER_DATA_DIR");
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Digger")
                    : folder;
            }
        }

        public AssetManager Assets { get; } = new AssetManager();

        public Resources Resources => Resources.Instance;

        public string PackageName => packageName.Value;

        public PackageManager PackageManager { get; } = new PackageManager();

        public Context ApplicationContext => Application.Context;

        /// <summary>The folder app_&lt;name&gt; in the data folder, created when missing.</summary>
        public Java.IO.File GetDir(string name, FileCreationMode mode)
        {
            var path = Path.Combine(DataDirectory, "app_" + name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public object GetSystemService(string name)
        {
            // Any name other than the activity service gives null here, unlike Android, which also
            // returns its other system services.
            return name == ActivityService ? new ActivityManager() : null;
        }
    }

    public class ComponentName
    {
        public ComponentName(string package, string className)
        {
        }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent()
        {
        }

        /// <summary>
        /// The action is dropped in this stub; Android keeps it on the intent.
        /// </summary>
        public Intent(string action, Android.Net.Uri uri)
        {
            Data = uri;
        }

        /// <summary>An intent for the activity class <paramref name="type"/>.</summary>
        public Intent(Context packageContext, Type type)
        {
            ActivityType = type;
        }

        public Android.Net.Uri Data { get; }
        public Type ActivityType { get; }
        public Bundle Extras { get; } = new Bundle();

        /// <summary>
        /// The flags are ignored here, unlike Android, which adds them to the intent.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags)
        {
            return this;
        }

        /// <summary>
        /// The component is ignored here, unlike Android, which makes it the intent's target.
        /// </summary>
        public Intent SetComponent(ComponentName component)
        {
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras.PutString(name, value);
            return this;
        }

        public string GetStringExtra(string name)
        {
            return Extras.GetString(name);
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        SingleInstance = 3
    }

    public enum ScreenOrientation
    {
        FullUser = 13
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenLayout = 0x100,
        ScreenSize = 0x400
    }

    public class ApplicationInfo
    {
        public string PackageName { get; set; }
    }

    public class ActivityInfo
    {
        public string Name { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public class ResolveInfo
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    public class PackageManager
    {
        /// <summary>The activities that can handle the intent: none, no other app is installed here.</summary>
        public System.Collections.Generic.IList<ResolveInfo> QueryIntentActivities(Intent intent, int flags)
        {
            return new ResolveInfo[0];
        }
    }
}
