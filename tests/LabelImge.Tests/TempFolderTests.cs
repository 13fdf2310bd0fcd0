using System;
using System.IO;

namespace LabelImge.Tests
{
    /// <summary>
    /// Gives each test a folder of its own under the system's temporary folder, removed afterwards.
    /// </summary>
    public abstract class TempFolderTests : IDisposable
    {
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "labelimge-" + Guid.NewGuid().ToString("N"));

        protected TempFolderTests()
        {
            Directory.CreateDirectory(folder);
        }

        public virtual void Dispose()
        {
            Directory.Delete(folder, true);
        }
    }
}
