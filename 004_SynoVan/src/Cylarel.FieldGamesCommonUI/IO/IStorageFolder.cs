using System.Threading;

namespace Cylarel.FieldGamesCommonUI.IO
{
    /// <summary>
    /// A folder of the application's storage.
    /// </summary>
    public interface IStorageFolder : IStorageObject
    {
        /// <summary>
        /// Creates a file in the folder; what happens when it exists is given by the option.
        /// </summary>
        IStorageFile CreateFile(string name, CreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets an existing file of the folder.
        /// </summary>
        IStorageFile GetFile(string name, CancellationToken cancellationToken = default(CancellationToken));
    }
}
