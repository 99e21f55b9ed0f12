/*
 * Groups the folder and file names used for static content. The path properties join folder and
 * name by plain string concatenation.
 */
using Branevia.Pepe.Common.FileManagement;

namespace Branevia.Pepe.Common.FileManagement
{
    public struct BaseStaticContentManagerCtorData
    {
        public string VersionFilename;

        public string StreamingVersionFolder;

        public string PersistentVersionFolder;

        public string CompressedContentFilename;

        public string StreamingCompressedContentFolder;

        public string PersistentContentInflateFolder;

        /// <summary>
        /// Each folder must end with its separator: "a/" plus "v.txt" gives "a/v.txt", but "a"
        /// gives "av.txt".
        /// </summary>
        public string StreamingVersionFilePath => StreamingVersionFolder + VersionFilename;

        public string PersistentVersionFilePath => PersistentVersionFolder + VersionFilename;

        public string StreamingCompressedFilePath =>
            StreamingCompressedContentFolder + CompressedContentFilename;
    }
}
