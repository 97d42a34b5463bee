/*
 * Contract for AES encryption and decryption of strings and streams with a shared secret string,
 * plus a check of whether a string is already encrypted.
 */
using System.IO;

namespace Zalrivel.Sitefinity.Utils.Encryption.Interfaces
{
    public interface IEncryption
    {
        bool IsEncrypted(string value);
        string EncryptStringAES(string plainText, string sharedSecret);
        string DecryptStringAES(string cipherText, string sharedSecret);
        Stream EncryptStreamAES(Stream inputStream, string sharedSecret);
        Stream DecryptStreamAES(Stream inputStream, string sharedSecret);
    }
}
