/*
 * Forwards streaming-assets loading and existence checks to the static FileIO helpers and returns
 * their operation objects unchanged.
 */
using Branevia.Pepe.Common.FileInputOutput;

namespace Branevia.Pepe.Common.Decoupling
{
    public class DefaultFileIO : IFileIO
    {
        public FileLoadOperation LoadFromStreamingAssets(string filePath)
        {
            return FileIO.LoadFromStreamingAssets(filePath);
        }

        public FileExistsOperation FileExistsInStreamingAssets(string filePath)
        {
            return FileIO.FileExistsInStreamingAssets(filePath);
        }
    }
}
