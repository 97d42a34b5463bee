/*
 * Sets a user's password directly, without checking the old one. ChangePassword gives the user a
 * fresh random salt, hashes password plus salt through EncryptPassword and ComputeHash, stamps the
 * change dates and commits through the UserManager obtained from the factory. EncryptPassword also
 * handles the Clear and Encrypted formats. ComputeHash chooses between a plain SHA-1 digest and a
 * keyed HMAC-SHA1, depending on the environment's validation key.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web.Security;
using Zalrivel.Sitefinity.Utils.Managers.Interfaces;
using Zalrivel.Sitefinity.Utils.Users.Interfaces;
using Telerik.Sitefinity.Configuration.Environment;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Security.ProviderExceptions;
using Telerik.Sitefinity.Utilities;

namespace Zalrivel.Sitefinity.Utils.Users
{
    public class PasswordChanger : IPasswordChanger
    {
        private const string TempPlainPassword = "CHANGE_ME";
        private readonly UserManager _userManager;

        public PasswordChanger(ISitefinityManagerFactory managerFactory)
        {
            _userManager = managerFactory.GetManager<UserManager>();
        }

        public void ChangePassword(User user, string password)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));

            // A non-null but blank password such as "   " is rejected here as well, with the same
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(password))
            {
                throw new ArgumentNullException(nameof(password));
            }

            // The format is set to Hashed first, so the cast on the lines below always sends
            // EncryptPassword down the Hashed branch.
            user.PasswordFormat = (int)MembershipPasswordFormat.Hashed;
            // A new salt on every change means the same password stored twice yields different
            // stored values.
            user.Salt = SecurityManager.GetRandomKey(16);
            user.Password = EncryptPassword(password, user.Salt, (MembershipPasswordFormat)user.PasswordFormat);
            user.SetLastPasswordChangedDate(DateTime.UtcNow);
            user.LastModified = DateTime.UtcNow;
            _userManager.SaveChanges();
        }

        public string EncryptPassword(string password, string salt, MembershipPasswordFormat passwordFormat)
        {
            // The salt is appended, not prepended: password "pw" with salt "xy" becomes "pwxy",
            // and a null or empty salt leaves the password as it is.
            string passwordWithSalt = password;
            if (!string.IsNullOrEmpty(salt))
                passwordWithSalt += salt;

            var encPassword = password;

            switch (passwordFormat)
            {
                case MembershipPasswordFormat.Clear:
                    encPassword = passwordWithSalt;
                    break;
                case MembershipPasswordFormat.Encrypted:
                    encPassword = SecurityManager.EncryptData(passwordWithSalt);
                    break;
                case MembershipPasswordFormat.Hashed:
                    encPassword = this.ComputeHash(passwordWithSalt);
                    break;
                default:
                    throw new ValidationFailedProviderException("Unsupported password format.");
            }

            return encPassword;
        }

        private string ComputeHash(string text)
        {
            // Encoding.Unicode gives UTF-16 little-endian bytes, two per character, so the hash
            // depends on this exact encoding of the text.
            byte[] inArray = Encoding.Unicode.GetBytes(text);

            string hashKey = EnvironmentVariables.Current.GetValidationKey();
            // With the literal "Auto" the digest is unkeyed SHA-1; any other value is read as a
            // hex string and used as the HMAC key.
            if (hashKey == "Auto")
            {
                using (var sha1 = SHA1.Create())
                {
                    return Convert.ToBase64String(sha1.ComputeHash(inArray));
                }
            }

            var key = Utility.HexToBytes(hashKey);
            return Convert.ToBase64String(ComputeHash(inArray, key));
        }

        /// <summary>
        /// HMAC-SHA1 yields 20 bytes, which ComputeHash(string) turns into a 28-character Base64
        /// string.
        /// </summary>
        internal static byte[] ComputeHash(byte[] data, byte[] hashKey)
        {
            using (HMACSHA1 hmacsha1 = new HMACSHA1())
            {
                hmacsha1.Key = hashKey;
                return hmacsha1.ComputeHash(data);
            }
        }
    }
}
