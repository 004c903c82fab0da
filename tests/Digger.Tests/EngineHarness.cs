/*
 * Runs the engine's GameFieldModel without any graphics, standing in for what the UI normally
 * supplies. RecordingAnimator logs the sound, effect and state calls the model makes and places
 * each object on a grid of unit cells so that collisions can still be worked out. EngineHarness
 * builds the model, subscribes to its events before it loads, turns each loaded cell into an
 * engine object, and runs time forward in fixed 50 ms steps while resending a held action. The
 * model stays paused during setup and is unpaused only after RestartGame has loaded the first
 * level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cylarel;
using Cylarel.Digger.Engine;
using Cylarel.FieldGamesBaseModel;

namespace Digger.Tests
{
    /// <summary>
    /// Stands for the UI's animators: records what the model asks and places the object on a grid of unit cells.
    /// </summary>
    public class RecordingAnimator : IGoldAnimator
    {
        /// <summary>
        /// Entries are kept in call order and carry a prefix ("effect:", "sound:", "state:",
        /// "stop-sound", "stop-effects") so tests can look for one call with Contains.
        /// </summary>
        public List<string> Calls { get; } = new List<string>();

        public BaseAnimatedObject AnimatedObject { get; set; }

        /// <summary>
        /// The cast requires the animated object to be a BaseMovingObject.
        /// </summary>
        public Rect DestinationRect
        {
            get
            {
                var movingObject = (BaseMovingObject)AnimatedObject;
                var direction = movingObject.MovingDirection;
                // The rectangle is the cell plus the in-cell Position scaled by the moving
                // direction, always 1 by 1; for example, column 3, Position.X 0.5 and direction
                // column 1 give X 3.5, while a direction column of 0 leaves X at 3.
                return new Rect((float)(movingObject.Cell.Column + movingObject.Position.X * direction.Column),
                    (float)(movingObject.Cell.Row + movingObject.Position.Y * direction.Row), 1, 1);
            }
        }

        public void Dispose()
        {
        }

        public bool IntersectWith(IObjectAnimator otherObject, double toleranceLevel)
        {
            // Returns false when the other animator is not a RecordingAnimator; otherwise the two
            // unit rectangles are compared with the model's tolerance.
            return otherObject is RecordingAnimator other && DestinationRect.IntersectWith(other.DestinationRect, toleranceLevel);
        }

        public bool IsOnTopOfObject(BaseMovingObject movingObject)
        {
            // Rows grow downward, so a smaller Y means higher up: an object at row 2 is on top of
            // one at row 3.
            return movingObject.Animator is RecordingAnimator other && DestinationRect.Y < other.DestinationRect.Y;
        }

        public void PlayEffect(string effectSoundName, bool loop) => Calls.Add("effect:" + effectSoundName);

        public void PlaySound(string backgroundSoundName, bool loop) => Calls.Add("sound:" + backgroundSoundName);

        public void ResetDestinationRectangle()
        {
        }

        public void StopBackgroundPlayer() => Calls.Add("stop-sound");

        public void StopEffectsPlayer() => Calls.Add("stop-effects");

        /// <summary>
        /// The parameters go through string concatenation, so a null argument is logged as plain
        /// "state:".
        /// </summary>
        public void UpdateAnimationSettings(object updateParameters) => Calls.Add("state:" + updateParameters);

        public void UpdatePosition()
        {
        }
    }

    /// <summary>
    /// Joins a <see cref="GameFieldModel"/> as DiggerGame does: objects from the loaded cells, commands by name, timed updates.
    /// </summary>
    public class EngineHarness : ICommandExecutor, IDisruptor
    {
        /// <summary>
        /// Property text that sets both monster counts to zero; tests add further attributes to it
        /// with a leading space.
        /// </summary>
        public const string NoEnemies = "TotalMonstersCount=\"0\" VisibleMonstersCount=\"0\"";

        public EngineHarness(string properties, params string[] rows)
            : this(new[] { Level(properties, rows) })
        {
        }

        public EngineHarness(string[] levels, GameSettings settings = null)
        {
            // Setting the harness as disruptor and top-level executor connects the model's
            // disposals and commands to the methods below; pausing keeps anything from happening
            // while the model is set up.
            Model = new GameFieldModel(settings ?? new GameSettings()) { Disruptor = this, TopLevelCommandsExecutor = this, IsPaused = true };
            // The handler must be in place before RestartGame loads cells, or the model would
            // start with no objects.
            Model.CellModelLoaded += OnCellModelLoaded;
            Model.GameOver += (sender, args) => GameOvers++;
            // Pausing on completion stands in for the next-level popup, so further Run calls do
            // nothing until StartNextLevel.
            Model.LevelCompleted += (sender, args) =>
            {
                LevelsCompleted++;
                Model.IsPaused = true;
            };
            Model.Initialize();
            for (var i = 0; i < levels.Length; i++)
            {
                // Levels are numbered from 1 in the order given.
                Model.AddLevelContent(i + 1, levels[i]);
            }

            Model.RestartGame();
            Model.IsPaused = false;
        }

        public GameFieldModel Model { get; }

        public int GameOvers { get; private set; }

        public int LevelsCompleted { get; private set; }

        /// <summary>
        /// Single throws unless exactly one digger exists, which catches levels built without a
        /// 'D'.
        /// </summary>
        public Cylarel.Digger.Engine.Digger Digger => Model.AllObjects.OfType<Cylarel.Digger.Engine.Digger>().Single();

        /// <summary>
        /// A level string of the Level_N.xml form from rows of the playfield (rows 1.., columns 1..):
        /// # earth, . tunnel, E emerald, G gold, D digger, N nest; the rest of the 17 x 12 field is empty.
        /// </summary>
        public static string Level(string properties, params string[] rows)
        {
            // String rows[i] supplies field row i + 1 and character j supplies column j + 1, so
            // row 0 and column 0 are always Empty, as is any cell beyond the strings given; for
            // example, "D##" as the fifth string puts the digger at row 5, column 1 and earth at
            // columns 2 and 3.
            var text = new StringBuilder("<GameField>");
            for (var row = 0; row < 12; row++)
            {
                for (var column = 0; column < 17; column++)
                {
                    var symbol = row >= 1 && row <= rows.Length && column >= 1 && column <= rows[row - 1].Length
                        ? rows[row - 1][column - 1] : '.';
                    // Any character other than the five listed, '.' included, becomes Empty.
                    var state = symbol switch { '#' => "Earth", 'E' => "Emerald", 'G' => "Gold", 'D' => "Digger", 'N' => "Nest", _ => "Empty" };
                    text.Append($"<Cell Row=\"{row}\" Column=\"{column}\" State=\"{state}\"/>");
                }
            }

            // The properties text is inserted as it is, so it must already be valid attribute
            // text.
            return text.Append($"<LevelProperties {properties}/></GameField>").ToString();
        }

        public static RecordingAnimator AnimatorOf(BaseAnimatedObject gameObject) => (RecordingAnimator)gameObject.Animator;

        /// <summary>
        /// Returns null when no object of that type is at the cell.
        /// </summary>
        public T At<T>(int row, int column) where T : BaseMovingObject
        {
            return Model.AllObjects.OfType<T>().FirstOrDefault(o => o.Cell == new Coordinates(row, column));
        }

        /// <summary>
        /// All top-level commands are reported as executable and then ignored, since no UI reacts
        /// to them here.
        /// </summary>
        public bool CanExecute(GameObjectCommand command) => true;

        public void DisposeObject(BaseAnimatedObject gameObject) => gameObject.Dispose();

        public void Execute(GameObjectCommand command)
        {
        }

        /// <summary>
        /// Starts the next level after a completed one, as a click on the next-level popup does.
        /// </summary>
        public void StartNextLevel()
        {
            // The level state is saved before RestartLayer is given the model's current level id;
            // the tests see the score and lives carried over after this call.
            Model.SaveLevelState();
            Model.RestartLayer(Model.Level.Id);
            Model.IsPaused = false;
        }

        /// <summary>
        /// Sends a player action to the digger as the keys do.
        /// </summary>
        public void Send(PlayerAction action)
        {
            // The command is addressed by the Digger type's name, which routes it to the digger.
            Model.Execute(new GameObjectCommand { Name = typeof(Cylarel.Digger.Engine.Digger).Name, CommandParameters = action });
        }

        /// <summary>
        /// Runs the game for the given time in steps of 50 ms, holding the action (if any) as a held key does.
        /// </summary>
        public void Run(double milliseconds, PlayerAction? held = null)
        {
            // The step count is the time divided by 50 ms and rounded up: 500 gives 10 steps, 1100
            // gives 22, 50 gives 1 and 0 gives none.
            for (double elapsed = 0; elapsed < milliseconds; elapsed += 50)
            {
                if (held.HasValue)
                {
                    // A held action is sent again before every update, since a key held down keeps
                    // issuing its command.
                    Send(held.Value);
                }

                Model.Update(new AnimationTimingInformation { ElapsedTime = TimeSpan.FromMilliseconds(50), FrameCounter = new Cylarel.FieldGamesBaseModel.Animation.FrameCounter() });
            }
        }

        private void OnCellModelLoaded(object sender, ValueChangedEventArgs<CellModel> e)
        {
            var cell = e.NewValue.Coordinates;
            // Only digger, earth, emerald and gold cells produce objects here; other states, such
            // as the nest, add none.
            switch (e.NewValue.State)
            {
                case CellState.Digger:
                    Model.AddAnimatedObject(new Cylarel.Digger.Engine.Digger("Digger", Model, GameTimings.Digger.MovementDuration, new RecordingAnimator()) { Cell = cell, ZIndex = 2 });
                    break;
                case CellState.Earth:
                    // Earth and emeralds are static objects with an unlimited duration, while the
                    // digger and gold get their movement durations from GameTimings; every object
                    // gets its own RecordingAnimator.
                    Model.AddStaticObject(new Earth($"Earth[{cell}]", Model, TimeSpan.MaxValue, new RecordingAnimator()) { Cell = cell, State = EarthState.Filled });
                    break;
                case CellState.Emerald:
                    Model.AddStaticObject(new Emerald($"Emerald[{cell}]", Model, TimeSpan.MaxValue, new RecordingAnimator()) { Cell = cell, ZIndex = 2 });
                    break;
                case CellState.Gold:
                    Model.AddAnimatedObject(new Gold($"Gold[{cell}]", Model, GameTimings.Gold.MovementDuration, new RecordingAnimator()) { Cell = cell, ZIndex = 2 });
                    break;
            }
        }
    }
}
