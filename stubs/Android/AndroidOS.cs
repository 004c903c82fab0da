// Stand-in for the Android OS (Android.OS, Android.Net, Android.Util): only the members that the Digger code calls.
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>Named values.</summary>
    public class Bundle
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public void PutLong(string key, long value)
        {
            values[key] = value;
        }

        public string GetString(string key)
        {
            values.TryGetValue(key, out var value);
            return value as string;
        }

        public object Get(string key)
        {
            values.TryGetValue(key, out var value);
            return value;
        }

        public ICollection<string> KeySet()
        {
            return values.Keys;
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            // A null string gives a Uri whose ToString is null in this stub, unlike Android, whose
            // Uri.parse throws for null.
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return text;
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        /// <summary>Pixels per density-independent pixel.</summary>
        public float Density { get; set; }
    }
}
