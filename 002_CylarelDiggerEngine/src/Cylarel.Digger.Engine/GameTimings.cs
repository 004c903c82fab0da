/*
 * Fixed durations for the game: movement and animation times per object type, bonus mode and
 * object lifetimes, and the first enemy delay. Movement durations are passed to object
 * constructors, so enemies use 900 ms against the digger's 1000 ms.
 */
using System;
using Cylarel.FieldGamesBaseModel;

namespace Cylarel.Digger.Engine
{
	public static class GameTimings
	{
		public static MovingObjectTimings Bullet { get; } = new MovingObjectTimings
		{
			AnimationDuration = TimeSpan.FromMilliseconds(200.0),
			MovementDuration = TimeSpan.FromMilliseconds(300.0)
		};

		public static MovingObjectTimings Digger { get; } = new MovingObjectTimings
		{
			AnimationDuration = TimeSpan.FromMilliseconds(750.0),
			MovementDuration = TimeSpan.FromMilliseconds(1000.0)
		};

		public static TimeSpan DeadEnemyObjectLifetime = TimeSpan.FromMilliseconds(5000.0);

		public static MovingObjectTimings Enemy { get; } = new MovingObjectTimings
		{
			AnimationDuration = TimeSpan.FromMilliseconds(750.0),
			MovementDuration = TimeSpan.FromMilliseconds(900.0)
		};

		public static MovingObjectTimings Gold { get; } = new MovingObjectTimings
		{
			AnimationDuration = TimeSpan.FromMilliseconds(500.0),
			MovementDuration = TimeSpan.FromMilliseconds(800.0)
		};

		/// <summary>
		/// Compared with a strict greater-than, so bonus mode ends only once more than 20 s have
		/// accumulated.
		/// </summary>
		public static TimeSpan BonusModeDuration = TimeSpan.FromMilliseconds(20000.0);

		public static TimeSpan BonusObjectLifetime = TimeSpan.FromMilliseconds(15000.0);

		/// <summary>
		/// Used only while no enemy has yet appeared in the current level.
		/// </summary>
		public static TimeSpan FirstTimeEnemyAppearanceDelay { get; } = TimeSpan.FromSeconds(5.0);
	}
}
