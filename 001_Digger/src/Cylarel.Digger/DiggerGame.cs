/*
 * Runs the Digger game on Android. The constructor builds a GameFieldPanel around a
 * GameFieldModel, adds the popups, docked bars and keyboard and gamepad bindings, and subscribes
 * to the model's events. LoadContent then loads resources, the level files, settings and the saved
 * game, and rebuilds the current layer. The model calls back into this class in three ways: as
 * command executor, through Execute; as disruptor, through DisposeObject; and through events that
 * create engine objects, switch popups, save state and log analytics. Pause state lives in the
 * model's IsPaused flag, the processingLevelCompleted field and the two popups' visibility.
 * PauseOrResumeBackgroundMusic must run after IsPaused changes so the music follows it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Firebase.Analytics;
using Cylarel.Digger.Engine;
using Cylarel.Digger.Popups;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI;
using Cylarel.FieldGamesCommonUI.Controls;
using Cylarel.FieldGamesCommonUI.Input;
using Cylarel.FieldGamesCommonUI.IO;
using Cylarel.FieldGamesCommonUI.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Cylarel.Digger
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class DiggerGame : Game, ICommandExecutor, IDisruptor
    {
        #region Fields

        /// <summary>
        /// The key for the settings string extra.
        /// </summary>
        public const string GameSettingsExtra = "GameSettingsExtra";

        /// <summary>
        /// Created in LoadContent and used by Draw for a single Begin/End pass around Panel.Render
        /// each frame.
        /// </summary>
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Shown while the game is paused outside a level transition; Execute treats it being
        /// visible as "not running".
        /// </summary>
        private readonly GameInfoPopup gameInfoPopup;
        /// <summary>
        /// Shown between levels while processingLevelCompleted is true, and hidden again when
        /// PauseOrResumeGame(false) starts the next level.
        /// </summary>
        private readonly NextLevel nextLevelPopup;
        /// <summary>
        /// On-screen controls whose visibility follows the ShowScreenControls setting, set both at
        /// load and on every settings update.
        /// </summary>
        private readonly VirtualGameController virtualGameController;
        /// <summary>
        /// True from Model_LevelCompleted until the next level is started; while set, a resume
        /// request advances the level instead of just hiding the info popup.
        /// </summary>
        private bool processingLevelCompleted;
        /// <summary>
        /// Replaced with GameResources.GetBackground at load and before each new level; Earth
        /// animators read it in both Model_CellModelLoaded and InitializeAnimator.
        /// </summary>
        private SpriteSheet backgroundSpriteSheet;
        /// <summary>
        /// Assigned in LoadSpineContent and passed to every Spine-based animator built here
        /// (Digger, Enemy, Gold).
        /// </summary>
        private Effect spineEffect;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the panel that display the game.
        /// </summary>
        internal GameFieldPanel Panel { get; }

        /// <summary>
        /// Gets a value indicating whether you should request user rates.
        /// </summary>
        private bool ShowRateDialog
        {
            get
            {
                // The prompt is first due once the run counter reaches 10 and it has never been
                // shown, e.g. run 10 gives true. After "remind later" at run 12,
                // LastRunWhenRateMeDialogHasBeenShown is 12 and IsRated is false, so it is due
                // again at run 22. "Rate now" and "don't show again" set IsRated to true, which
                // makes both clauses false from then on.
                return (!Panel.Model.Settings.IsRateMeDialogHasBeenShown && Panel.Model.Settings.NumberOfApplicationRuns >= 10) ||
                 (Panel.Model.Settings.IsRateMeDialogHasBeenShown && !Panel.Model.Settings.IsRated &&
                  Panel.Model.Settings.NumberOfApplicationRuns - Panel.Model.Settings.LastRunWhenRateMeDialogHasBeenShown >= 10);
            }
        }

        #endregion Properties

        #region ICommandExecutor Members

        public void Execute(GameObjectCommand command)
        {
            // The "as" cast gives null for any parameter that is not a TopLevelActions, so such
            // commands fall through with no effect, matching CanExecute.
            TopLevelActions? parameter = command.CommandParameters as TopLevelActions?;
            // "Running" means the popup for the current phase is hidden: the info popup during
            // play, or the next-level popup during a level transition.
            bool gameIsRunning = (!processingLevelCompleted && gameInfoPopup.Visibility == Visibility.Hidden)
                || (processingLevelCompleted && nextLevelPopup.Visibility == Visibility.Hidden);
            if (parameter != null)
            {
                switch (parameter.Value)
                {
                    case TopLevelActions.ShowSettings:
                        ShowSettings();
                        break;
                    case TopLevelActions.Help:
                        Help();
                        break;
                    case TopLevelActions.Resume:
                        PauseOrResumeGame(false);
                        break;
                    case TopLevelActions.Pause:
                        // Pause toggles. While running it pauses and shows the info popup. With
                        // the popup already up, gameIsRunning is false, so it resumes. If the
                        // next-level popup is showing, that resume starts the next level.
                        PauseOrResumeGame(gameIsRunning);
                        break;
                    case TopLevelActions.Save:
                        break;
                    case TopLevelActions.Load:
                        break;
                    case TopLevelActions.Continue:
                        // Continue is honoured only when neither popup is visible, so it cannot
                        // skip the pause screen or a level transition.
                        if (nextLevelPopup.Visibility == Visibility.Hidden && gameInfoPopup.Visibility == Visibility.Hidden)
                        {
                            // The model stays paused only for the duration of
                            // ContinueAfterDiggerDeath and is unpaused right after.
                            Panel.Model.IsPaused = true;
                            ((GameFieldModel)Panel.Model).ContinueAfterDiggerDeath();
                            Panel.Model.IsPaused = false;
                            // IsPaused is now false, so this restarts the background sound.
                            PauseOrResumeBackgroundMusic();
                        }
                        break;
                    case TopLevelActions.ReloadLevel:
                        // Rebuilds the current layer, then resumes. If a level transition is in
                        // progress, that resume also saves level state and reloads with a fresh
                        // background.
                        Panel.Model.IsPaused = true;
                        ReloadLayer();
                        PauseOrResumeGame(false);
                        break;
                    case TopLevelActions.RestartGame:
                        // The restarted game is saved at once, so a later LoadCurrentGame starts
                        // from the fresh state rather than the old one.
                        Panel.Model.IsPaused = true;
                        RestartGame();
                        Panel.Model.SaveCurrentGame();
                        PauseOrResumeGame(false);
                        break;
                    case TopLevelActions.ShowBestResults:
                        break;
                    case TopLevelActions.SoundEffectsOnOff:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Creates the animator for the game object.
        /// </summary>
        /// <param name="gameField">The game field panel.</param>
        /// <param name="gameObject">The game object.</param>
        /// <returns>The created animator.</returns>
        private IObjectAnimator CreateAnimator(BaseGamePanel gameField, BaseAnimatedObject gameObject)
        {
            // Factory handed to the panel as CreateAnimator. Any object type not matched below
            // gets a null animator.
            IObjectAnimator animator = null;
            if (gameObject is Engine.Bonus)
            {
                animator = new BonusAnimator(GameResources.GetAnimationParameters(typeof(Engine.Bonus)));
            }
            else if (gameObject is Engine.Bullet)
            {
                // A bullet's start position is offset by 0.375 on the second coordinate when it
                // moves horizontally and on the first coordinate when it moves vertically.
                BulletAnimator bulletAnimator = new BulletAnimator(GameResources.GetAnimationParameters(typeof(Engine.Bullet)));
                ((CellAnimatorMeasure)bulletAnimator.AnimationMeasure).StartPosition =
                    (gameObject as Bullet).MovingDirection.IsHorisontal ? new Position(0, 0.375) : new Position(0.375, 0);
                animator = bulletAnimator;
            }
            else if (gameObject is CellFrame)
            {
                // Cell frames use default animator parameters rather than ones from GameResources.
                animator = new CellFrameAnimator(new AnimatorParameters());
            }
            else if (gameObject is Engine.Digger)
            {
                // Spine-based animators take the panel and the shared effect instead of animation
                // parameters; their skeleton resource is attached later in InitializeAnimator.
                animator = new DiggerAnimator(Panel, spineEffect);
            }
            else if (gameObject is Engine.Enemy)
            {
                animator = new EnemyAnimator(Panel, spineEffect);
            }

            return animator;
        }

        /// <summary>
        /// Creates a digger animation command.
        /// </summary>
        /// <param name="action">The action to be performed digger.</param>
        /// <returns>The created digger animation command.</returns>
        private GameObjectCommand CreateDiggerCommand(PlayerAction action)
        {
            // The command name is the Digger type name, the same name given to the Digger created
            // in Model_CellModelLoaded, so these commands address that object.
            return new GameObjectCommand()
            {
                Name = typeof(Engine.Digger).Name,
                CommandParameters = action
            };
        }

        /// <summary>
        /// Initializes game object animator.
        /// </summary>
        /// <param name="gameField">The game field.</param>
        /// <param name="gameObject">The game object.</param>
        private void InitializeAnimator(BaseGamePanel gameField, BaseAnimatedObject gameObject)
        {
            // Sprite animators get a sprite sheet and Spine animators get a skeleton resource.
            // Since ReloadLayer and RestartGame run this for every object, a new
            // backgroundSpriteSheet reaches Earth cells only through those calls.
            if (gameObject.Animator is MovingObjectAnimator animator)
            {
                if (animator is EarthAnimator earthAnimator)
                {
                    // Earth uses the current level background plus a shared mask sheet, rather
                    // than a sheet looked up per animator type.
                    earthAnimator.SetupSpriteAnimation(backgroundSpriteSheet);
                    earthAnimator.BackgroundMaskSpriteSheet = GameResources.BackgroundMaskSpriteSheet;
                }
                else
                {
                    animator.SetupSpriteAnimation(GameResources.GetSpriteSheet(animator));
                }
                ((animator as ControlRenderer)?.Style as UIElementStyle)?.LoadResources(gameField);
                animator.UpdateAnimationSettings(null);
            }
            else if (gameObject.Animator is SpineObjectAnimator spineAnimator)
            {
                spineAnimator.SetupAnimation(GameResources.GetSpineResource(spineAnimator));
            }
        }

        /// <summary>
        /// Handles the CellModelLoaded event of the Model control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ValueChangedEventArgs&lt;CellModel&gt;"/> instance containing
        /// event data.</param>
        private void Model_CellModelLoaded(object sender,
                                           ValueChangedEventArgs<CellModel> e)
        {
            // Turns each loaded cell into an engine object by its state. A null NewValue, or a
            // state not listed here, creates nothing.
            if(e.NewValue != null)
            {
                var gameModel = (GameFieldModel)Panel.Model;
                switch(e.NewValue.State)
                {
                    case CellState.Bonus:
                        gameModel.CreateBonus(e.NewValue.Coordinates, new BonusAnimator(GameResources
                                                                                        .GetAnimationParameters(
                                                                                            typeof(Engine.Bonus))));
                        break;
                    case CellState.Digger:
                        // The Digger is given its type name as object name so commands from
                        // CreateDiggerCommand reach it. Emerald and Gold also get ZIndex 2; Earth
                        // is given no ZIndex here.
                        gameModel.AddAnimatedObject(new Engine.Digger(typeof(Engine.Digger).Name, gameModel,
                                                                      GameTimings.Digger.MovementDuration,
                                                                      new DiggerAnimator(Panel, spineEffect))
                                                        {
                                                            Cell = e.NewValue.Coordinates,
                                                            ZIndex = 2
                                                        });
                        break;
                    case CellState.Earth:
                        // Static objects take TimeSpan.MaxValue as their duration. Earth names
                        // carry the cell coordinates, so each cell gets a distinct name.
                        gameModel.AddStaticObject(new Engine.Earth($"Earth[{e.NewValue.Coordinates}]", gameModel,
                                                                   TimeSpan.MaxValue,
                                                                   new EarthAnimator(backgroundSpriteSheet
                                                                                            .AnimatorParameters))
                                                      {
                                                          Cell = e.NewValue.Coordinates,
                                                          State = EarthState.Filled
                                                      });
                        break;
                    case CellState.Emerald:
                        gameModel.AddStaticObject(new Engine.Emerald($"Emerald[{e.NewValue.Coordinates}]", gameModel,
                                                                     TimeSpan.MaxValue,
                                                                     new EmeraldAnimator(GameResources
                                                                                            .GetAnimationParameters(
                                                                                                typeof(Engine
                                                                                                         .Emerald))))
                                                        {
                                                            Cell = e.NewValue.Coordinates,
                                                            ZIndex = 2
                                                        });
                        break;
                    case CellState.Gold:
                        gameModel.AddAnimatedObject(new Engine.Gold($"Gold[{e.NewValue.Coordinates}]", gameModel,
                                                                    GameTimings.Gold.MovementDuration,
                                                                    new GoldAnimator(Panel, spineEffect))
                                                        {
                                                            Cell = e.NewValue.Coordinates,
                                                            ZIndex = 2
                                                        });
                        break;
                    case CellState.Hobbin:
                        // Hobbin and Nobbin cells differ only in the mode passed to CreateEnemy.
                        gameModel.CreateEnemy(EneyMode.Hobbin, e.NewValue.Coordinates,
                                              new EnemyAnimator(Panel, spineEffect));
                        break;
                    case CellState.Nobbin:
                        gameModel.CreateEnemy(EneyMode.Nobbin, e.NewValue.Coordinates,
                                              new EnemyAnimator(Panel, spineEffect));
                        break;
                }
            }
        }

        /// <summary>
        /// Setup the model gamepad commands.
        /// </summary>
        private void SetupGamePadCommands()
        {
            // Player one's D-pad moves the digger on press and while held, and clears the
            // direction on release. The shoulder and trigger fire, and the face and Start buttons
            // issue top-level commands on release.
            GamePadCommandManager gamePadCommands = new GamePadCommandManager() { PlayerIndex = PlayerIndex.One };
            gamePadCommands.AddCommands(new GamePadButtonCommand(Buttons.DPadDown)
            {
                PressedCommand = CreateDiggerCommand(PlayerAction.MoveDown),
                ReleasedCommand = CreateDiggerCommand(PlayerAction.ClearMovememtDirection),
                HoldCommand = CreateDiggerCommand(PlayerAction.MoveDown)
            });

            gamePadCommands.AddCommands(new GamePadButtonCommand(Buttons.DPadLeft)
            {
                PressedCommand = CreateDiggerCommand(PlayerAction.MoveLeft),
                ReleasedCommand = CreateDiggerCommand(PlayerAction.ClearMovememtDirection),
                HoldCommand = CreateDiggerCommand(PlayerAction.MoveLeft)
            });

            gamePadCommands.AddCommands(new GamePadButtonCommand(Buttons.DPadRight)
            {
                PressedCommand = CreateDiggerCommand(PlayerAction.MoveRight),
                ReleasedCommand = CreateDiggerCommand(PlayerAction.ClearMovememtDirection),
                HoldCommand = CreateDiggerCommand(PlayerAction.MoveRight)
            });

            gamePadCommands.AddCommands(new GamePadButtonCommand(Buttons.DPadUp)
            {
                PressedCommand = CreateDiggerCommand(PlayerAction.MoveUp),
                ReleasedCommand = CreateDiggerCommand(PlayerAction.ClearMovememtDirection),
                HoldCommand = CreateDiggerCommand(PlayerAction.MoveUp)
            });

            // Firing sets only a pressed command; no hold or release command is set.
            gamePadCommands.AddCommands(new GamePadButtonCommand(Buttons.RightShoulder)
            {
                PressedCommand = CreateDiggerCommand(PlayerAction.Fire),
            });
            gamePadCommands.AddCommands(new GamePadButtonCommand(Buttons.RightTrigger)
            {
                PressedCommand = CreateDiggerCommand(PlayerAction.Fire),
            });
            // Start sends the pause command, which Execute treats as a toggle.
            gamePadCommands.AddCommands(new GamePadButtonCommand(Buttons.Start)
            {
                ReleasedCommand = MainCommands.PauseCommand,
            });
            gamePadCommands.AddCommands(new GamePadButtonCommand(Buttons.A)
            {
                ReleasedCommand = MainCommands.ContinueCommand,
            });
            gamePadCommands.AddCommands(new GamePadButtonCommand(Buttons.Y)
            {
                ReleasedCommand = MainCommands.ReloadLevelCommand,
            });
            gamePadCommands.AddCommands(new GamePadButtonCommand(Buttons.X)
            {
                ReleasedCommand = MainCommands.RestartGameCommand,
            });

            Panel.AddGamePadCommandManager(gamePadCommands);
        }

        /// <summary>
        /// Setup the model keyboard commands.
        /// </summary>
        private void SetupKeyboardCommands()
        {
            // WASD mirrors the D-pad: move on press and hold, clear the direction on release.
            Panel.AddKeyboardCommands(new KeyboardCommands(Keys.A)
            {
                PressedCommand = CreateDiggerCommand(PlayerAction.MoveLeft),
                ReleasedCommand = CreateDiggerCommand(PlayerAction.ClearMovememtDirection),
                HoldCommand = CreateDiggerCommand(PlayerAction.MoveLeft)
            });
            Panel.AddKeyboardCommands(new KeyboardCommands(Keys.W)
            {
                PressedCommand = CreateDiggerCommand(PlayerAction.MoveUp),
                ReleasedCommand = CreateDiggerCommand(PlayerAction.ClearMovememtDirection),
                HoldCommand = CreateDiggerCommand(PlayerAction.MoveUp)
            });
            Panel.AddKeyboardCommands(new KeyboardCommands(Keys.D)
            {
                PressedCommand = CreateDiggerCommand(PlayerAction.MoveRight),
                ReleasedCommand = CreateDiggerCommand(PlayerAction.ClearMovememtDirection),
                HoldCommand = CreateDiggerCommand(PlayerAction.MoveRight)
            });
            Panel.AddKeyboardCommands(new KeyboardCommands(Keys.S)
            {
                PressedCommand = CreateDiggerCommand(PlayerAction.MoveDown),
                ReleasedCommand = CreateDiggerCommand(PlayerAction.ClearMovememtDirection),
                HoldCommand = CreateDiggerCommand(PlayerAction.MoveDown)
            });

            Panel.AddKeyboardCommands(new KeyboardCommands(Keys.Space)
            {
                PressedCommand = CreateDiggerCommand(PlayerAction.Fire),
            });
            // C continues, R reloads the level, P toggles pause, O resumes and T opens settings,
            // each on release; Space fires on press.
            Panel.AddKeyboardCommands(new KeyboardCommands(Keys.C)
            {
                ReleasedCommand = MainCommands.ContinueCommand,
            });
            Panel.AddKeyboardCommands(new KeyboardCommands(Keys.R)
            {
                ReleasedCommand = MainCommands.ReloadLevelCommand,
            });
            Panel.AddKeyboardCommands(new KeyboardCommands(Keys.P)
            {
                ReleasedCommand = MainCommands.PauseCommand,
            });
            Panel.AddKeyboardCommands(new KeyboardCommands(Keys.O)
            {
                ReleasedCommand = MainCommands.ResumeCommand,
            });
            Panel.AddKeyboardCommands(new KeyboardCommands(Keys.T)
            {
                ReleasedCommand = MainCommands.ShowSettingsCommand,
            });
        }
        #endregion ICommandExecutor Members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DiggerGame"/> class.
        /// </summary>
        public DiggerGame()
        {
            Content.RootDirectory = "Content";
            // The model starts paused. With this class as its Disruptor and
            // TopLevelCommandsExecutor, it routes object disposal to DisposeObject and top-level
            // commands to Execute. The Depth24Stencil8 format provides the stencil buffer that
            // Draw clears each frame.
            Panel = new GameFieldPanel()
            {
                Model = new GameFieldModel(new GameSettings())
                {
                    Disruptor = this,
                    TopLevelCommandsExecutor = this,
                    IsPaused = true
                },
                CreateAnimator = CreateAnimator,
                InitializeAnimator = InitializeAnimator,
                Graphics = new GraphicsDeviceManager(this)
                {
                    PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8
                },
                Content = Content
            };
            // Each popup is built around the same model the panel holds.
            virtualGameController = new VirtualGameController(Panel.Model);
            Panel.PopupWindows.Add(virtualGameController);

            gameInfoPopup = new GameInfoPopup(Panel.Model, this);
            Panel.PopupWindows.Add(gameInfoPopup);

            // The next-level popup starts hidden explicitly; the info popup keeps the visibility
            // it is constructed with.
            nextLevelPopup = new NextLevel(this) { Visibility = Visibility.Hidden };
            Panel.PopupWindows.Add(nextLevelPopup);

            GameFieldModel model = (GameFieldModel)Panel.Model;

            // Handlers are attached before model.Initialize, so events raised during
            // initialization reach them.
            model.CellModelLoaded += Model_CellModelLoaded;
            model.GameOver += Model_GameOver;
            model.RequestUserName += Model_RequestUserName;
            model.PropertyChanged += Model_PropertyChanged;
            model.LevelCompleted += Model_LevelCompleted;
            model.Initialize();
            Panel.Graphics.IsFullScreen = true;
            // Resizes and orientation changes both run UpdateCanvasSize.
            Window.ClientSizeChanged += Window_ClientSizeChanged;
            Window.OrientationChanged += Window_OrientationChanged;
            InformationPanelRenderer infoPanel = new InformationPanelRenderer(model);
            Panel.DockedPanels.Add(infoPanel);

            // The champion bar shows the model's ChampionBar and the pretender bar its
            // PretenderBar; both get white headers.
            ResultBarRenderer championBar = new ResultBarRenderer()
            {
                Model = Panel.Model.ChampionBar,
                Style = new DefaultResultBarStyle() { Dock = Dock.Top }
            };
            championBar.Style.HeaderStyle.Foreground = new SolidColorBrush(Color.White);
            Panel.DockedPanels.Add(championBar);

            Panel.DockedPanels.Add(new CommandPanel(this) { Style = new DockedPanelStyle() { Dock = Dock.Bottom } });

            ResultBarRenderer pretenderBar = new ResultBarRenderer()
            {
                Model = Panel.Model.PretenderBar,
                Style = new DefaultResultBarStyle() {  Dock = Dock.Bottom }
            };
            pretenderBar.Style.HeaderStyle.Foreground = new SolidColorBrush(Color.White);
            Panel.DockedPanels.Add(pretenderBar);

            // Input bindings are added last, once the panel and its model exist.
            SetupKeyboardCommands();
            SetupGamePadCommands();
        }
        #endregion Constructor
        #region ICommandExecutor Members

        /// <summary>
        /// Accepts exactly the commands that Execute acts on.
        /// </summary>
        public bool CanExecute(GameObjectCommand command)
        {
            return command.CommandParameters is TopLevelActions;
        }

        /// <summary>
        /// Called by the model as its disruptor; disposes the object it is handed.
        /// </summary>
        public void DisposeObject(BaseAnimatedObject gameObject)
        {
            gameObject.Dispose();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Pauses or the resumes game.
        /// </summary>
        /// <param name="gameShouldBePaused">Indicates whether game should be paused.</param>
        public void PauseOrResumeGame(bool gameShouldBePaused)
        {
            // During a level transition, a pause request changes no popup. A resume saves level
            // state, takes a new background and rebuilds the layer, then hides the next-level
            // popup and clears the flag. Outside a transition, the info popup is visible exactly
            // while paused. Both paths then set IsPaused and sync the music.
            if(processingLevelCompleted)
            {
                if(!gameShouldBePaused)
                {
                    //Save level state
                    ((GameFieldModel)Panel.Model).SaveLevelState();
                    //Start next level
                    backgroundSpriteSheet = GameResources.GetBackground();
                    // The background must be replaced before ReloadLayer, because
                    // InitializeAnimator reads it for every Earth cell.
                    ReloadLayer();
                    nextLevelPopup.Visibility = Visibility.Hidden;
                    processingLevelCompleted = false;
                }
            }
            else
            {
                gameInfoPopup.Visibility = gameShouldBePaused ? Visibility.Visible : Visibility.Hidden;
            }
            Panel.Model.IsPaused = gameShouldBePaused;
            PauseOrResumeBackgroundMusic();
        }

        /// <summary>
        /// Updates the game settings.
        /// </summary>
        /// <param name="settingsString">The game settings string.</param>
        public void UpdateSettings(string settingsString)
        {
            // Loads and saves the settings string, refreshes the on-screen controls and
            // re-measures the panel. Resuming then hides the info popup that ShowSettings showed.
            Panel.Model.Settings.LoadFromString(settingsString);
            Panel.Model.SaveSettings();
            virtualGameController.Visibility = Panel.Model.Settings.ShowScreenControls ?
                Visibility.Visible : Visibility.Hidden;
            Panel.InvalidateMeasure(false);
            PauseOrResumeGame(false);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content. Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // MonoGame's base.Initialize calls LoadContent, so the model is paused throughout
            // loading.
            Panel.Model.IsPaused = true;
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // The host is expected to register the activity as a game service. It and the game are
            // copied into the panel's services here and removed again in UnloadContent.
            AndroidGameActivity activity = Services.GetService<AndroidGameActivity>();
            Panel.Services.AddService(activity);
            Panel.Services.AddService<Game>(this);
            // Order matters here. Resources come before the background, and levels and the Spine
            // effect are loaded before ReloadLayer needs them. Settings are read before the run
            // counter is raised and saved.
            GameResources.LoadResources(Content, Panel);
            backgroundSpriteSheet = GameResources.GetBackground();
            LoadLevels();
            LoadSpineContent();
            Panel.LoadResources();
            Panel.Model.ChampionBar.Title = activity.Resources.GetString(Resource.String.champion);
            Panel.Model.PretenderBar.Title = activity.Resources.GetString(Resource.String.pretender);
            Panel.Model.LoadSettings();
            // Each launch adds one to the run count that ShowRateDialog measures.
            Panel.Model.Settings.NumberOfApplicationRuns++;
            Panel.Model.SaveSettings();
            virtualGameController.Visibility = Panel.Model.Settings.ShowScreenControls ?
                Visibility.Visible : Visibility.Hidden;
            Panel.Model.ReadResultsFromStorage();
            // Restores the saved game, then rebuilds its layer. If that leaves no current level,
            // ReloadLayer falls back to RestartGame.
            Panel.Model.LoadCurrentGame();
            ReloadLayer();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// game-specific content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Removes the two services added in LoadContent.
            Panel.Services.RemoveService(typeof(AndroidGameActivity));
            Panel.Services.RemoveService(typeof(Game));
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Nothing updates while the game is inactive. The Back button moves the task to the
            // background instead of exiting.
            if (IsActive)
            {
                // Allows the game to exit.
                if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                {
                    var activity = Services.GetService<AndroidGameActivity>();
                    activity.MoveTaskToBack(true);
                }
                Panel.Update(gameTime);
                base.Update(gameTime);
            }
        }

        /// <summary>
        /// Allows the game to draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Clears the colour target to transparent and the stencil to 0; depth is not cleared
            // since it is not in the options.
            GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.Stencil, Color.Transparent, 0, 0);
            spriteBatch.Begin();
            // The whole panel, including docked bars and popups, is drawn inside this single
            // sprite batch.
            Panel.Render(Panel, spriteBatch,gameTime);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Opens the game help URL.
        /// </summary>
        private void Help()
        {
            // Opens the help page through an ACTION_VIEW intent, so the device's handler for the
            // link shows it.
            AndroidGameActivity activity = Services.GetService<AndroidGameActivity>();
            Android.Net.Uri uri = Android.Net.Uri.Parse("http://www.gamehelp.example/Digger/DiggerHelp.aspx");
            Intent intent = new Intent(Intent.ActionView, uri);
            activity.StartActivity(intent);
        }

        /// <summary>
        /// Loads all game levels.
        /// </summary>
        private void LoadLevels()
        {
            // Loads levels 1 through 8 inclusive, keyed by the same index.
            for(int i = 1; i <= 8; i++)
            {
                LoadLevelContent(i);
            }
        }

        /// <summary>
        /// Loads the level content.
        /// </summary>
        /// <param name="levelIdx">Index of the level.</param>
        private void LoadLevelContent(int levelIdx)
        {
            string fileName = $"Levels/Level_{levelIdx}.xml";
            // The XML is read as plain text and handed to the model unparsed, together with its
            // level index.
            using(var reader = new StreamReader(Android.App.Application.Context.Assets.Open(fileName)))
            {
                string levelContent = reader.ReadToEnd();
                Panel.Model.AddLevelContent(levelIdx, levelContent);
            }
        }

        /// <summary>
        /// Loads the spine content.
        /// </summary>
        private void LoadSpineContent()
        {
            // Sets World to identity and places the View camera at z = 1 looking at the origin
            // with Y up; no projection is set here.
            spineEffect = Content.Load<Effect>("SpineEffect");
            spineEffect.Parameters["World"].SetValue(Matrix.Identity);
            spineEffect.Parameters["View"].SetValue(
                Matrix.CreateLookAt(
                    new Vector3(0, 0, 1),
                    Vector3.Zero,
                    Vector3.Up)
            );
        }

        /// <summary>
        /// Handles the GameOver event of the Model control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Model_GameOver(object sender, EventArgs e)
        {
            // Records results, resets the game, shows the paused info screen and saves, so the
            // next launch starts from the reset game.
            Panel.Model.WriteResultsToStorage();
            Panel.Model.InitGame(true);
            PauseOrResumeGame(true);
            Panel.Model.SaveCurrentGame();
        }

        /// <summary>
        /// Handles the LevelCompleted event of the model control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Model_LevelCompleted(object sender, EventArgs e)
        {
            // Pauses, enters the level-transition state, shows the next-level popup, stops the
            // music and saves the game.
            Panel.Model.IsPaused = true;
            processingLevelCompleted = true;
            nextLevelPopup.Visibility = Visibility.Visible;
            PauseOrResumeBackgroundMusic();
            Panel.Model.SaveCurrentGame();
            //We log an event
            AndroidGameActivity activity = Services.GetService<AndroidGameActivity>();
            GameFieldModel gameModel = (GameFieldModel)this.Panel.Model;
            Bundle bundle = new Bundle();
            // The logged character is the pretender's user name, or the bar title when the name is
            // null or empty; the level id is logged with it.
            bundle.PutString("character", string.IsNullOrEmpty(gameModel.PretenderBar.UserName) ?
                gameModel.PretenderBar.Title : gameModel.PretenderBar.UserName);
            bundle.PutLong("level", gameModel.Level.Id);
            FirebaseAnalytics.GetInstance(activity).LogEvent("level_up", bundle);
        }

        /// <summary>
        /// Handles the PropertyChanged event of the Model control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing
        /// the event data.</param>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Results are written to storage on every change of the Results property.
            if(e.PropertyName == nameof(Panel.Model.Results))
            {
                Panel.Model.WriteResultsToStorage();
            }
        }
        /// <summary>
        /// Handles the RequestUserName event of the Model control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RequestUserNameEventArgs"/> instance containing
        /// the event data.</param>
        private void Model_RequestUserName(object sender,
                                           RequestUserNameEventArgs e)
        {
            // The model is paused and keyboard commands are suppressed while the name dialog is
            // built. A "post_score" event is logged with the character, level and score.
            Panel.Model.IsPaused = true;
            Panel.SuppressKeyboardCommandProcessing();
            AndroidGameActivity activity = Services.GetService<AndroidGameActivity>();
            GameFieldModel gameModel = (GameFieldModel)this.Panel.Model;
            Bundle bundle = new Bundle();
            bundle.PutString("character", string.IsNullOrEmpty(gameModel.PretenderBar.UserName) ?
                gameModel.PretenderBar.Title : gameModel.PretenderBar.UserName);
            bundle.PutLong("level", gameModel.Level.Id);
            bundle.PutLong("score", gameModel.PretenderBar.Value);
            FirebaseAnalytics.GetInstance(activity).LogEvent("post_score", bundle);
            AlertDialog.Builder dlg = new AlertDialog.Builder(activity, Resource.Style.DialogTheme);
            EditText input = new EditText(activity);
            dlg.SetTitle(activity.Resources.GetString(Resource.String.enterYourName));
            dlg.SetView(input);
            dlg.SetPositiveButton(activity.Resources.GetString(Resource.String.str_continue), (dialog, args) =>
            {
                // Confirming stores the typed name and marks it entered. It then either shows the
                // rate prompt, which raises the continue event from its own buttons, or raises the
                // continue event here; each path raises it once.
                e.UserName = input.Text;
                e.Entered = true;
                if(ShowRateDialog)
                {
                    RequestUserRate(e);
                }
                else
                {
                    e.RaiseContinueEvent();
                }
            });
            dlg.SetNegativeButton(activity.Resources.GetString(Resource.String.cancel), (dialog, args) =>
            {
                // Cancel marks the name as not entered and continues at once.
                e.Entered = false;
                e.RaiseContinueEvent();
            });

            // Show returns once the dialog is displayed, so the lines below run before any button
            // is pressed; the model's continuation comes later, through the callbacks.
            dlg.Show();
            Panel.ResumeKeyboardCommandProcessing();
            Panel.Model.IsPaused = false;
        }

        /// <summary>
        /// Opens the application rating.
        /// </summary>
        private void OpenAppRating()
        {
            AndroidGameActivity activity = Services.GetService<AndroidGameActivity>();
            string packageName = activity.PackageName;
            // Uses a market URI so that a store app can handle it.
            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageName));

            bool foundMarketApp = false;
            var possibleMarkets = activity.PackageManager.QueryIntentActivities(intent, 0).ToList();
            foreach(var marketApp in possibleMarkets)
            {
                // Only the handler from the store package named here is used; it is targeted
                // directly by component name.
                if(marketApp.ActivityInfo.ApplicationInfo.PackageName.Equals("com.android.vending"))
                {
                    var marketActivity = marketApp.ActivityInfo;
                    ComponentName cn = new ComponentName(marketActivity.ApplicationInfo.PackageName, marketActivity.Name);
                    // These are standard Android intent flags that control which task the store
                    // activity opens in.
                    intent.AddFlags(ActivityFlags.NewTask |
                        ActivityFlags.ResetTaskIfNeeded | ActivityFlags.ClearTop);
                    intent.SetComponent(cn);
                    activity.StartActivity(intent);
                    foundMarketApp = true;
                    break;
                }
            }

            // With no such handler installed, the store's web page is opened in its place.
            if(!foundMarketApp)
            {
                // Could not find market app
                // switch to the website instead
                Intent webIntent = new Intent(Intent.ActionView,
                    Android.Net.Uri.Parse(@"https://play.google.com/store/apps/details?id=" +
                    packageName));
                activity.StartActivity(webIntent);
            }
        }

        /// <summary>
        /// Resumes or pauses the background music.
        /// </summary>
        private void PauseOrResumeBackgroundMusic()
        {
            // While paused all players are stopped; otherwise the background sound is started
            // again.
            if (Panel.Model.IsPaused)
            {
                Panel.StopPlayers();
            }
            else
            {
                Panel.PlaySound(GameSettings.BackgroundSound, true);
            }
        }

        /// <summary>
        /// Reloads the level layer.
        /// </summary>
        private void ReloadLayer()
        {
            GameFieldModel fieldModel = (GameFieldModel)Panel.Model;
            // With a current level, that level's layer is restarted by id and every object's
            // animator is set up again. Without one, the whole game restarts.
            if(fieldModel.Level != null)
            {
                fieldModel.RestartLayer(fieldModel.Level.Id);
                foreach(var item in fieldModel.AllObjects)
                {
                    InitializeAnimator(Panel, item);
                }
            }
            else
            {
                RestartGame();
            }
        }

        /// <summary>
        /// Restarts the game.
        /// </summary>
        private void RestartGame()
        {
            GameFieldModel fieldModel = (GameFieldModel)Panel.Model;
            // The model rebuilds its objects, and each one then gets its sprite or Spine resources
            // attached.
            fieldModel.RestartGame();
            foreach(var item in fieldModel.AllObjects)
            {
                InitializeAnimator(Panel, item);
            }
        }

        /// <summary>
        /// Asks a user to rate application.
        /// </summary>
        /// <param name="eventArgs">Event arguments.</param>
        private void RequestUserRate(RequestUserNameEventArgs eventArgs)
        {
            // "Rate now" and "don't show again" both set IsRated to true, which stops all later
            // prompts. "Remind later" leaves IsRated false, so the prompt comes back ten runs
            // later. Every button then raises the continue event.
            Panel.Model.IsPaused = true;
            //We have to show a message that user can rate
            AndroidGameActivity activity = Services.GetService<AndroidGameActivity>();
            AlertDialog.Builder dlg = new AlertDialog.Builder(activity, Resource.Style.DialogTheme);
            // The message string is looked up by name at runtime; Android's GetIdentifier returns
            // 0 when no resource of that name exists.
            var stringId = activity.Resources.GetIdentifier("RateGame", "string", activity.PackageName);
            var message = activity.Resources.GetString(stringId);
            dlg.SetMessage(message);
            dlg.SetPositiveButton(activity.Resources.GetString(Resource.String.rateNow), (dialog, args) =>
            {
                SetRatedState(true, true);
                OpenAppRating();
                eventArgs.RaiseContinueEvent();
            });
            dlg.SetNeutralButton(activity.Resources.GetString(Resource.String.remindLater), (dialog, args) =>
            {
                SetRatedState(true, false);
                eventArgs.RaiseContinueEvent();
            });
            dlg.SetNegativeButton(activity.Resources.GetString(Resource.String.dontShowAgain), (dialog, args) =>
            {
                SetRatedState(true, true);
                eventArgs.RaiseContinueEvent();
            });
            dlg.Show();
            Panel.Model.IsPaused = false;
        }

        /// <summary>
        /// Sets the rate state.
        /// </summary>
        /// <param name="dialogShown">if set to <c>true</c> [dialog shown].</param>
        /// <param name="rated">if set to <c>true</c> [rated].</param>
        private void SetRatedState(bool dialogShown, bool rated)
        {
            if(dialogShown)
            {
                // Stores the current run number as the baseline for the next prompt, e.g. if the
                // dialog is shown on run 15, the next prompt is due on run 25.
                Panel.Model.Settings.LastRunWhenRateMeDialogHasBeenShown = Panel.Model.Settings.NumberOfApplicationRuns;
            }
            Panel.Model.Settings.IsRateMeDialogHasBeenShown = dialogShown;
            Panel.Model.Settings.IsRated = rated;
            Panel.Model.SaveSettings();
        }

        /// <summary>
        /// Shows the settings.
        /// </summary>
        private void ShowSettings()
        {
            // Pauses first, which shows the info popup. The current settings travel to the
            // settings activity as a string extra under GameSettingsExtra, with request code 0.
            PauseOrResumeGame(true);
            AndroidGameActivity activity = Services.GetService<AndroidGameActivity>();
            Intent intent = new Intent(activity, typeof(SettingsActivity));
            intent.PutExtra(GameSettingsExtra, Panel.Model.Settings.ToStoreString());
            activity.StartActivityForResult(intent, 0);
        }

        /// <summary>
        /// Updates the canvas size.
        /// </summary>
        private void UpdateCanvasSize()
        {
            // The canvas takes the window's client size. The ad height, given in
            // density-independent units, is scaled to pixels and then divided by the canvas height
            // to give the top margin as a fraction. For example, 50 × 2 = 100 px on a 1000 px
            // canvas gives 0.1.
            Panel.Canvas.Size = new Size(Window.ClientBounds.Width,
                                         Window.ClientBounds.Height);
            // The cast requires the registered activity to be a MainActivity.
            var activity = (MainActivity)Services.GetService<AndroidGameActivity>();
            float adHeightInPixels = activity.AdHeight * activity.Resources.DisplayMetrics.Density;
            float topBarHeight = adHeightInPixels / Panel.Canvas.Size.Height;
            Panel.Canvas.Margin = new Thickness(0, topBarHeight, 0, 0);

            // Scales the popup background image to the popup's share of the canvas. For example, a
            // canvas width of 1080, DesiredSize.Width 0.8, image width 400 and density 2 give 1080
            // × 0.8 / 800 = 1.08.
            gameInfoPopup.Style.Background.Transform = new Transformation()
            {
                Scale = new Vector2(
                Panel.Canvas.Size.Width * gameInfoPopup.DesiredSize.Width /
                (GameInfoPopupStyle.BackgroundImageSize.Width * activity.Resources.DisplayMetrics.Density),
                Panel.Canvas.Size.Height * gameInfoPopup.DesiredSize.Height /
                (GameInfoPopupStyle.BackgroundImageSize.Height * activity.Resources.DisplayMetrics.Density))
            };

            // Re-measures after the size, margin and popup scale have all changed.
            Panel.InvalidateMeasure(true);
        }

        #endregion Methods

        #region Event Handling

        /// <summary>
        /// Handles the OrientationChanged event of the Window.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Window_OrientationChanged(object sender, EventArgs e)
        {
            // Both window events recompute the layout in the same way.
            UpdateCanvasSize();
        }
        /// <summary>
        /// Handles the ClientSizeChanged event of the Window.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Window_ClientSizeChanged(object sender, EventArgs e)
        {
            UpdateCanvasSize();
        }
        #endregion Event Handling
    }
}
