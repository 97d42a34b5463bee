/*
 * Encrypts strings and streams with Rijndael, using a key derived from a shared secret through
 * Rfc2898DeriveBytes and a fixed salt. Every output starts with a 4-byte IV length followed by the
 * IV. The encrypt methods write this header and ReadByteArray reads it back during decryption.
 * Strings are also Base64-encoded and tagged with a Base64 marker suffix, which IsEncrypted checks
 * and DecryptStringAES strips. Streams carry no marker.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Zalrivel.Sitefinity.Utils.Encryption
{
    /// <summary>
    /// Cryptography library that provides a way to encrypt values.
    /// </summary>
    public class Crypto
    {
        /// <summary>
        /// GetMarker Base64-encodes this text before use, so the suffix contains only Base64
        /// characters.
        /// </summary>
        private const string MARKER = "(!~~~@Encrypted!@~~~!)";
        /// <summary>
        /// One salt serves every call, so the same secret always derives the same key. Only the
        /// random IV differs between encryptions.
        /// </summary>
        private static readonly byte[] _salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

        /// <summary>
        /// Indicates if the value has been encrypted before by this library.
        /// </summary>
        public static bool IsEncrypted(string value)
        {
            var marker = GetMarker();
            // Because the length check is strict, a string that consists only of the marker does
            // not count as encrypted.
            return value != null && value.Length > marker.Length && value.EndsWith(marker);
        }

        /// <summary>
        /// Encrypts a byte stream using a shared secret.
        /// </summary>
        public static Stream EncryptStreamAES(Stream inputStream, string sharedSecret)
        {
            if (inputStream == null) throw new System.ArgumentNullException(nameof(inputStream));
            // Rewinds the input so the whole stream is encrypted wherever the caller left its
            // position. The stream must therefore be seekable.
            inputStream.Seek(0, SeekOrigin.Begin);
            if (string.IsNullOrEmpty(sharedSecret)) throw new System.ArgumentNullException(nameof(sharedSecret));

            // Create a new instance of the RijndaelManaged class
            // This generates a new key and initialization vector (IV).
            RijndaelManaged encryptor = null;
            try
            {
                var key = new Rfc2898DeriveBytes(sharedSecret, _salt);
                encryptor = new RijndaelManaged { Padding = PaddingMode.PKCS7 };
                // RijndaelManaged defaults to a 256-bit key and a 128-bit block. So 32 key bytes
                // are derived here, and the IV it generated is 16 bytes.
                encryptor.Key = key.GetBytes(encryptor.KeySize / 8);

                // Create the streams used for encryption.
                var encryptTransform = encryptor.CreateEncryptor(encryptor.Key, encryptor.IV);
                var outputStream = new MemoryStream();

                // Layout is [4-byte IV length, e.g. 16][IV][cipher blocks]. BitConverter uses the
                // machine's byte order, and DecryptStreamAES reads it back the same way.
                outputStream.Write(System.BitConverter.GetBytes(encryptor.IV.Length), 0, 4);
                outputStream.Write(encryptor.IV, 0, encryptor.IV.Length);

                // The CryptoStream is not disposed, because disposing it would close outputStream.
                // FlushFinalBlock writes the PKCS7-padded last block instead.
                var encryptStream = new CryptoStream(outputStream, encryptTransform, CryptoStreamMode.Write);
                inputStream.CopyTo(encryptStream);
                encryptStream.FlushFinalBlock();
                // The stream is returned rewound to position 0, ready for the caller to read.
                outputStream.Seek(0, SeekOrigin.Begin);
                return outputStream;

            }
            finally
            {
                // Clear the RijndaelManaged object.
                encryptor?.Clear();
            }
        }

        /// <summary>
        /// Decrypts an byte stream using a shared secret.
        /// </summary>
        public static Stream DecryptStreamAES(Stream inputStream, string sharedSecret)
        {
            if (inputStream == null) throw new System.ArgumentNullException(nameof(inputStream));
            inputStream.Seek(0, SeekOrigin.Begin);
            if (string.IsNullOrEmpty(sharedSecret)) throw new System.ArgumentNullException(nameof(sharedSecret));

            RijndaelManaged decryptor = null;
            try
            {
                var key = new Rfc2898DeriveBytes(sharedSecret, _salt);
                decryptor = new RijndaelManaged { Padding = PaddingMode.PKCS7 };

                decryptor.Key = key.GetBytes(decryptor.KeySize / 8);
                // Reads the length prefix and IV written by EncryptStreamAES, which leaves the
                // input positioned at the first cipher byte.
                decryptor.IV = ReadByteArray(inputStream);
                // Create the streams used for decryption.
                var decryptTransform = decryptor.CreateDecryptor(decryptor.Key, decryptor.IV);

                inputStream.Flush();
                // leaveOpen is true, so the caller's input stream stays open after the
                // CryptoStream is disposed.
                using (var cryptStreamDecrypt = new CryptoStream(inputStream, decryptTransform, CryptoStreamMode.Read, true))
                {
                    var returnStream = new MemoryStream();
                    cryptStreamDecrypt.CopyTo(returnStream);
                    cryptStreamDecrypt.Flush();
                    returnStream.Seek(0, SeekOrigin.Begin);
                    return returnStream;
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                decryptor?.Clear();
            }
        }

        /// <summary>
        /// Encrypts a string using a shared secret.
        /// With Marker
        /// </summary>
        public static string EncryptStringAES(string plainText, string sharedSecret)
        {
            // Null or empty input is returned unchanged and never gets the marker.
            if (string.IsNullOrEmpty(plainText))
            {
                return plainText;
            }

            // Refuses a value that already carries the marker, so this method cannot encrypt a
            // value twice.
            if (IsEncrypted(plainText))
            {
                throw new System.Exception("The value is already encrypted");
            }

            if (string.IsNullOrEmpty(plainText)) throw new System.ArgumentNullException(nameof(plainText));
            if (string.IsNullOrEmpty(sharedSecret)) throw new System.ArgumentNullException(nameof(sharedSecret));

            // Create a new instance of the RijndaelManaged class
            // This generates a new key and initialization vector (IV).
            string outStr = null;
            RijndaelManaged encryptor = null;
            try
            {
                var key = new Rfc2898DeriveBytes(sharedSecret, _salt);
                encryptor = new RijndaelManaged();
                encryptor.Key = key.GetBytes(encryptor.KeySize / 8);

                // Create the streams used for encryption.
                var encryptTransform = encryptor.CreateEncryptor(encryptor.Key, encryptor.IV);
                using (var ms = new MemoryStream())
                {
                    ms.Write(System.BitConverter.GetBytes(encryptor.IV.Length), 0, 4);
                    ms.Write(encryptor.IV, 0, encryptor.IV.Length);

                    // Disposing the writer and the CryptoStream flushes the final padded block, so
                    // ms.ToArray must run after this block. ToArray still works on the closed
                    // MemoryStream.
                    using (var cryptStreamEncrypt = new CryptoStream(ms, encryptTransform, CryptoStreamMode.Write))
                    using (var swEncrypt = new StreamWriter(cryptStreamEncrypt))
                    {
                        // Write all data to the stream.
                        swEncrypt.Write(plainText);
                    }
                    // Example: a 16-byte IV and 3 plaintext bytes give 4 + 16 + 16 = 36 bytes.
                    // Base64 turns these into 48 characters before the marker is appended.
                    outStr = System.Convert.ToBase64String(ms.ToArray());
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                encryptor?.Clear();
            }

            // Return the encrypted bytes from the memory stream.
            return outStr + GetMarker();
        }

        /// <summary>
        /// Decrypts an encrypted string using a shared secret.
        /// </summary>
        public static string DecryptStringAES(string cipherText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return cipherText;
            }

            // A value without the marker suffix is treated as plain text and rejected.
            if (!IsEncrypted(cipherText))
            {
                throw new System.Exception("The value is already decrypted");
            }

            var marker = GetMarker();
            // Escaping is needed because the Base64 marker may contain "+", which is a regex
            // quantifier. The "$" anchor makes sure only the trailing copy is removed.
            var regex = new Regex(Regex.Escape(marker) + "$");
            cipherText = regex.Replace(cipherText, "");

            if (string.IsNullOrEmpty(cipherText)) throw new System.ArgumentNullException(nameof(cipherText));
            if (string.IsNullOrEmpty(sharedSecret)) throw new System.ArgumentNullException(nameof(sharedSecret));

            // Create a new instance of the RijndaelManaged class
            // This generates a new key and initialization vector (IV).
            RijndaelManaged decryptor = null;
            string strReturn = null;
            try
            {
                var key = new Rfc2898DeriveBytes(sharedSecret, _salt);
                using (var ms = new MemoryStream(System.Convert.FromBase64String(cipherText)))
                {
                    decryptor = new RijndaelManaged();
                    decryptor.Key = key.GetBytes(decryptor.KeySize / 8);
                    // Reads the IV header from the decoded bytes. The CryptoStream below then
                    // decrypts the rest of the same MemoryStream.
                    decryptor.IV = ReadByteArray(ms);

                    // Create the streams used for decryption.
                    var decryptTransform = decryptor.CreateDecryptor(decryptor.Key, decryptor.IV);

                    using (var cryptStreamDecrypt = new CryptoStream(ms, decryptTransform, CryptoStreamMode.Read))
                    using (var swDecrypt = new StreamReader(cryptStreamDecrypt))
                    {
                        // Read the decrypted bytes from the decrypting stream
                        // and place them in a string.
                        strReturn = swDecrypt.ReadToEnd();
                    }
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                decryptor?.Clear();
            }

            return strReturn;
        }

        /// <summary>
        /// Reads the leading Int32 representing the number
        /// of bytes in the array, then reads that many bytes
        /// from the stream.
        /// </summary>
        private static byte[] ReadByteArray(Stream s)
        {
            var rawLength = new byte[sizeof(int)];
            // Example: a header encoding 16 allocates a 16-byte buffer. A short read at either
            // step throws rather than returning partial data.
            if (s.Read(rawLength, 0, rawLength.Length) != rawLength.Length)
            {
                throw new System.SystemException("Stream did not contain properly formatted byte array");
            }

            var buffer = new byte[System.BitConverter.ToInt32(rawLength, 0)];
            if (s.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                throw new System.SystemException("Did not read byte array properly");
            }

            return buffer;
        }

        private static string GetMarker()
        {
            return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(MARKER));
        }
    }
}
