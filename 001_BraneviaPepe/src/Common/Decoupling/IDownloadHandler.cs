/*
 * Exposes downloaded data as a byte array.
 */
namespace Branevia.Pepe.Common.Decoupling
{
    public interface IDownloadHandler
    {
        byte[] data { get; }
    }
}
