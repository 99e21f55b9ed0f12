// BinaryFormatter is obsolete on .NET (SYSLIB0011) and throws there since .NET 9; nothing in the build encrypts with this cipher.
#pragma warning disable SYSLIB0011
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Security
{
    /// <summary>
    /// Implements IEncryptAlgorithm by XOR-ing bytes with a random key generated per instance and
    /// kept only in that instance, so data round-trips only through the XorCipher that encrypted
    /// it.
    /// </summary>
    public sealed class XorCipher : IEncryptAlgorithm
    {
        private readonly byte[] _key;

        /// <summary>
        /// Fills keySize bytes from the cryptographic random number generator; the default is 128
        /// bytes.
        /// </summary>
        public XorCipher(int keySize = 128)
        {
            RandomNumberGenerator rng = new RNGCryptoServiceProvider();
            _key = new byte[keySize];
            rng.GetBytes(_key);
        }

        /// <summary>
        /// A byte array is XOR-ed as it is; any other value is first serialized with
        /// BinaryFormatter, so it must be serializable.
        /// </summary>
        public object Encrypt(object value)
        {
            byte[] buffer = ConvertToByteArray(value);
            return Cipher(buffer);
        }

        /// <summary>
        /// Anything that is not a byte array, including null, decrypts to null; otherwise the XOR
        /// is undone and the bytes are deserialized.
        /// </summary>
        public object Decrypt(object value)
        {
            byte[] buffer = value as byte[];
            if (buffer == null)
            {
                return null;
            }

            buffer = Cipher(buffer);
            return ConvertToObject(buffer);
        }

        private byte[] Cipher(byte[] value)
        {
            byte[] resultBuffer = new byte[value.Length];
            for (int i = 0; i < resultBuffer.Length; ++i)
            {
                // The key repeats every _key.Length bytes: with a 128-byte key, byte 130 is XOR-ed
                // with key byte 2. XOR is its own inverse, so running Cipher twice returns the
                // input.
                resultBuffer[i] = (byte) (value[i] ^ _key[i % _key.Length]);
            }

            return resultBuffer;
        }

        private byte[] ConvertToByteArray(object value)
        {
            byte[] buffer = value as byte[];
            if (buffer != null)
            {
                return buffer;
            }

            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, value);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The stream is rewound after writing, because otherwise reading would start at its end.
        /// </summary>
        private object ConvertToObject(byte[] value)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                stream.Write(value, 0, value.Length);
                stream.Seek(0, SeekOrigin.Begin);
                return formatter.Deserialize(stream);
            }
        }
    }

    /// <summary>
    /// EncryptedData bound to a new XorCipher with the default key size, so each instance has its
    /// own key.
    /// </summary>
    public sealed class XorEncryptedData<T> : EncryptedData<T>
    {
        public XorEncryptedData() : base(new XorCipher())
        {
        }
    }
}
