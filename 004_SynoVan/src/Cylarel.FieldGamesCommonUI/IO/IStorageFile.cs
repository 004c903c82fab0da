using System.IO;
using System.Threading;

namespace Cylarel.FieldGamesCommonUI.IO
{
    /// <summary>
    /// A file of the application's storage.
    /// </summary>
    public interface IStorageFile : IStorageObject
    {
        /// <summary>
        /// Opens the file for reading or writing.
        /// </summary>
        Stream Open(FileAccess fileAccess, CancellationToken cancellationToken);
    }
}
