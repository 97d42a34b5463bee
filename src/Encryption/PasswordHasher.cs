/*
 * Produces BCrypt hashes tagged with a Base64 marker suffix, so stored values can be recognised as
 * hashes.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Zalrivel.Sitefinity.Utils.Encryption.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Encryption
{
    public class PasswordHasher : IPasswordHasher
    {
        private const string HashIdentifier = "!hash!";

        public string BuildHash(string password)
        {
            return BCrypt.Net.BCrypt.HashPassword(password) + GetMarker();
        }

        public bool IsHash(string testValue)
        {
            // Regex.IsMatch throws ArgumentNullException for a null testValue.
            return Regex.IsMatch(testValue, Regex.Escape(GetMarker()) + "$");
        }

        public bool VerifyHash(string password, string hash)
        {
            // Strips the marker so BCrypt receives its own hash format.
            hash = hash.Replace(GetMarker(), "");
            return BCrypt.Net.BCrypt.Verify(password, hash);
        }

        public string GetMarker()
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(HashIdentifier));
        }
    }
}
