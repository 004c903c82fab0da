namespace Cylarel.FieldGamesCommonUI.IO
{
    /// <summary>
    /// A file or a folder of the application's storage.
    /// </summary>
    public interface IStorageObject
    {
    }
}
