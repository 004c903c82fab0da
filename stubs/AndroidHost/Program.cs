// Stand-in for the Android launcher: does the host's part and no more. It finds the app's activity marked
// [Activity(MainLauncher = true)] in Digger.dll, creates it, makes it the application context and calls its lifecycle:
// OnCreate (the game runs inside it until its window closes: DesktopGL's Game.Run blocks), then OnStop.
using System;
using System.Linq;
using System.Reflection;
using Android.App;

namespace AndroidHost
{
    internal static class Program
    {
        private static void Main()
        {
            var activityType = Assembly.Load("Digger").GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(activityType);
            Application.Context = activity;

            var instrumentation = new Instrumentation();
            instrumentation.CallActivityOnCreate(activity, null);
            instrumentation.CallActivityOnStop(activity);
            Console.WriteLine($"[Android] {activityType.Name} stopped");
        }
    }
}
