/*
 * Holds the top-level game commands as static, shared instances, each a GameObjectCommand that
 * differs only in the TopLevelActions value in its CommandParameters.
 */
namespace Cylarel.Digger
{
	public class MainCommands
	{
		/// <summary>
		/// A getter-only auto-property with an initializer is built once with the class, so every
		/// use returns the same object and a handler can tell commands apart by CommandParameters
		/// or by reference.
		/// </summary>
		internal static FieldGamesBaseModel.GameObjectCommand ReloadLevelCommand { get; } = new FieldGamesBaseModel.GameObjectCommand
		{
			CommandParameters = TopLevelActions.ReloadLevel
		};

		internal static FieldGamesBaseModel.GameObjectCommand ContinueCommand { get; } = new FieldGamesBaseModel.GameObjectCommand
		{
			CommandParameters = TopLevelActions.Continue
		};

		internal static FieldGamesBaseModel.GameObjectCommand PauseCommand { get; } = new FieldGamesBaseModel.GameObjectCommand
		{
			CommandParameters = TopLevelActions.Pause
		};

		internal static FieldGamesBaseModel.GameObjectCommand RestartGameCommand { get; } = new FieldGamesBaseModel.GameObjectCommand
		{
			CommandParameters = TopLevelActions.RestartGame
		};

		internal static FieldGamesBaseModel.GameObjectCommand ResumeCommand { get; } = new FieldGamesBaseModel.GameObjectCommand
		{
			CommandParameters = TopLevelActions.Resume
		};

		internal static FieldGamesBaseModel.GameObjectCommand HelpCommand { get; } = new FieldGamesBaseModel.GameObjectCommand
		{
			CommandParameters = TopLevelActions.Help
		};

		internal static FieldGamesBaseModel.GameObjectCommand ShowSettingsCommand { get; } = new FieldGamesBaseModel.GameObjectCommand
		{
			CommandParameters = TopLevelActions.ShowSettings
		};

		/// <summary>
		/// The properties are internal, so only code in this assembly can reach them.
		/// </summary>
		internal static FieldGamesBaseModel.GameObjectCommand SoundEffectsOnOffCommand { get; } = new FieldGamesBaseModel.GameObjectCommand
		{
			CommandParameters = TopLevelActions.SoundEffectsOnOff
		};
	}
}
