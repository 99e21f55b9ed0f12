/*
 * Forwards directory checks, creation and deletion to System.IO.Directory.
 */
using System.IO;

namespace Branevia.Pepe.Common.Decoupling
{
    public class DefaultDirectory : IDirectory
    {
        public bool Exists(string folderPath)
        {
            return Directory.Exists(folderPath);
        }

        public void Delete(string folderPath)
        {
            // Recursive, so all files and subfolders are removed as well.
            Directory.Delete(folderPath, true);
        }

        public void CreateDirectory(string folderPath)
        {
            Directory.CreateDirectory(folderPath);
        }
    }
}
