/*
 * Encrypt and Decrypt over untyped values; results come back as object and need casting.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Security
{
    public interface IEncryptAlgorithm
    {
        object Encrypt(object value);
        object Decrypt(object value);
    }
}
