/*
 * Holds the game's settings: names of sound effects and notes, the enemy name prefix used by
 * CreateEnemy, and constructor defaults that turn on screen controls and sound.
 */
using System.Runtime.Serialization;
using Cylarel.FieldGamesBaseModel;

namespace Cylarel.Digger.Engine
{
	[DataContract]
	public class GameSettings : BaseGameSettings
	{
		public const string BackgroundSound = "LoneDigger";
		public const string DiggerDiesSound = "DiggerDies";
		public const string DiggerFireSound = "DiggerFire";
		public const string GoldBrokenSound = "GoldBroken";
		public const string NoteC = "NoteC";
		public const string NoteD = "NoteD";
		public const string NoteE = "NoteE";
		public const string NoteF = "NoteF";
		public const string NoteG = "NoteG";
		public const string NoteA = "NoteA";
		public const string NoteH = "NoteH";
		public const string EnemyObjectName = "Enemy";

		public GameSettings()
		{
			ShowScreenControls = true;
			PlaySound = true;
		}
	}
}
