// Stand-in for Firebase Analytics (Firebase.Analytics): only the members that the Digger code calls. Events are
// printed, not sent.
using System;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public class FirebaseAnalytics
    {
        private static readonly FirebaseAnalytics instance = new FirebaseAnalytics();

        public static FirebaseAnalytics GetInstance(Context context)
        {
            return instance;
        }

        /// <summary>Prints "[Analytics] &lt;name&gt;" and each parameter as key=value.</summary>
        public void LogEvent(string name, Bundle parameters)
        {
            Console.WriteLine("[Analytics] " + name + string.Concat(parameters.KeySet().Select(k => " " + k + "=" + parameters.Get(k))));
        }
    }
}
