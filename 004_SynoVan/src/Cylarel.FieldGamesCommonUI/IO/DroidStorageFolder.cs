/*
 * Android folder backed by an app-private directory from Context.GetDir. CreateFile applies a
 * CreationCollisionOption when the name already exists, and GetFile checks that the file exists.
 * Both return a DroidStorageFile whose path is this folder's Path combined with the file name.
 * Files are created empty with their stream closed at once, and content is written later through
 * DroidStorageFile.Open.
 */
using System;
using System.Threading;
using System.IO;
using AndroidIO = Java.IO;
using AndroidApp = Android.App;

namespace Cylarel.FieldGamesCommonUI.IO
{
    public class DroidStorageFolder : StorageObject, IStorageFolder
    {
        private AndroidIO.File folderHandler;

        public DroidStorageFolder(string path) : base(path)
        {
            folderHandler = AndroidApp.Application.Context.GetDir(path, Android.Content.FileCreationMode.Private);
        }

        public IStorageFile CreateFile(string name, CreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Fails with DirectoryNotFoundException before any file work if the backing directory
            // is missing.
            EnsureExists();

            var fileName = name;
            var fullName = System.IO.Path.Combine(folderHandler.Path, fileName);

            if (File.Exists(fullName))
            {
                if (option == CreationCollisionOption.GenerateUniqueName)
                {
                    var file = System.IO.Path.GetFileNameWithoutExtension(name);
                    var extension = System.IO.Path.GetExtension(name);

                    // Example: with "save.dat" and "save (2).dat" present, the loop tries "save
                    // (2).dat", finds it taken, and settles on "save (3).dat". Cancellation is
                    // checked before each attempt.
                    int number = 2;
                    while (File.Exists(fullName))
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        fileName = file + " (" + number + ")" + extension;
                        fullName = System.IO.Path.Combine(folderHandler.Path, fileName);
                        ++number;
                    }

                    InternalCreateFile(fullName);
                }
                else if (option == CreationCollisionOption.ReplaceExisting)
                {
                    // Deleting and then recreating leaves an empty file, so a later write starts
                    // from zero length.
                    File.Delete(fullName);
                    InternalCreateFile(fullName);
                }
                else if (option == CreationCollisionOption.FailIfExists)
                {
                    throw new IOException("File already exists: " + fullName);
                }
                else if (option == CreationCollisionOption.OpenIfExists)
                {
                    // do nothing
                }
                else
                {
                    throw new ArgumentException("Unrecognized CreationCollisionOption: " + option);
                }
            }
            else
            {
                InternalCreateFile(fullName);
            }

            // The returned file gets the logical Path rather than the platform path, so its
            // constructor can call GetDir again on the directory part.
            var newPath = System.IO.Path.Combine(Path, fileName);
            return new DroidStorageFile(newPath);
        }

        public IStorageFile GetFile(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            var fullName = System.IO.Path.Combine(folderHandler.Path, name);
            if (!File.Exists(fullName))
                throw new FileNotFoundException("File does not exist: " + fullName);

            var newPath = System.IO.Path.Combine(Path, name);
            return new DroidStorageFile(newPath);
        }

        private void EnsureExists()
        {
            if (!Directory.Exists(folderHandler.Path))
                throw new DirectoryNotFoundException("Directory does not exist: " + Path);
        }

        private void InternalCreateFile(string path)
        {
            // Disposing the stream at once releases the handle, so the empty file can be reopened
            // later.
            using (File.Create(path)) { }
        }
    }
}
