namespace Cylarel.FieldGamesCommonUI.IO
{
    /// <summary>
    /// A file or a folder of the application's storage.
    /// </summary>
    public interface IStorageObject
    {
        /// <summary>
        /// Gets the name of the object.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the path of the object inside the storage.
        /// </summary>
        string Path { get; }
    }
}
