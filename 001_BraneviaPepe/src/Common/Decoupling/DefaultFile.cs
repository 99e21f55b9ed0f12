/*
 * Thin IFile wrapper in which every method forwards directly to System.IO.File, so file access can
 * be replaced behind the interface.
 */
using System.IO;
using System.Text;

namespace Branevia.Pepe.Common.Decoupling
{
    public class DefaultFile : IFile
    {
        public void WriteAllText(string filePath, string text)
        {
            // Without an explicit encoding, File.WriteAllText writes UTF-8 without a byte order
            // mark and overwrites any existing file.
            File.WriteAllText(filePath, text);
        }

        public bool Exists(string filePath)
        {
            return File.Exists(filePath);
        }

        public string ReadAllText(string filePath)
        {
            return File.ReadAllText(filePath);
        }

        public void WriteAllText(string filePath, string text, Encoding encoding)
        {
            File.WriteAllText(filePath, text, encoding);
        }

        public void Delete(string filePath)
        {
            File.Delete(filePath);
        }

        public void Copy(string fromPath, string toPath)
        {
            // This File.Copy overload throws if the destination already exists.
            File.Copy(fromPath, toPath);
        }

        public void WriteAllBytes(string filePath, byte[] bytes)
        {
            File.WriteAllBytes(filePath, bytes);
        }

        public byte[] ReadAllBytes(string filePath)
        {
            return File.ReadAllBytes(filePath);
        }
    }
}
