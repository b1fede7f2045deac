/*
 * Each test instance creates a uniquely named folder under the temp path in its constructor, and
 * Dispose deletes it with its contents.
 */
using System;
using System.IO;

namespace ElveTec.Tests
{
    /// <summary>
    /// Gives each test a throwaway folder.
    /// </summary>
    public abstract class TempFolderTest : IDisposable
    {
        protected readonly string _Folder = Path.Combine(Path.GetTempPath(), "elvetec-" + Guid.NewGuid().ToString("N"));

        protected TempFolderTest()
        {
            Directory.CreateDirectory(_Folder);
        }

        public virtual void Dispose()
        {
            Directory.Delete(_Folder, true);
        }
    }
}
