using System;
using System.IO;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Tests never change tracked files: each one works in a new temporary folder.
    /// </summary>
    internal static class TestFiles
    {
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "suite-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Copies the sample database beside the tests into a new folder and gives its pad file.
        /// </summary>
        public static string CopySampleDatabase()
        {
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleDatabase");
            string target = NewFolder();
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(target, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return Path.Combine(target, "Sample.pad");
        }

        public static string LayoutsOf(string in_PadPath)
        {
            return Path.Combine(Path.GetDirectoryName(in_PadPath), "Sample-database files", "Layouts");
        }
    }
}
