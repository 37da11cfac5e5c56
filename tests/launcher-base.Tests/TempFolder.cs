using System;
using System.IO;

namespace MeldaLin.Tests
{
    // Each test gets the shipped settings and a new folder of its own.
    public abstract class TempFolder : IDisposable
    {
        /// <summary>
        /// A random name under the temp folder keeps tests from sharing files.
        /// </summary>
        protected readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        internal readonly Config cfg = Config.Load();

        public void Dispose()
        {
            // The recursive delete removes everything the test wrote.
            Directory.Delete(dir, true);
        }
    }
}
