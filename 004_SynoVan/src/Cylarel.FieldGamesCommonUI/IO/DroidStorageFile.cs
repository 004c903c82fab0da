/*
 * Android file handle. The constructor resolves the app-private directory named by the directory
 * part of the path, and Open maps a FileAccess value to a .NET stream on Name inside that
 * directory.
 */
using System;
using System.Threading;
using AndroidIO = Java.IO;
using AndroidApp = Android.App;
using System.IO;

namespace Cylarel.FieldGamesCommonUI.IO
{
    public class DroidStorageFile : StorageObject, IStorageFile
    {
        private AndroidIO.File folderHandler;

        public DroidStorageFile(string path) : base(path)
        {
            // Example: the path "appSettings.dat" has an empty directory part, which is the same
            // directory a DroidStorageFolder on the empty path uses.
            var folder = System.IO.Path.GetDirectoryName(path);
            folderHandler = AndroidApp.Application.Context.GetDir(folder, Android.Content.FileCreationMode.Private);
        }
        public Stream Open(FileAccess fileAccess, CancellationToken cancellationToken)
        {
            var newFilePath = System.IO.Path.Combine(folderHandler.Path, Name);
            if (fileAccess == FileAccess.Read)
                return System.IO.File.OpenRead(newFilePath);

            // The read-write and write modes use FileMode.Open, so the file must already exist; a
            // missing file makes File.Open throw FileNotFoundException.
            if (fileAccess == FileAccess.ReadWrite)
                return System.IO.File.Open(newFilePath, FileMode.Open, FileAccess.ReadWrite);

            if (fileAccess == FileAccess.Write)
                return System.IO.File.Open(newFilePath, FileMode.Open, FileAccess.Write);

            throw new ArgumentException("Unrecognized FileAccess value: " + fileAccess);
        }
    }
}
