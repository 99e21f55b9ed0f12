/*
 * Checks, deletes and creates directories by folder path.
 */
namespace Branevia.Pepe.Common.Decoupling
{
    public interface IDirectory
    {
        bool Exists(string folderPath);
        void Delete(string folderPath);
        void CreateDirectory(string folderPath);
    }
}
