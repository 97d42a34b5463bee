// Stand-in for the host CMS (Telerik.Sitefinity): users, roles (per role provider), profiles,
// authentication and claims, kept in memory. Passwords are stored hashed with the user's salt and
// the host's validation key, in the form the library's PasswordChanger writes.
// Written from the library's callers; not the real product.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Security;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Security.Claims;
using Telerik.Sitefinity.Security.Model;

namespace Telerik.Sitefinity.Security.Model
{
    public class User : IDataItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Salt { get; set; }
        public int PasswordFormat { get; set; }
        public string PasswordQuestion { get; set; }
        public string PasswordAnswer { get; set; }
        public bool IsApproved { get; set; } = true;
        public bool IsLockedOut { get; set; }
        public string ProviderName { get; set; }
        public DateTime LastModified { get; set; } = DateTime.UtcNow;
        public DateTime LastPasswordChangedDate { get; private set; }

        public void SetLastPasswordChangedDate(DateTime date) => LastPasswordChangedDate = date;
    }

    public class Role : IDataItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public IList<Guid> Users { get; } = new List<Guid>();
    }

    /// <summary>A profile of a user; its fields kept by name.</summary>
    public class UserProfile : IDynamicFieldsContainer, ILocatable
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Guid Id { get; set; } = Guid.NewGuid();
        public User User { get; set; }
        public string ProfileTypeName { get; set; }
        public string UrlName { get; set; }

        public T GetValue<T>(string fieldName) => _values.TryGetValue(fieldName, out var value) ? (T)value : default(T);

        public void SetValue(string fieldName, object value) => _values[fieldName] = value;
    }

    public class SitefinityProfile : UserProfile
    {
    }
}

namespace Telerik.Sitefinity.Security.ProviderExceptions
{
    public class ValidationFailedProviderException : Exception
    {
        public ValidationFailedProviderException(string message) : base(message) { }
    }
}

namespace Telerik.Sitefinity.Security.Data
{
    public class SecurityDataProvider : DataProviderBase
    {
    }
}

namespace Telerik.Sitefinity.Security
{
    using Telerik.Sitefinity.Security.Data;

    public enum UserLoggingReason
    {
        Success,
        UserNotFound,
        UserNotApproved,
        UserLockedOut,
        UserLoggedFromDifferentIp,
        UserLimitReached,
        Unknown
    }

    public class UserManager : ManagerBase<SecurityDataProvider>
    {
        private UserManager(string providerName, string transactionName) : base(providerName, transactionName) { }

        protected override string DefaultProviderName => "Default";

        public static UserManager GetManager() => new UserManager(null, null);
        public static UserManager GetManager(string providerName) => new UserManager(providerName, null);
        public static UserManager GetManager(string providerName, string transactionName) => new UserManager(providerName, transactionName);

        /// <summary>The mails sent for passwords: (user, text).</summary>
        public static IList<KeyValuePair<string, string>> SentMails { get; } = new List<KeyValuePair<string, string>>();

        public IQueryable<User> GetUsers() => Work.Query<User>();

        public User GetUser(Guid id) => GetUsers().FirstOrDefault(x => x.Id == id);

        public User GetUser(string userName) => GetUsers().FirstOrDefault(x => string.Equals(x.UserName, userName, StringComparison.OrdinalIgnoreCase));

        public bool TryGetUser(Guid id, out User user)
        {
            user = GetUser(id);
            return user != null;
        }

        public User CreateUser(string email) => CreateUser(Guid.NewGuid(), email);

        public User CreateUser(Guid id, string email)
        {
            return Work.Add(new User { Id = id, Email = email, UserName = email, ProviderName = ProviderName });
        }

        public User CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            if (UserExists(username))
            {
                status = MembershipCreateStatus.DuplicateUserName;
                return null;
            }
            if (string.IsNullOrEmpty(password))
            {
                status = MembershipCreateStatus.InvalidPassword;
                return null;
            }
            var user = CreateUser(providerUserKey is Guid id ? id : Guid.NewGuid(), email);
            user.UserName = username;
            user.PasswordQuestion = passwordQuestion;
            user.PasswordAnswer = passwordAnswer;
            user.IsApproved = isApproved;
            SetPassword(user, password);
            status = MembershipCreateStatus.Success;
            return user;
        }

        public void Delete(User user) => Work.Delete(user);

        public bool UserExists(string userName) => GetUser(userName) != null;

        public bool EmailExists(string email) => GetUsers().Any(x => string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase));

        public bool ValidateUser(string userName, string password) => ValidateUser(GetUser(userName), password);

        public bool ValidateUser(Guid userId, string password) => ValidateUser(GetUser(userId), password);

        public bool ValidateUser(User user, string password)
        {
            return user != null && user.IsApproved && !user.IsLockedOut && user.Password == HashPassword(password, user.Salt, user.PasswordFormat);
        }

        public bool ChangePassword(string userName, string oldPassword, string newPassword) => ChangePassword(GetUser(userName), oldPassword, newPassword);

        public bool ChangePassword(Guid userId, string oldPassword, string newPassword) => ChangePassword(GetUser(userId), oldPassword, newPassword);

        public bool ChangePassword(User user, string oldPassword, string newPassword)
        {
            if (!ValidateUser(user, oldPassword) || string.IsNullOrEmpty(newPassword)) return false;
            SetPassword(user, newPassword);
            return true;
        }

        public bool ChangePasswordQuestionAndAnswer(string userName, string password, string question, string answer) => ChangePasswordQuestionAndAnswer(GetUser(userName), password, question, answer);

        public bool ChangePasswordQuestionAndAnswer(Guid id, string password, string question, string answer) => ChangePasswordQuestionAndAnswer(GetUser(id), password, question, answer);

        public bool ChangePasswordQuestionAndAnswer(User user, string password, string question, string answer)
        {
            if (!ValidateUser(user, password)) return false;
            user.PasswordQuestion = question;
            user.PasswordAnswer = answer;
            return true;
        }

        public string ResetPassword(string userName, string answer) => ResetPassword(GetUser(userName), answer);

        public string ResetPassword(Guid userId, string answer) => ResetPassword(GetUser(userId), answer);

        public string ResetPassword(User user, string answer)
        {
            if (user == null) throw new ArgumentNullException(nameof(user));
            if (user.PasswordAnswer != null && user.PasswordAnswer != answer) throw new MembershipPasswordException("The password answer is wrong.");
            var password = SecurityManager.GetRandomKey(8);
            SetPassword(user, password);
            return password;
        }

        public bool UnlockUser(string userName) => UnlockUser(GetUser(userName));

        public bool UnlockUser(Guid userId) => UnlockUser(GetUser(userId));

        private static bool UnlockUser(User user)
        {
            if (user == null) return false;
            user.IsLockedOut = false;
            return true;
        }

        /// <summary>
        /// SendPasswordMail only adds the address and text to SentMails and mails nothing, unlike
        /// Sitefinity, which sends the mail. The manager argument is ignored. A null newPassword
        /// still gives "Your password: " with nothing after it.
        /// </summary>
        public static void SendPasswordMail(UserManager manager, User user, string newPassword = null)
        {
            lock (SentMails) SentMails.Add(new KeyValuePair<string, string>(user.Email, "Your password: " + newPassword));
        }

        /// <summary>
        /// Like SendPasswordMail, SendRecoveryPasswordMail only records the address and the link
        /// text in SentMails and sends no mail, unlike Sitefinity. The manager argument is ignored.
        /// </summary>
        public static void SendRecoveryPasswordMail(UserManager manager, string userEmail, string confirmationPageUrl)
        {
            lock (SentMails) SentMails.Add(new KeyValuePair<string, string>(userEmail, "Recover your password at " + confirmationPageUrl));
        }

        private static void SetPassword(User user, string password)
        {
            user.PasswordFormat = (int)MembershipPasswordFormat.Hashed;
            user.Salt = SecurityManager.GetRandomKey(16);
            user.Password = HashPassword(password, user.Salt, user.PasswordFormat);
            user.SetLastPasswordChangedDate(DateTime.UtcNow);
        }

        /// <summary>
        /// How a password is stored, as the library's password changer writes it: clear, encrypted, or
        /// hashed, that is the HMAC-SHA1 of the password and the salt keyed with the validation key
        /// (hex), or their plain SHA-1 when the key is "Auto"; Base64 either way.
        /// </summary>
        internal static string HashPassword(string password, string salt, int format)
        {
            var text = password + salt;
            if (format == (int)MembershipPasswordFormat.Clear) return text;
            if (format == (int)MembershipPasswordFormat.Encrypted) return SecurityManager.EncryptData(text);
            var data = Encoding.Unicode.GetBytes(text);
            var key = Configuration.Environment.EnvironmentVariables.Current.GetValidationKey();
            using (HashAlgorithm hash = key == "Auto" ? (HashAlgorithm)SHA1.Create() : new HMACSHA1(Utilities.Utility.HexToBytes(key)))
            {
                return Convert.ToBase64String(hash.ComputeHash(data));
            }
        }
    }

    public class RoleManager : ManagerBase<SecurityDataProvider>
    {
        private RoleManager(string providerName, string transactionName) : base(providerName, transactionName) { }

        protected override string DefaultProviderName => "Default";

        public static RoleManager GetManager() => new RoleManager(null, null);
        public static RoleManager GetManager(string providerName) => new RoleManager(providerName, null);
        public static RoleManager GetManager(string providerName, string transactionName) => new RoleManager(providerName, transactionName);

        public IQueryable<Role> GetRoles() => Work.Query<Role>();

        public Role CreateRole(string roleName) => CreateRole(Guid.NewGuid(), roleName);

        public Role CreateRole(Guid id, string roleName) => Work.Add(new Role { Id = id, Name = roleName });

        public Role GetRole(string roleName) => GetRoles().FirstOrDefault(x => string.Equals(x.Name, roleName, StringComparison.OrdinalIgnoreCase));

        public Role GetRole(Guid id) => GetRoles().FirstOrDefault(x => x.Id == id);

        public bool RoleExists(string roleName) => GetRole(roleName) != null;

        public void Delete(Role role) => Work.Delete(role);

        public void AddUserToRole(User user, Role role)
        {
            if (!role.Users.Contains(user.Id)) role.Users.Add(user.Id);
        }

        public void RemoveUserFromRole(User user, Role role) => RemoveUserFromRole(user.Id, role);

        public void RemoveUserFromRole(Guid userId, Role role) => role.Users.Remove(userId);

        public bool IsUserInRole(Guid userId, string roleName) => GetRole(roleName)?.Users.Contains(userId) == true;

        public bool IsUserInRole(Guid userId, Guid roleId) => GetRole(roleId)?.Users.Contains(userId) == true;

        public IEnumerable<Role> GetRolesForUser(Guid userId) => GetRoles().Where(x => x.Users.Contains(userId)).ToList();
    }

    public class UserProfileManager : ManagerBase<SecurityDataProvider>
    {
        private UserProfileManager(string providerName, string transactionName) : base(providerName, transactionName) { }

        public static UserProfileManager GetManager() => new UserProfileManager(null, null);
        public static UserProfileManager GetManager(string providerName) => new UserProfileManager(providerName, null);
        public static UserProfileManager GetManager(string providerName, string transactionName) => new UserProfileManager(providerName, transactionName);

        private const string DefaultProfileTypeName = "Telerik.Sitefinity.Security.Model.SitefinityProfile";

        public UserProfile CreateProfile(User user) => CreateProfile(user, Guid.NewGuid(), DefaultProfileTypeName);

        public UserProfile CreateProfile(User user, string profileTypeName) => CreateProfile(user, Guid.NewGuid(), profileTypeName);

        public UserProfile CreateProfile(User user, Guid profileId) => CreateProfile(user, profileId, DefaultProfileTypeName);

        public UserProfile CreateProfile(User user, Guid profileId, Type profileType)
        {
            var profile = (UserProfile)Activator.CreateInstance(profileType);
            profile.Id = profileId;
            profile.User = user;
            profile.ProfileTypeName = profileType.FullName;
            return Work.Add(profile);
        }

        public UserProfile CreateProfile(User user, Guid profileId, string profileTypeName)
        {
            var type = Type.GetType(profileTypeName, false) ?? typeof(UserProfile).Assembly.GetType(profileTypeName, false);
            var profile = type != null && typeof(UserProfile).IsAssignableFrom(type) ? (UserProfile)Activator.CreateInstance(type) : new UserProfile();
            profile.Id = profileId;
            profile.User = user;
            profile.ProfileTypeName = profileTypeName;
            return Work.Add(profile);
        }

        public IQueryable<UserProfile> GetUserProfiles() => Work.Query<UserProfile>();

        public IQueryable<UserProfile> GetUserProfiles(Guid userId) => GetUserProfiles().Where(x => x.User != null && x.User.Id == userId);

        public IQueryable<UserProfile> GetUserProfiles(User user) => GetUserProfiles(user.Id);

        public UserProfile GetUserProfile(Guid userId, string profileTypeName) => GetUserProfiles(userId).FirstOrDefault(x => x.ProfileTypeName == profileTypeName);

        public UserProfile GetUserProfile(User user, string profileTypeName) => GetUserProfile(user.Id, profileTypeName);

        public UserProfile GetUserProfile(User user, Type profileType) => GetUserProfile(user.Id, profileType.FullName);

        public T GetUserProfile<T>(User user) where T : UserProfile => GetUserProfiles(user).OfType<T>().FirstOrDefault();

        /// <summary>Gives the item its url name from its id.</summary>
        public void RecompileItemUrls<T>(T item) where T : ILocatable
        {
            if (item is UserProfile profile) profile.UrlName = profile.Id.ToString("N");
        }
    }

    public class SecurityManager
    {
        public static string GetRandomKey(int length)
        {
            var bytes = new byte[length];
            using (var random = RandomNumberGenerator.Create()) random.GetBytes(bytes);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>Encrypts text with a key of the host (the validation key).</summary>
        public static string EncryptData(string text)
        {
            var data = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(ProtectedBytes(data));
        }

        private static byte[] ProtectedBytes(byte[] data)
        {
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(Configuration.Environment.EnvironmentVariables.Current.GetValidationKey()));
                aes.IV = new byte[16];
                using (var encryptor = aes.CreateEncryptor()) return encryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }

        public static UserLoggingReason AuthenticateUser(string membershipProviderName, string userName, string password, bool persistent)
        {
            return AuthenticateUser(membershipProviderName, userName, password, persistent, out _);
        }

        /// <summary>Checks the password against the stored user and makes the user the current identity.</summary>
        public static UserLoggingReason AuthenticateUser(string membershipProviderName, string userName, string password, bool persistent, out User user)
        {
            var manager = UserManager.GetManager(membershipProviderName);
            user = manager.GetUser(userName);
            if (user == null) return UserLoggingReason.UserNotFound;
            if (!user.IsApproved) return UserLoggingReason.UserNotApproved;
            if (user.IsLockedOut) return UserLoggingReason.UserLockedOut;
            if (!manager.ValidateUser(user, password))
            {
                user = null;
                return UserLoggingReason.Unknown;
            }
            var roles = RoleManager.GetManager().GetRolesForUser(user.Id).Concat(RoleManager.GetManager("AppRoles").GetRolesForUser(user.Id));
            ClaimsManager.SetCurrentIdentity(new SitefinityIdentity(user, roles.Select(x => new RoleInfo { Id = x.Id, Name = x.Name })));
            return UserLoggingReason.Success;
        }

        public static void Logout() => ClaimsManager.SetCurrentIdentity(null);
    }
}

namespace Telerik.Sitefinity.Security.Claims
{
    public class RoleInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class SitefinityIdentity : ClaimsIdentity
    {
        public SitefinityIdentity(User user, IEnumerable<RoleInfo> roles) : base("Sitefinity")
        {
            UserId = user.Id;
            AddClaim(new Claim(ClaimTypes.Name, user.UserName ?? string.Empty));
            Roles = roles.ToList();
        }

        public Guid UserId { get; }
        public IList<RoleInfo> Roles { get; }
    }

    public interface ISitefinityClaimsAuthenticationModule
    {
        IEnumerable<string> GetSignOutAuthenticationTypes();
    }

    public class SitefinityClaimsAuthenticationModule : ISitefinityClaimsAuthenticationModule
    {
        public IList<string> AuthenticationTypes { get; } = new List<string> { "ApplicationCookie", "ExternalCookie" };

        public IEnumerable<string> GetSignOutAuthenticationTypes() => AuthenticationTypes;
    }

    /// <summary>The current identity: of the request's items inside a request, else of the host.</summary>
    public static class ClaimsManager
    {
        private const string Key = "sf_identity";
        private static SitefinityIdentity _identity;

        public static ISitefinityClaimsAuthenticationModule CurrentAuthenticationModule { get; set; } = new SitefinityClaimsAuthenticationModule();

        public static SitefinityIdentity GetCurrentIdentity(string label = null)
        {
            var context = HttpContext.Current;
            return context != null ? context.Items[Key] as SitefinityIdentity : _identity;
        }

        public static void SetCurrentIdentity(SitefinityIdentity identity)
        {
            var context = HttpContext.Current;
            if (context != null) context.Items[Key] = identity;
            else _identity = identity;
        }

        /// <summary>
        /// The context and principal are ignored here, and only the stored identity is cleared,
        /// unlike Sitefinity, which also signs the user out of its authentication cookies.
        /// </summary>
        public static void Logout(HttpContextBase context, ClaimsPrincipal principal = null) => SetCurrentIdentity(null);

        /// <summary>
        /// This overload also ignores its context and principal, and only clears the identity that
        /// GetCurrentIdentity returns.
        /// </summary>
        public static void Logout(HttpContext context = null, ClaimsPrincipal principal = null) => SetCurrentIdentity(null);
    }
}
