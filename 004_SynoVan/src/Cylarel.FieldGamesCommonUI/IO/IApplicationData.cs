namespace Cylarel.FieldGamesCommonUI.IO
{
    /// <summary>
    /// The storage folders of the application.
    /// </summary>
    public interface IApplicationData
    {
        /// <summary>
        /// The folder in which StorageExtensions reads and writes all game files.
        /// </summary>
        IStorageFolder RoamingFolder { get; }
    }
}
