/*
 * Runs one game of the digging game on a 17 by 12 field. It loads levels, tracks lives and the
 * score needed for the next extra life, spawns enemies from nest cells over time, and saves and
 * restores both per-level snapshots and XML state. On each update it first refills two route grids
 * that feed the two Lee path-connection instances, then runs the base update, then advances the
 * bonus-mode and enemy-spawn timers in OnGameFieldUpdated. Update does nothing until RestartGame
 * or RestartLayer has loaded a level and set Level.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cylarel.FieldGamesBaseModel;

namespace Cylarel.Digger.Engine
{
	public class GameFieldModel : BaseAnimatedFieldModel
	{
		public const double AnimationSpeed = 1000.0;
		/// <summary>
		/// Distance between extra lives: one life is granted once the score passes 20000, then the
		/// threshold moves to 40000, and so on.
		/// </summary>
		private const int ExtraLifeScoreStep = 20000;
		/// <summary>
		/// One snapshot per level id, holding lives and score at the start of that level;
		/// SaveLevelState writes it and RestartLayer reads it back.
		/// </summary>
		private readonly List<LevelState> levelStateList;
		private readonly Random random;
		/// <summary>
		/// Null means bonus mode is off; otherwise it holds the time since StartBonusMode and is
		/// cleared once it exceeds GameTimings.BonusModeDuration.
		/// </summary>
		private TimeSpan? bonusModeElapsedTime;
		/// <summary>
		/// Time since the last enemy spawned or since the level counters were cleared.
		/// </summary>
		private TimeSpan enemyAppearanceElapsedTime;
		private int availablePlayerObjects;
		/// <summary>
		/// Enemies created in the current level, including ones later broken; spawning stops when
		/// it reaches Level.TotalMonstersCount.
		/// </summary>
		private int totalEnemyAppeared;
		private int scoreToGetNextExtraLife;
		private LevelDefinition levelDefinition;
		/// <summary>
		/// Separate grids for the two enemy modes, refilled each update by the SetStatesFor
		/// methods, where blocked cells are marked Earth and free cells Empty.
		/// </summary>
		private readonly CellArray nobbinRouteArray;
		private readonly CellArray hobbinRouteArray;

		public GameFieldModel(GameSettings settings)
		{
			Settings = settings;
			// Width and Height must be set before CreateRouteArray runs, because the route grids
			// copy these sizes.
			Width = 17;
			Height = 12;
			random = new Random();
			levelStateList = new List<LevelState>();
			scoreToGetNextExtraLife = ExtraLifeScoreStep;
			nobbinRouteArray = CreateRouteArray();
			hobbinRouteArray = CreateRouteArray();
			// Passing IsCoordinatesValid keeps the path search inside the playable interior of the
			// field.
			NobbinPathConnection = new LeePathConnectionAlgorithm(nobbinRouteArray) { IsCoordinatesValid = IsCoordinatesValid };
			HobbinPathConnection = new LeePathConnectionAlgorithm(hobbinRouteArray) { IsCoordinatesValid = IsCoordinatesValid };
		}

		public override bool CanUpdate
		{
			get
			{
				return Level != null;
			}
		}

		public int AvailablePlayerObjects
		{
			get
			{
				return availablePlayerObjects;
			}
			private set
			{
				availablePlayerObjects = value;
				OnPropertyChanged(nameof(AvailablePlayerObjects));
			}
		}

		public bool IsBonusMode
		{
			get
			{
				return bonusModeElapsedTime.HasValue;
			}
		}

		public override bool IsLevelCompleted
		{
			get
			{
				return !AllStaticObjects.OfType<Emerald>().Any();
			}
		}

		public LevelDefinition Level
		{
			get
			{
				return levelDefinition;
			}
			private set
			{
				levelDefinition = value;
				OnPropertyChanged(nameof(Level));
			}
		}

		internal LeePathConnectionAlgorithm HobbinPathConnection { get; }

		internal LeePathConnectionAlgorithm NobbinPathConnection { get; }

		/// <summary>
		/// Does nothing unless a life remains and at least one digger is broken; it then removes
		/// every enemy and restores the broken diggers.
		/// </summary>
		public void ContinueAfterDiggerDeath()
		{
			var brokenDiggers = AllAnimatedObjects.OfType<Digger>().Where(digger => digger.IsBroken).ToList();
			if (AvailablePlayerObjects <= 0 || !brokenDiggers.Any())
			{
				return;
			}
			var enemies = AllAnimatedObjects.OfType<Enemy>().ToList();
			// Uncounting the removed enemies returns them to the level's spawn budget. For
			// example, with 6 total, 4 appeared and 2 on the field, the counter drops to 2, so 4
			// more can still spawn.
			totalEnemyAppeared -= enemies.Count;
			foreach (var enemy in enemies)
			{
				AddObjectToDestroy(enemy);
			}
			CleanDestroyedObjects();
			GC.Collect();
			foreach (var digger in brokenDiggers)
			{
				digger.Restore();
			}
		}

		/// <summary>
		/// The bonus gets a TimeSpan.MaxValue duration and is added as a static object, so it also
		/// blocks cells in the hobbin route grid.
		/// </summary>
		public Bonus CreateBonus(Coordinates cell, IObjectAnimator animator)
		{
			var bonus = new Bonus("Bonus[" + cell.ToString() + "]", this, TimeSpan.MaxValue, animator)
			{
				Cell = cell,
				ZIndex = 2
			};
			AddStaticObject(bonus);
			return bonus;
		}

		public Bullet CreateBullet(Digger digger)
		{
			// The bullet's name index is the current bullet count. The bullet starts at the
			// digger's position and targets the digger's next cell.
			var bullet = new Bullet(string.Format("Bullet[{0}]", AllAnimatedObjects.OfType<Bullet>().Count()),
				this, GameTimings.Bullet.MovementDuration, null)
			{
				Cell = digger.NextCell,
				MovingDirection = digger.BulletDirection,
				Position = digger.Position,
				ZIndex = 2
			};
			AddAnimatedObject(bullet);
			return bullet;
		}

		public Enemy CreateEnemy(EneyMode enemyMode, Coordinates cell, IObjectAnimator animator)
		{
			// The counter is incremented before naming, so the first enemy of a level is named
			// Enemy_1.
			totalEnemyAppeared++;
			var enemy = new Enemy(string.Format("{0}_{1}", GameSettings.EnemyObjectName, totalEnemyAppeared), this,
				GameTimings.Enemy.MovementDuration, animator)
			{
				Cell = cell,
				Mode = enemyMode,
				ZIndex = 2
			};
			AddAnimatedObject(enemy);
			return enemy;
		}

		public override void Dispose()
		{
			base.Dispose();
			NobbinPathConnection.Dispose();
			HobbinPathConnection.Dispose();
		}

		/// <summary>
		/// Grants at most one life per call, and only when the score is strictly above the
		/// threshold. For example, a threshold of 20000 and a new score of 20150 give one life and
		/// a new threshold of 40000.
		/// </summary>
		public override void IncreaseScore(int scoreChange)
		{
			base.IncreaseScore(scoreChange);
			if (PretenderBar.Value <= scoreToGetNextExtraLife)
			{
				return;
			}
			UpdateNumberOfAvailablePlayerObjects(1);
			scoreToGetNextExtraLife += ExtraLifeScoreStep;
		}

		/// <summary>
		/// With true, the result bars are reset; with false, they keep the score RestartLayer
		/// restored. Either way, the current lives and score are then stored as this level's
		/// starting snapshot.
		/// </summary>
		public override void InitGame(bool setupPretenderBar = true)
		{
			UpdateChampionBar();
			if (setupPretenderBar)
			{
				SetupResultBars();
			}
			else
			{
				UpdateResultBarsState();
			}
			SaveLevelState();
		}

		/// <summary>
		/// Excludes the outer ring of cells, so on a 17 by 12 field only columns 1 to 15 and rows 1
		/// to 10 are valid.
		/// </summary>
		public override bool IsCoordinatesValid(Coordinates coordinates)
		{
			return coordinates.Column >= 1 && coordinates.Column < Width - 1 && coordinates.Row >= 1 &&
				   coordinates.Row < Height - 1;
		}

		public void RestartGame()
		{
			LoadLevel(1);
			// Lives are set after LoadLevel and before InitGame, so the level snapshot records 3.
			AvailablePlayerObjects = 3;
			InitGame(true);
		}

		public void RestartLayer(int levelIdx)
		{
			LoadLevel(levelIdx);
			// When no snapshot exists for this level, lives and score are left as they are.
			var levelState = levelStateList.FirstOrDefault(s => s.Id == levelIdx);
			if (levelState != null)
			{
				AvailablePlayerObjects = levelState.AvailablePlayerObjectsAtLayerStart;
				PretenderBar.Value = levelState.GameScoreAtLayerStart;
			}
			InitGame(false);
		}

		public void SaveLevelState()
		{
			// Requires Level to be set. An existing entry is overwritten, so replaying a level
			// replaces its snapshot.
			var levelState = levelStateList.FirstOrDefault(s => s.Id == Level.Id);
			if (levelState == null)
			{
				levelState = new LevelState(Level.Id);
				levelStateList.Add(levelState);
			}
			levelState.AvailablePlayerObjectsAtLayerStart = AvailablePlayerObjects;
			levelState.GameScoreAtLayerStart = PretenderBar.Value;
		}

		/// <summary>
		/// Returns false when the target cell is outside the interior. If nothing sits in the
		/// gold's Coordinates.Up neighbour, which Gold treats as its falling direction, it returns
		/// true without moving the gold. Otherwise the gold is set moving and true is returned only
		/// if CanMoveInDirection allows it.
		/// </summary>
		public bool TryPushGold(Gold gold, Coordinates movingDirection)
		{
			var result = false;
			var coordinates = gold.Cell + movingDirection;
			if (IsCoordinatesValid(coordinates))
			{
				if (AllObjects.OfType<BaseMovingObject>().FirstOrDefault(o => o.Cell == gold.Cell + Coordinates.Up) !=
					null)
				{
					if (gold.CanMoveInDirection(movingDirection))
					{
						gold.MovingDirection = movingDirection;
						// A zero-time update applies the new direction at once.
						gold.UpdatePosition(TimeSpan.Zero);
						result = true;
					}
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		public override void Update(AnimationTimingInformation timing)
		{
			if (Level == null)
			{
				return;
			}
			base.Update(timing);
		}

		/// <summary>
		/// Acts only after the object has moved more than half a cell, with shift X or Y above 0.5,
		/// toward an earth in its next cell. Intact earth is broken first, and already broken earth
		/// is collected on a later call.
		/// </summary>
		internal void CollectEarthAtNextObjectPosition(BaseMovingObject destroyer, Position shift)
		{
			if (shift.IsEmpty) return;
			if (destroyer.MovingDirection.IsEmpty) return;
			var nextCoordinates = destroyer.NextCell;
			var earth = AllObjects.OfType<Earth>().FirstOrDefault(o => o.Cell == nextCoordinates);
			if (earth == null) return;
			if (!(shift.X > 0.5) && !(shift.Y > 0.5)) return;
			if (earth.IsBroken)
			{
				destroyer.Collect(earth);
			}
			else
			{
				destroyer.Break(earth);
			}
		}

		internal void StartBonusMode()
		{
			// Calling this while bonus mode is active restarts the timer from zero.
			bonusModeElapsedTime = TimeSpan.Zero;
		}

		internal void UpdateNumberOfAvailablePlayerObjects(int incrementOrDecrementNumber)
		{
			AvailablePlayerObjects += incrementOrDecrementNumber;
			// When lives reach exactly zero, the best result is processed.
			OnPropertyChanged(nameof(AvailablePlayerObjects));
			if (AvailablePlayerObjects == 0)
			{
				ProcessBestResult();
			}
		}

		protected override void ClearLevelCounters()
		{
			bonusModeElapsedTime = null;
			enemyAppearanceElapsedTime = TimeSpan.Zero;
			totalEnemyAppeared = 0;
		}

		protected override BaseCellModel CreateCell()
		{
			return new CellModel();
		}

		/// <summary>
		/// Nests are recorded only while Level is set. LoadLevel sets Level before FromStoreString,
		/// so nests read from level content are captured. The event reports null as the old value.
		/// </summary>
		protected override void OnCellLoaded(BaseCellModel baseModel)
		{
			if (Level != null)
			{
				var cellModel = (CellModel)baseModel;
				if (cellModel.State == CellState.Nest)
				{
					Level.NestList.Add(baseModel.Coordinates);
				}
			}
			CellModelLoaded?.Invoke(this, new ValueChangedEventArgs<CellModel>(null, (CellModel)baseModel));
		}

		protected override void OnCellSaving(BaseCellModel cellModel)
		{
		}

		protected override void OnGameFieldLoaded()
		{
		}

		protected override void OnGameFieldLoading()
		{
		}

		protected override void OnGameFieldSaving()
		{
		}

		protected override bool OnGameFieldUpdating(AnimationTimingInformation timing)
		{
			// The grids are refilled before the base update, so route searches see the current
			// layout.
			SetStatesForRouteCalculation();
			return base.OnGameFieldUpdating(timing);
		}

		protected override void OnGameFieldUpdated(AnimationTimingInformation timing)
		{
			if (bonusModeElapsedTime.HasValue)
			{
				bonusModeElapsedTime = bonusModeElapsedTime.GetValueOrDefault() + timing.ElapsedTime;
				if (bonusModeElapsedTime.Value > GameTimings.BonusModeDuration)
				{
					bonusModeElapsedTime = null;
				}
			}
			enemyAppearanceElapsedTime += timing.ElapsedTime;
			var aliveEnemyCount = AllAnimatedObjects.OfType<Enemy>().Count(o => !o.IsBroken);
			// For example, with 3 visible, 1 alive, 6 total and 5 appeared, the result is min(2,
			// 1) = 1.
			var missingEnemyCount = Math.Max(0, Math.Min(Level.VisibleMonstersCount - aliveEnemyCount, Level.TotalMonstersCount - totalEnemyAppeared));
			// Continues only when the spawn timer exceeds Level.EnemyAppearanceDelay, or, while no
			// enemy has appeared yet this level, exceeds FirstTimeEnemyAppearanceDelay.
			if (!(enemyAppearanceElapsedTime > Level.EnemyAppearanceDelay) && (totalEnemyAppeared != 0 || !(enemyAppearanceElapsedTime > GameTimings.FirstTimeEnemyAppearanceDelay)))
			{
				return;
			}
			if (missingEnemyCount <= 0)
			{
				return;
			}
			// A single nest is used directly; with several, one is picked at random. LoadLevel
			// adds a fallback nest when none exist.
			var coordinates = (Level.NestList.Count != 1) ? Level.NestList[random.Next(Level.NestList.Count)] : Level.NestList[0];
			CreateEnemy(EneyMode.Nobbin, coordinates, null);
			enemyAppearanceElapsedTime = TimeSpan.Zero;
			// Once the level's last enemy has spawned, a bonus is placed on a nest.
			if (totalEnemyAppeared >= Level.TotalMonstersCount)
			{
				coordinates = ((Level.NestList.Count != 1) ? Level.NestList[random.Next(Level.NestList.Count)] : Level.NestList[0]);
				CreateBonus(coordinates, null);
			}
		}

		protected override bool OnLevelCompleted()
		{
			// After the last level id, the next level is picked at random among all level ids,
			// which can repeat the current one. Completing a level also grants a life.
			var nextLevelIdx = Level.Id + 1;
			var isLastLevel = LevelContentList.FirstOrDefault(l => l.Id == nextLevelIdx) == null;
			if (isLastLevel)
			{
				var levelIds = LevelContentList.Select(lc => lc.Id).ToArray();
				nextLevelIdx = levelIds[random.Next(levelIds.Length)];
			}
			Level = new LevelDefinition(nextLevelIdx);
			UpdateNumberOfAvailablePlayerObjects(1);
			return true;
		}

		protected override void OnSettingsChanged()
		{
		}

		protected override void ResetChampionBarToDefaultState()
		{
			ChampionBar.UserName = "";
			ChampionBar.Max = 100;
			ChampionBar.Value = 100;
		}

		protected override void RestoreGameFieldDimensions(System.Xml.Linq.XElement gameFieldElt)
		{
		}

		protected override void RestoreGameFieldState(System.Xml.Linq.XElement gameFieldElt)
		{
			var levelProperties = gameFieldElt.Element(LevelDefinition.XmlElementName);
			if (Level == null)
			{
				Level = new LevelDefinition(1);
			}
			Level.FromXml(levelProperties);
			// Lives default to 3 when the attribute is missing, and in that case the snapshot and
			// extra-life threshold are left unchanged.
			AvailablePlayerObjects = int.Parse(gameFieldElt.Attribute("AvailablePlayerObjects")?.Value ?? "3",
				CultureInfo.InvariantCulture);
			if (gameFieldElt.Attribute("AvailablePlayerObjects") == null)
			{
				return;
			}
			SaveLevelState();
			// The threshold becomes the next multiple of the step above the score, so a score of
			// 45300 gives 20000 * (2 + 1) = 60000.
			scoreToGetNextExtraLife = ExtraLifeScoreStep * (PretenderBar.Value / ExtraLifeScoreStep + 1);
		}

		protected override void SaveGameFieldState(System.Xml.Linq.XElement gameFieldElt)
		{
			var element = Level.ToXml(true);
			gameFieldElt.Add(element);
			// Written in the invariant culture to match the invariant-culture parse in
			// RestoreGameFieldState.
			gameFieldElt.SetAttributeValue("AvailablePlayerObjects", AvailablePlayerObjects.ToString(CultureInfo.InvariantCulture));
		}

		private void LoadLevel(int levelIdx)
		{
			ClearLayerObjects();
			GC.Collect();
			var levelContent = LevelContentList.FirstOrDefault(l => l.Id == levelIdx);
			// Level is replaced even when no content exists for this id, in which case the field
			// layout is not reloaded.
			Level = new LevelDefinition(levelIdx);
			if (levelContent != null)
			{
				FromStoreString(levelContent.Content);
			}
			if (Level.NestList.Count == 0)
			{
				// Fallback nest used when the level defines none.
				Level.NestList.Add(new Coordinates(1, 15));
			}
		}

		private CellArray CreateRouteArray()
		{
			// Sharing CreateCell makes every route cell a CellModel, which the SetStatesFor
			// methods cast to.
			var routeArray = new CellArray { Width = Width, Height = Height, CreateCell = CreateCell };
			routeArray.Initialize();
			return routeArray;
		}

		private void SetStatesForRouteCalculation()
		{
			var currentObjects = AllAnimatedObjects.OfType<BaseMovingObject>().ToList();
			// The grids are refilled only while some digger is neither broken nor pushed down and
			// some enemy is active with CalculateRoute set; otherwise the previous grids stay.
			if (currentObjects.OfType<Digger>().Any(digger => !digger.IsBroken && !digger.IsPushedDown) && currentObjects.OfType<Enemy>().Any(enemy => !enemy.IsBroken && !enemy.IsPushedDown && enemy.CalculateRoute))
			{
				SetStatesForHobbinPathCalculation();
				SetStatesForNobbinPathCalculation();
			}
			currentObjects.Clear();
		}

		/// <summary>
		/// A cell is blocked when a static moving object is on it, when an unbroken gold rests on
		/// it, or when a moving gold is heading into it. The animated-object list is fetched only
		/// once the first unblocked cell needs it.
		/// </summary>
		private void SetStatesForNobbinPathCalculation()
		{
			var currentStaticObjects = AllStaticObjects.OfType<BaseMovingObject>().ToList();
			List<BaseMovingObject> currentAnimatedObjects = null;
			foreach (var baseCellModel in nobbinRouteArray.Cells)
			{
				var cellModel = (CellModel)baseCellModel;
				var isBlocked = currentStaticObjects.Any(o => o.Cell == cellModel.Coordinates);
				if (!isBlocked)
				{
					if (currentAnimatedObjects == null)
					{
						currentAnimatedObjects = AllAnimatedObjects.OfType<BaseMovingObject>().ToList();
					}
					isBlocked = currentAnimatedObjects.OfType<Gold>().Any(gold =>
					(!gold.IsMoving && gold.Cell == cellModel.Coordinates && !gold.IsBroken) || (gold.IsMoving && gold.NextCell == cellModel.Coordinates));
				}
				cellModel.State = isBlocked ? CellState.Earth : CellState.Empty;
			}
			currentStaticObjects.Clear();
			currentAnimatedObjects?.Clear();
		}

		/// <summary>
		/// Only emeralds and bonuses block this grid; earth and gold leave cells free.
		/// </summary>
		private void SetStatesForHobbinPathCalculation()
		{
			var currentObjects = AllStaticObjects.OfType<BaseMovingObject>().ToList();
			foreach (var baseCellModel in hobbinRouteArray.Cells)
			{
				var cellModel = (CellModel)baseCellModel;
				var isBlocked = currentObjects.Any(o => o.Cell == cellModel.Coordinates && (o is Emerald || o is Bonus));
				cellModel.State = isBlocked ? CellState.Earth : CellState.Empty;
			}
			currentObjects.Clear();
		}

		public event EventHandler<ValueChangedEventArgs<CellModel>> CellModelLoaded;
	}
}
