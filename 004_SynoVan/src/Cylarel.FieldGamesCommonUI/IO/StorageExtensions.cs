/*
 * Persists BaseGameModel data as text files in the roaming folder of ApplicationData.Current.
 * Loads read synchronously and treat any failure or empty content as nothing stored. Saves skip
 * empty strings and queue a file name with its content for one background thread, started by the
 * first save, which writes queued items in order while holding writeSyncRoot. StopWritingThread
 * blocks until the queue drains and then lets the writer loop end, and EnqueueToWriteQueue drops
 * data while writingThreadAlive is false.
 */
using Cylarel.FieldGamesBaseModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Cylarel.FieldGamesCommonUI.IO
{
    public static class StorageExtensions
    {
        private const string AppSettingsFileName = "appSettings.dat";

        private class StorageFileInfo
        {
            public string FileName {get; set;}

            public string Content { get; set; }
        }

        private static readonly Queue<StorageFileInfo> writeQueue = new Queue<StorageFileInfo>();
        /// <summary>
        /// Guards the lazy start and is cleared when the writer loop ends, so a save after shutdown
        /// starts a new thread.
        /// </summary>
        private static bool writingThreadStarted = false;
        /// <summary>
        /// When false, the writer stops waiting for new items and enqueues drop their data.
        /// </summary>
        private static bool writingThreadAlive = true;
        /// <summary>
        /// Keeps the writer loop running for one more pass after writingThreadAlive is cleared, so
        /// that pass flushes the queue.
        /// </summary>
        private static bool writingThreadStopping = false;
        private static readonly object writeSyncRoot = new object();
        private static Thread writingThread = null;

        /// <summary>
        /// Returns true only when non-empty text was read and handed to FromStoreString. A missing
        /// file, a read error or empty content gives false and leaves the model untouched.
        /// </summary>
        public static bool LoadCurrentGame(this BaseGameModel gameModel)
        {
            var currentGameFileName = gameModel.CurrentGameFileName;
            var result = false;
            var storeString = ReadStringFromStorage(currentGameFileName);

            if (!string.IsNullOrEmpty(storeString))
            {
                gameModel.FromStoreString(storeString);
                result = true;
            }

            return result;
        }

        public static void LoadGame(this BaseGameModel gameModel)
        {
            var gameFileName = gameModel.GameFileName;
            var storeString = ReadStringFromStorage(gameFileName);

            if (!string.IsNullOrEmpty(storeString))
            {
                gameModel.FromStoreString(storeString);
            }
        }

        /// <summary>
        /// Settings always use the fixed file name, whatever the model, while games and results use
        /// file names that the model supplies.
        /// </summary>
        public static void LoadSettings(this BaseGameModel gameModel)
        {
            var storeString = ReadStringFromStorage(AppSettingsFileName);

            if (!string.IsNullOrEmpty(storeString))
            {
                gameModel.Settings.LoadFromString(storeString);
            }
        }

        public static void ReadResultsFromStorage(this BaseGameModel gameModel)
        {
            var fileName = gameModel.ResultsFileName;

            var content = ReadStringFromStorage(fileName);
            if (!string.IsNullOrEmpty(content))
            {
                gameModel.LoadResults(content);
            }
        }

        public static void SaveCurrentGame(this BaseGameModel gameModel)
        {
            WriteStringToStore(gameModel.ToStoreString(), gameModel.CurrentGameFileName);
        }

        public static void SaveGame(this BaseGameModel gameModel)
        {
            WriteStringToStore(gameModel.ToStoreString(), gameModel.GameFileName);
        }

        public static void SaveSettings(this BaseGameModel gameModel)
        {
            WriteStringToStore(gameModel.Settings.ToStoreString(), AppSettingsFileName);
        }

        /// <summary>
        /// Alive is cleared before Stopping is set. This makes the writer skip its empty-queue wait
        /// and drain what remains.
        /// </summary>
        public static void StopWritingThread()
        {
            writingThreadAlive = false;
            writingThreadStopping = true;
            lock (writeSyncRoot)
            {
                while (writeQueue.Count > 0)
                {
                    // The 500 ms timeout re-checks the count even if a pulse from the writer is
                    // missed.
                    Monitor.Wait(writeSyncRoot, 500);
                }
            }

            lock (writeSyncRoot)
            {
                // Wakes a writer still blocked in Monitor.Wait on an empty queue, so it sees
                // writingThreadAlive false and leaves its loop.
                Monitor.PulseAll(writeSyncRoot);
            }
        }

        public static void WriteResultsToStorage(this BaseGameModel gameModel)
        {
            WriteStringToStore(gameModel.SaveResults(), gameModel.ResultsFileName);
        }

        /// <summary>
        /// Any exception is swallowed and yields null, which every caller treats as nothing stored.
        /// This covers FileNotFoundException from GetFile and a missing factory in ApplicationData.
        /// </summary>
        private static string ReadStringFromStorage(string fileName)
        {
            string result = null;
            try
            {
                var file = ApplicationData.Current.RoamingFolder.GetFile(fileName);
                using (var stream = file.Open(FileAccess.Read, default(CancellationToken)))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        result = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception)
            {

            }
            return result;
        }

        private static void WriteStringToStore(string storeString, string fileName)
        {
            // An empty or null string is never queued, so saving cannot replace an existing file
            // with empty content.
            if (!string.IsNullOrEmpty(storeString))
            {
                if (!writingThreadStarted)
                {
                    writingThreadStarted = true;
                    writingThreadAlive = true;
                    writingThread = new Thread(FileWriter);
                    writingThread.Start();
                }
                EnqueueToWriteQueue(fileName, storeString);
            }
        }

        private static void EnqueueToWriteQueue(string fileName, string storeString)
        {
            if (writingThreadAlive)
            {
                lock (writeSyncRoot)
                {
                    writeQueue.Enqueue(new StorageFileInfo { 
                        FileName = fileName, 
                        Content = storeString
                    });
                    // Wakes the writer if it is blocked in Monitor.Wait on an empty queue.
                    Monitor.Pulse(writeSyncRoot);
                }
            }
        }

        /// <summary>
        /// Body of the background thread. It repeats wait, drain and signal until both flags are
        /// false, then clears writingThreadStarted.
        /// </summary>
        private static void FileWriter()
        {
            while (writingThreadAlive || writingThreadStopping)
            {
                lock (writeSyncRoot)
                {
                    // Waits only while the queue is empty and the thread is alive. After
                    // StopWritingThread it skips the wait so it can flush.
                    while (writeQueue.Count == 0 && writingThreadAlive)
                    {
                        Monitor.Wait(writeSyncRoot);
                    }

                    // Each item is written while writeSyncRoot is held, so enqueueing blocks
                    // during file I/O. A write that throws loses only that item, and the rest
                    // continue.
                    while (writeQueue.Count > 0)
                    {
                        try
                        {
                            WriteToStore(writeQueue.Dequeue());
                        }
                        catch (Exception)
                        {

                        }
                    }

                    // Ends the flush pass, so the outer loop condition becomes false.
                    if (!writingThreadAlive && writingThreadStopping)
                    {
                        writingThreadStopping = false;
                    }

                    // Wakes StopWritingThread, which may be waiting for the queue to empty.
                    Monitor.Pulse(writeSyncRoot);
                }
            }

            writingThreadStarted = false;
        }

        private static void WriteToStore(StorageFileInfo fileInfo)
        {
            if (!string.IsNullOrEmpty(fileInfo.Content))
            {
                // ReplaceExisting recreates the file empty, so the stream opened for
                // FileAccess.Write replaces all of the old content.
                var file = ApplicationData.Current.RoamingFolder.CreateFile(fileInfo.FileName, CreationCollisionOption.ReplaceExisting);
                using (var stream = file.Open(FileAccess.Write, default(CancellationToken)))
                {
                    using (var writer = new StreamWriter(stream))
                    {
                        writer.Write(fileInfo.Content);
                    }
                }
            }
        }
    }
}
