/*
 * Deletes one stored bundle, given its path.
 */
namespace Branevia.Pepe.Common.AssetFileSystem
{
    public interface IBundleDeleter
    {
        void DeleteBundle(string bundlePath);
    }
}
