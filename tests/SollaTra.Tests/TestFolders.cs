/*
 * Gives each test its own new folder under the system temp path, points XDG_DATA_HOME at a
 * userdata subfolder of it, and deletes the whole tree on disposal.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SollaTra.Tests
{
    /// <summary>
    /// A temporary folder per test; the per-user settings folder (local application data) is
    /// pointed into it.
    /// </summary>
    public sealed class TestFolder : IDisposable
    {
        public string Root { get; }

        public TestFolder()
        {
            Root = Path.Combine(Path.GetTempPath(), "sollatra-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            // The variable is process-wide, so tests running side by side would overwrite each
            // other's value; the assembly attribute turning off parallel runs prevents that.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Sub("userdata"));
        }

        public string Sub(string name)
        {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public void Dispose()
        {
            // Locked or read-only files leave the folder behind instead of failing the test.
            try { Directory.Delete(Root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
