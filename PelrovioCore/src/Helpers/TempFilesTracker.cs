namespace Pelrovio.Core.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    /// <summary>
    /// Process-wide set of temp files to remove at shutdown. It is not synchronized, so call it
    /// from a single thread.
    /// </summary>
    public static class TempFilesTracker
    {
        private static HashSet<string> tempFiles = new HashSet<string>();

        /// <summary>
        /// Best effort: files that are still locked or fail to delete are skipped silently and stay
        /// in the set.
        /// </summary>
        public static void DeleteAll()
        {
            Thread.Sleep(100);  // for tempfiles to be released by the application
            foreach (var tempFile in tempFiles)
            {
                try
                {
                    if (File.Exists(tempFile))
                    {
                        File.Delete(tempFile);
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }
        }

        public static string GetTempFilename(string extensionWithDot)
        {
            // GetTempFileName creates an empty .tmp file. That file and the returned name, which
            // has a different extension, are both registered for deletion.
            var filename = Path.GetTempFileName();
            Register(filename);
            filename = Path.ChangeExtension(filename, extensionWithDot);
            Register(filename);
            return filename;
        }

        public static void Register(string name)
        {
            // Names are lowercased so that case variants of one Windows path are stored once.
            name = name.ToLower();
            if (!tempFiles.Contains(name))
            {
                tempFiles.Add(name);
            }
        }
    }
}
