/*
 * Gives each instance its own GUID-named folder under the system temp path, created in the
 * constructor, where tests can name or create files. Clear deletes the folder's files through the
 * replaceable file system provider, while creation and final deletion use System.IO directly.
 * Dispose removes the folder recursively, and the finalizer does the same if Dispose is never
 * called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rendario.Applications.Common.Types;

namespace Rendario.Applications.Common.TestUtils
{
    public class TemporaryFilesHelper : IDisposable
    {
        /// <summary>
        /// Set on the first cleanup, so repeated Dispose calls, or the finalizer after an explicit
        /// Dispose, do nothing further.
        /// </summary>
        private bool disposed;

        public TemporaryFilesHelper()
        {
            PrivateTemporaryFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(PrivateTemporaryFolder);
        }

        ~TemporaryFilesHelper()
        {
            Dispose(false);
        }

        public IFileSystemProvider FileSystemProvider { get; set; } = new FileSystemProvider();

        public string PrivateTemporaryFolder { get; private set; }


        /// <summary>
        /// Returns a path only and creates no file. For example, extension "txt" gives
        /// "&lt;guid&gt;.txt" inside the folder, while null or empty leaves the name without an
        /// extension.
        /// </summary>
        public string GetTempFileName(string extension = null)
        {
            var filePath = Path.Combine(PrivateTemporaryFolder, Guid.NewGuid().ToString());

            if (!string.IsNullOrEmpty(extension))
            {
                filePath = Path.ChangeExtension(filePath, extension);
            }

            return filePath;
        }

        public void Clear()
        {
            foreach (var temporaryFilePath in FileSystemProvider.GetFilesFromDirectory(PrivateTemporaryFolder))
            {
                FileSystemProvider.DeleteFileSafe(temporaryFilePath);
            }
        }

        /// <summary>
        /// Each name is taken relative to the private folder, and null or empty entries are
        /// skipped. File.Create truncates an existing file, and its stream is closed at once so the
        /// file is not held open.
        /// </summary>
        public void CreateFiles(IList<string> files)
        {
            foreach (var file in files)
            {
                if (!string.IsNullOrEmpty(file))
                {
                    File.Create(Path.Combine(PrivateTemporaryFolder, file)).Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.disposed = true;
                // Any exception from the recursive delete is swallowed, so neither Dispose nor the
                // finalizer throws from it.
                if (Directory.Exists(PrivateTemporaryFolder))
                {
                    try
                    {
                        Directory.Delete(PrivateTemporaryFolder, true);
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
