/*
 * Hosts the game on Android. OnCreate builds DiggerGame, registers this activity in the game's
 * services, overlays a top banner ad on the game view and starts the game loop. Lifecycle
 * callbacks pause the model on stop and unpause it on resume. A result from a launched activity
 * either applies the returned settings or calls PauseOrResumeGame(false).
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using Cylarel.Digger.Engine;
using Android.Gms.Ads;
using Android.Content.Res;
using Cylarel.FieldGamesCommonUI.IO;

namespace Cylarel.Digger {
	[Activity(
    Label = "@string/ApplicationName",
    MainLauncher = true,
    Icon = "@drawable/icon",
		Theme = "@style/Theme.Splash",
		AlwaysRetainTaskState = true,
		LaunchMode = Android.Content.PM.LaunchMode.SingleInstance,
    ScreenOrientation = Android.Content.PM.ScreenOrientation.FullUser,
		ConfigurationChanges = Android.Content.PM.ConfigChanges.Keyboard |
		                       Android.Content.PM.ConfigChanges.KeyboardHidden |
		                       Android.Content.PM.ConfigChanges.Orientation |
		                       Android.Content.PM.ConfigChanges.ScreenLayout |
		                       Android.Content.PM.ConfigChanges.ScreenSize)]

	public class MainActivity : AndroidGameActivity {
    const string AdMobApplicationId = "ADMOB_APPLICATION_ID";
    const string AdUnitId = "ADMOB_AD_UNIT_ID";
    private const string TEST_DEVICE_ID = "TEST_DEVICE_ID_2";
    AdView adView;

    private DiggerGame diggerGame;

    /// <summary>
    /// Falls back to 50 when the chosen ad size reports a height of zero or less.
    /// </summary>
    internal float AdHeight => this.adView.AdSize.Height > 0 ? this.adView.AdSize.Height : 50;

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
    {
      base.OnActivityResult(requestCode, resultCode, data);

      // Only a successful result is read for the settings string stored under
      // DiggerGame.GameSettingsExtra; every other result code goes to PauseOrResumeGame(false).
      if (resultCode == Result.Ok)
      {
        string settings = data.GetStringExtra(DiggerGame.GameSettingsExtra);
        diggerGame.UpdateSettings(settings);
      }
      else
      {
        diggerGame.PauseOrResumeGame(false);
      }
    }

    protected override void OnCreate(Bundle bundle) {
      base.OnCreate(bundle);

      // Set before DiggerGame is constructed, so application data created from then on uses the
      // Android handler.
      ApplicationData.CreateApplicationDataHandler = () => new DroidApplicationData();

      diggerGame = new DiggerGame();
      // Must be registered before Run, because GameResources.LoadBackgroundSpriteSheets fetches
      // this activity from these services to read available memory.
      diggerGame.Services.AddService<AndroidGameActivity>(this);

      CreateAds(diggerGame);

      diggerGame.Run();
    }

    protected override void OnResume() {
      base.OnResume();
      diggerGame.Panel.Model.IsPaused = false;
    }

    protected override void OnStop()
    {
      base.OnStop();

      // The storage writing thread is stopped before pausing each time the activity is stopped.
      StorageExtensions.StopWritingThread();
      diggerGame.Panel.Model.IsPaused = true;
    }

    private void CreateAds(DiggerGame game)
    {
      // A FrameLayout stacks its children, so the ads panel added after the game view is drawn
      // over the view's top edge instead of shrinking it.
      FrameLayout layout = new FrameLayout(this) {
      };

      LinearLayout adsPanel = new LinearLayout(this) {
        Orientation = Orientation.Vertical,
      };
      adsPanel.SetGravity(GravityFlags.Top | GravityFlags.FillHorizontal);

      this.adView = new AdView(this) {
        AdUnitId = AdUnitId,
        AdSize = this.GetAdSize(),
      };

      adsPanel.AddView(this.adView);

      layout.AddView(game.Services.GetService<View>());
      layout.AddView(adsPanel);

      this.SetContentView(layout);

      // Initialize the Mobile Ads SDK.
      MobileAds.Initialize(this.ApplicationContext, AdMobApplicationId);

      // Request an ad
      try
      {
        var adRequest = new AdRequest.Builder()
          .AddTestDevice("TEST_DEVICE_ID_1")
          .AddTestDevice(TEST_DEVICE_ID)
          .Build();

        // Any exception while building or loading the request is swallowed, so the game keeps
        // running without an ad.
        this.adView.LoadAd(adRequest);
      }
      catch (System.Exception)
      {
      }
    }

    private AdSize GetAdSize()
    {
      // For example, a 600x400 dp screen fails the 728 check but passes 468x60, giving FullBanner.
      // A width under 320 dp keeps SmartBanner.
      var config = this.Resources.Configuration;

      var adSize = AdSize.SmartBanner;

      var dpWidth = config.ScreenWidthDp;
      var dpHeight = config.ScreenHeightDp;

      // use the largest banner that fits the screen
      if (dpWidth >= 728 && dpHeight >= 90)
      {
        adSize = AdSize.Leaderboard;
      }
      else if (dpWidth >= 468 && dpHeight >= 60)
      {
        adSize = AdSize.FullBanner;
      }
      else if (dpWidth >= 320 && dpHeight >= 50)
      {
        adSize = AdSize.Banner;
      }

      return adSize;
    }
  }
}
