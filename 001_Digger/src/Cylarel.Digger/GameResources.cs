/*
 * Loads and hands out the game's art and audio. LoadResources fills static tables of background
 * sprite sheets, per-type sprite sheets, Spine resources, songs and sound effects. The getters
 * later look entries up by the runtime type of a game object, or pick a random background. These
 * tables are shared static state, so LoadResources must run before any getter; GetBackground in
 * particular indexes the loaded backgrounds. Sprite parameters are keyed by Type while loaded
 * sheets are keyed by the type's full name, and both lookups match the exact type only, not its
 * base types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Audio;
using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesBaseModel;
using Cylarel.Digger.Engine;

namespace Cylarel.Digger {
  public static class GameResources
  {
    /// <summary>
    /// Shared generator, used only to choose which loaded background GetBackground returns.
    /// </summary>
    private static Random rnd = new Random();

    #region BackgroundImages
    /// <summary>
    /// Candidate backgrounds in loading order. On low memory only a leading part of this array is
    /// loaded, so the first entry is loaded in every case.
    /// </summary>
    private static readonly string[] backgroundImages
      = new string[] { "gold-background-1", "gold-background-2", "gold-background-3", 
                       "gold-background-4","gold-background-5"};
    #endregion

    #region BackgroundSounds
    /// <summary>
    /// Each name serves both as a content asset name and as the key in the panel's SoundFiles
    /// table.
    /// </summary>
    private static readonly string[] backgroundSounds
      = new string[] { GameSettings.BackgroundSound, GameSettings.DiggerDiesSound };
    #endregion

    private static readonly List<SpriteSheet> backgroundSpriteSheets = new List<SpriteSheet>();
    private static readonly string BackgroundMask = "background-mask";

    #region GameObjectAnimationParameters
    /// <summary>
    /// Frame parameters for objects animated by plain sprite sheets. LoadGameObjectSpriteSheets
    /// loads each ImageUri once and passes the same parameter object into the resulting sheet.
    /// </summary>
    private static readonly Dictionary<Type, AnimatorParameters> gameObjectAnimationParameters
      = new Dictionary<Type, AnimatorParameters>()
      {
        { typeof(Bonus), new AnimatorParameters() {
          ImageUri = "Bonus", 
          SpriteDuration = TimeSpan.MaxValue,
          SpriteSize = new Size(1000.0f/4, 281.0f)
        } },
        { typeof(Bullet), new AnimatorParameters() {
          ImageUri = "BulletMovement7", 
          SpriteDuration = GameTimings.Bullet.AnimationDuration, 
          SpriteSize = new Size(160.0f, 160.0f)
        } },
        { typeof(Emerald), new AnimatorParameters() {
          ImageUri = "Emerald", 
          SpriteDuration = TimeSpan.MaxValue,
          SpriteSize = new Size(888.0f/8, 107.0f)
        } }
      };
    #endregion

    #region GameObjectSpriteSheets
    /// <summary>
    /// Filled from gameObjectAnimationParameters and keyed by Type.FullName. It is empty until
    /// LoadResources runs, so lookups before then return null.
    /// </summary>
    private static readonly Dictionary<string, SpriteSheet> gameObjectSpriteSheets 
      = new Dictionary<string, SpriteSheet>();
    #endregion

    #region GameObjectSpineResources
    /// <summary>
    /// Objects drawn with Spine skeletons instead of sprite sheets; LoadSpineContent loads each
    /// entry's own content.
    /// </summary>
    private static readonly Dictionary<Type, SpineObjectResources> gameObjectSpineResources
      = new Dictionary<Type, SpineObjectResources>()
      {
        { typeof(Engine.Digger), new SpineObjectResources("Spine", "digger", "digger", false) },
        { typeof(Enemy), new SpineObjectResources("Spine", "leprechaun", "leprechaun", false) },
        { typeof(Gold), new SpineObjectResources("Spine", "potofgold", "potofgold", false) }
      };
    #endregion

    private static readonly string[] soundEffects
      = new string[] { GameSettings.DiggerFireSound, GameSettings.GoldBrokenSound };
    
    /// <summary>
    /// Returns null for a null type or for any type without an entry, such as Gold, which only has
    /// a Spine entry.
    /// </summary>
    public static AnimatorParameters GetAnimationParameters(Type gameObjectType)
    {
      AnimatorParameters parameters = null;

      if (gameObjectType != null)
      {
        gameObjectAnimationParameters.TryGetValue(gameObjectType, out parameters);
      }

      return parameters;
    }

    public static SpriteSheet BackgroundMaskSpriteSheet { get; private set; }

    /// <summary>
    /// With one loaded background it is returned directly; otherwise any loaded one may be picked,
    /// so successive calls can return different sheets.
    /// </summary>
    public static SpriteSheet GetBackground()
    {
      if (backgroundSpriteSheets.Count <= 1)
      {
        return backgroundSpriteSheets[0];
      }
      else
      {
        return backgroundSpriteSheets[rnd.Next(backgroundSpriteSheets.Count)];
      }
    }

    /// <summary>
    /// Looks up by the animated object's runtime type name. A null animator, a null object or an
    /// unregistered type yields null instead of throwing.
    /// </summary>
    public static SpriteSheet GetSpriteSheet(MovingObjectAnimator animator)
    {
      SpriteSheet sheet = null;

      if (animator?.AnimatedObject != null)
      {
        string fullTypeName = animator.AnimatedObject.GetType().FullName;

        if (!string.IsNullOrEmpty(fullTypeName))
        {
          gameObjectSpriteSheets.TryGetValue(fullTypeName, out sheet);
        }
      }

      return sheet;
    }
    
    public static SpriteSheet GetSpriteSheet(Type gameObjectType)
    {
      SpriteSheet sheet = null;

      if (gameObjectType != null)
      {
        string fullTypeName = gameObjectType.FullName;

        if (!string.IsNullOrEmpty(fullTypeName))
        {
          gameObjectSpriteSheets.TryGetValue(fullTypeName, out sheet);
        }
      }

      return sheet;
    }
    
    /// <summary>
    /// Keyed by exact runtime type, so a subclass of Enemy, for example, finds no entry and gets
    /// null.
    /// </summary>
    public static SpineObjectResources GetSpineResource(SpineObjectAnimator animator)
    {
      SpineObjectResources resources = null;

      if (animator?.AnimatedObject != null)
      {
        gameObjectSpineResources.TryGetValue(animator.AnimatedObject.GetType(), out resources);
      }

      return resources;
    }

    /// <summary>
    /// The background step needs an AndroidGameActivity registered in gameField.Services and a
    /// GameFieldModel as the panel's Model, otherwise the service lookup or the cast fails.
    /// </summary>
    public static void LoadResources(ContentManager content, GameFieldPanel gameField)
    {
      LoadBackgroundSpriteSheets(content, gameField);
      LoadGameObjectSpriteSheets(content);
      LoadSpineContent(content, gameField);
      LoadBackgroundSounds(content, gameField);
      LoadSoundEffects(content, gameField);

      DiggerTexture = content.Load<Texture2D>("DiggerCar_256x256");
    }

    public static Texture2D DiggerTexture { get; private set; }

    private static void LoadBackgroundSounds(ContentManager content, GameFieldPanel gameField)
    {
      foreach (string soundName in backgroundSounds)
      {
        Song sound = content.Load<Song>(soundName);
        // The indexer assignment overwrites an earlier entry with the same name instead of
        // throwing on a duplicate key.
        gameField.SoundFiles[soundName] = sound;
      }
    }

    private static void LoadBackgroundSpriteSheets(ContentManager content, GameFieldPanel gameField)
    {
      int backgroundCount = backgroundImages.Length;
      // Reads free device memory to decide how many backgrounds to load. If no ActivityManager is
      // obtained, all five are loaded.
      var activityManager = gameField.Services.GetService<AndroidGameActivity>().GetSystemService(Android.Content.Context.ActivityService) as Android.App.ActivityManager;

      if (activityManager != null) {
        var memoryInfo = new Android.App.ActivityManager.MemoryInfo();
        activityManager.GetMemoryInfo (memoryInfo);

        // AvailMem is in bytes. For example, 280,000,000 is below 350,000,000, not above
        // 300,000,000 but above 270,000,000, so three backgrounds load. Any value of 350,000,000
        // or more keeps all five, and 240,000,000 or less keeps only the first.
        if (memoryInfo.AvailMem < 350000000) {
          if (memoryInfo.AvailMem > 300000000) {
            backgroundCount = 4;
          } else if (memoryInfo.AvailMem > 270000000) {
            backgroundCount = 3;
          } else if (memoryInfo.AvailMem > 240000000) {
            backgroundCount = 2;
          } else {
            backgroundCount = 1;
          }
        }
      }

      GameFieldModel fieldModel = (GameFieldModel)gameField.Model;

      for (int i = 0; i < backgroundCount; i++) {
        string imageName = backgroundImages[i];
        Texture2D image = content.Load<Texture2D>(imageName);

        // SpriteSize is image pixels per field cell. A 1024x768 image on a 16x12 field gives a
        // sprite size of 64x64.
        AnimatorParameters backgroundParameters = new AnimatorParameters()
        {
          SpriteDuration = TimeSpan.MaxValue,
          SpriteSize = new Size(
            (float)image.Width / fieldModel.Width,
            (float)image.Height / fieldModel.Height)
        };

        backgroundSpriteSheets.Add(new SpriteSheet(image, backgroundParameters));
      }

      Texture2D maskImage = content.Load<Texture2D>(BackgroundMask);

      // The mask uses a fixed 100x100 sprite size instead of one scaled to the field.
      AnimatorParameters maskParameters = new AnimatorParameters() {
        SpriteDuration = TimeSpan.MaxValue,
        SpriteSize = new Size(
          100.0f,
          100.0f)
      };

      BackgroundMaskSpriteSheet = new SpriteSheet(maskImage, maskParameters);
    }

    private static void LoadGameObjectSpriteSheets(ContentManager content)
    {
      foreach (KeyValuePair<Type, AnimatorParameters> animationParameters in gameObjectAnimationParameters)
      {
        string fullTypeName = animationParameters.Key.FullName;

        if (!string.IsNullOrEmpty(fullTypeName))
        {
          Texture2D image = content.Load<Texture2D>(animationParameters.Value.ImageUri);
          // Types whose FullName is null or empty are skipped, so they get no sheet and
          // GetSpriteSheet returns null for them.
          gameObjectSpriteSheets[fullTypeName] = new SpriteSheet(image, animationParameters.Value);
        }
      }
    }
    
    private static void LoadSoundEffects(ContentManager content, GameFieldPanel gameField)
    {
      foreach (string soundName in soundEffects)
      {
        SoundEffect sound = content.Load<SoundEffect>(soundName);
        gameField.SoundEffects[soundName] = sound;
      }
    }

    private static void LoadSpineContent(ContentManager content, GameFieldPanel gameField)
    {
      foreach (SpineObjectResources resources in gameObjectSpineResources.Values)
      {
        resources.Load(gameField, content, 1f);
      }
    }
  }
}
