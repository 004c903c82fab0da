namespace Cylarel.Digger
{
    /// <summary>
    /// The game's own commands, which the game rather than a game object executes.
    /// </summary>
    public enum TopLevelActions
    {
        Continue,
        Help,
        Load,
        Pause,
        ReloadLevel,
        RestartGame,
        Resume,
        Save,
        ShowBestResults,
        ShowSettings,
        SoundEffectsOnOff
    }
}
