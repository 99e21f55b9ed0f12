/*
 * File operations by path, named as in System.IO.File: reading and writing text, with an optional
 * Encoding, reading and writing bytes, checking that a file exists, copying and deleting.
 */
using System.Text;

namespace Branevia.Pepe.Common.Decoupling
{
    public interface IFile
    {
        void WriteAllText(string filePath, string text);
        bool Exists(string filePath);
        string ReadAllText(string filePath);
        void WriteAllText(string filePath, string text, Encoding encoding);
        void Delete(string filePath);
        void Copy(string fromPath, string toPath);
        void WriteAllBytes(string filePath, byte[] bytes);
        byte[] ReadAllBytes(string filePath);
    }
}
