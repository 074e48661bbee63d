/*
 * Gives each test its own file path and reads files that a background thread may still be writing.
 */
using System;
using System.IO;
using System.Threading;

namespace FIX.Common.Tests
{
    /// <summary>Temporary files for the tests, and waits for what a background thread writes.</summary>
    static class TestFiles
    {
        public static string NewPath(string name)
        {
            // A fresh GUID folder per call keeps tests that run in parallel from sharing files.
            string folder = Path.Combine(Path.GetTempPath(), "FIX.Common.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        public static string Read(string path)
        {
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            // FileShare.ReadWrite lets the read succeed while a writer still holds the file open.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public static string WaitFor(string path, string text)
        {
            // Polls for up to 10000 ms and then returns whatever is there, so the caller's
            // assertion reports the mismatch.
            SpinWait.SpinUntil(() => Read(path).Contains(text), 10000);
            return Read(path);
        }
    }
}
