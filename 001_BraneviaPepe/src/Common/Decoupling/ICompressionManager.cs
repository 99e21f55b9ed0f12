/*
 * Compresses and decompresses byte arrays through an interface.
 */
namespace Branevia.Pepe.Common.Decoupling
{
	public interface ICompressionManager
	{
        byte[] Decompress(byte[] bytes);
        byte[] Compress(byte[] bytes);
	}
}
