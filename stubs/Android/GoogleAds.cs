// Stand-in for Google Mobile Ads (Android.Gms.Ads): only the members that the Digger code calls. No ad network is
// reached: the banner prints its request and loads nothing.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        /// <summary>
        /// Only prints the code it is given; the real Mobile Ads SDK starts its ad services here,
        /// which this stub leaves out.
        /// </summary>
        public static void Initialize(Context context, string applicationCode)
        {
            Console.WriteLine("[Ads] Mobile Ads initialized for " + applicationCode);
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize FullBanner = new AdSize(468, 60);
        public static readonly AdSize Leaderboard = new AdSize(728, 90);

        /// <summary>Full width (-1), height chosen by the screen (-2: not known before it is shown).</summary>
        public static readonly AdSize SmartBanner = new AdSize(-1, -2);

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public override string ToString()
        {
            return this == SmartBanner ? "smart_banner" : Width + "x" + Height;
        }
    }

    public class AdRequest
    {
        private AdRequest(IReadOnlyList<string> testDevices)
        {
            TestDevices = testDevices;
        }

        public IReadOnlyList<string> TestDevices { get; }

        public override string ToString()
        {
            return "AdRequest (test devices: " + string.Join(", ", TestDevices) + ")";
        }

        public class Builder
        {
            private readonly List<string> testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(testDevices.ToArray());
            }
        }
    }

    public class AdView : ViewGroup
    {
        public AdView(Context context) : base(context)
        {
        }

        public string AdUnitId { get; set; }
        public AdSize AdSize { get; set; }

        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("[Ads] Banner " + AdUnitId + " " + AdSize + ": " + request + "; no ad network here, nothing loaded");
        }
    }
}
