/*
 * Starts a load of a file in streaming assets or a check that it exists, each returning an
 * operation object.
 */
using Branevia.Pepe.Common.FileInputOutput;

namespace Branevia.Pepe.Common.Decoupling
{
    public interface IFileIO
    {
        FileLoadOperation LoadFromStreamingAssets(string filePath);
        FileExistsOperation FileExistsInStreamingAssets( string filePath );
    }
}
