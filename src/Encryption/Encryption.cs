/*
 * Instance wrapper that forwards each IEncryption call unchanged to the static Crypto methods, so
 * callers can receive encryption through an injected interface. Behaviour, exceptions and the
 * marker format are exactly Crypto's.
 */
using System.IO;
using Zalrivel.Sitefinity.Utils.Encryption.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Encryption
{
    public class Encryption : IEncryption
    {
        public bool IsEncrypted(string value)
        {
            return Crypto.IsEncrypted(value);
        }

        public string EncryptStringAES(string plainText, string sharedSecret)
        {
            // Like Crypto, this throws if plainText already carries the marker.
            return Crypto.EncryptStringAES(plainText, sharedSecret);
        }

        public string DecryptStringAES(string cipherText, string sharedSecret)
        {
            return Crypto.DecryptStringAES(cipherText, sharedSecret);
        }

        public Stream EncryptStreamAES(Stream inputStream, string sharedSecret)
        {
            return Crypto.EncryptStreamAES(inputStream, sharedSecret);
        }

        public Stream DecryptStreamAES(Stream inputStream, string sharedSecret)
        {
            return Crypto.DecryptStreamAES(inputStream, sharedSecret);
        }
    }
}
