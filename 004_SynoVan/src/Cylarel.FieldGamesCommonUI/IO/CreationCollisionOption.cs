namespace Cylarel.FieldGamesCommonUI.IO
{
    /// <summary>
    /// What to do when a file to create exists already.
    /// </summary>
    public enum CreationCollisionOption
    {
        /// <summary>
        /// StorageExtensions creates every file it writes with ReplaceExisting.
        /// </summary>
        GenerateUniqueName,
        ReplaceExisting,
        FailIfExists,
        OpenIfExists
    }
}
