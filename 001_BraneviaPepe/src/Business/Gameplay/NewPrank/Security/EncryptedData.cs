/*
 * Holds a value of type T only in the form the given IEncryptAlgorithm produces: every set
 * encrypts and every get decrypts. A null value is stored as null without calling Encrypt.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Security
{
    public class EncryptedData<T>
    {
        private object _data;
        private readonly IEncryptAlgorithm _encryptAlgorithm;

        public EncryptedData(IEncryptAlgorithm algorithm)
        {
            _encryptAlgorithm = algorithm;
            // Starts from default(T), so Get has a stored form to decrypt even before the first
            // set.
            Set(default(T));
        }

        public T Value
        {
            get { return Get(); }
            set { Set(value); }
        }

        public void Set(T value)
        {
            _data = value != null ? _encryptAlgorithm.Encrypt(value) : null;
        }

        public T Get()
        {
            return (T) _encryptAlgorithm.Decrypt(_data);
        }
    }
}
