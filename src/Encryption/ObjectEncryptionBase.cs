/*
 * Base class for per-type encryptors. Subclasses implement Encrypt and Decrypt using EncryptValue
 * and DecryptValue, which share one fixed secret.
 */
namespace Zalrivel.Sitefinity.Utils.Encryption
{
    public abstract class ObjectEncryptionBase<T> where T : class
    {
        private const string SECRET = "ENCRYPTION_SECRET_PLACEHOLDER";

        public abstract void Encrypt(T obj);

        public abstract void Decrypt(T obj);

        protected string EncryptValue(string plainText)
        {
            // Values that already carry the marker pass through. This makes repeated Encrypt calls
            // harmless instead of raising Crypto's already-encrypted exception.
            if (Crypto.IsEncrypted(plainText))
            {
                return plainText;
            }
            return Crypto.EncryptStringAES(plainText, SECRET);
        }

        protected string DecryptValue(string encryptedText)
        {
            if (!Crypto.IsEncrypted(encryptedText))
            {
                return encryptedText;
            }
            return Crypto.DecryptStringAES(encryptedText, SECRET);
        }
    }
}
