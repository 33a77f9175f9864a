using System;
using System.IO;

namespace Converge.Tests
{
    /// <summary>
    /// Points the local application data folder, where the database lives, at a new temporary folder.
    /// </summary>
    public abstract class DataFolder : IDisposable
    {
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "converge-tests-" + Guid.NewGuid().ToString("N"));

        protected DataFolder()
        {
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }
    }
}
