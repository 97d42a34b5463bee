/*
 * Wraps user membership behind an interface. It covers lookups, creation, deletion, password
 * changes and resets, recovery mail, credential checks, unlocking and existence tests. Most
 * operations come in overloads keyed by a User, a user name or a Guid id, so callers can use
 * whichever identifier they hold. Changes are committed through SaveChanges.
 */
using System;
using System.Linq;
using System.Web.Security;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.Sitefinity.Utils.Users.Interfaces
{
    [System.Obsolete("Use sitefinity manager instead")]
    public interface IUserManagerWrapper
    {
        User GetUser(Guid id);

        User GetUser(string userName);

        void SendPasswordMail(User user, string newPassword = null);

        void SendRecoveryPasswordMail(string userEmail, string confirmationPageUrl);

        IQueryable<User> GetUsers();

        /// <summary>
        /// Each change overload needs the old password and reports the outcome as a bool.
        /// </summary>
        bool ChangePassword(User user, string oldPassword, string newPassword);

        bool ChangePassword(string userName, string oldPassword, string newPassword);

        bool ChangePassword(Guid userId, string oldPassword, string newPassword);

        bool ChangePasswordQuestionAndAnswer(string userName, string password, string newPasswordQuestion, string newPasswordAnswer);

        bool ChangePasswordQuestionAndAnswer(User user, string password, string newPasswordQuestion, string newPasswordAnswer);

        bool ChangePasswordQuestionAndAnswer(Guid id, string password, string newPasswordQuestion, string newPasswordAnswer);

        string ResetPassword(User user, string answer);

        string ResetPassword(string userName, string answer);

        string ResetPassword(Guid userId, string answer);

        bool ValidateUser(string userName, string password);

        bool ValidateUser(User user, string password);

        bool ValidateUser(Guid userId, string password);

        /// <summary>
        /// This CreateUser takes the full membership-style argument list and reports its outcome
        /// through the out MembershipCreateStatus. The shorter overloads take only an email,
        /// optionally with an id.
        /// </summary>
        User CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status);

        User CreateUser(Guid id, string email);

        User CreateUser(string email);

        void Delete(User item);

        bool UnlockUser(Guid userId);

        bool UnlockUser(string userName);

        bool UserExists(string userName);

        bool EmailExists(string email);

        bool TryGetUser(Guid id, out User user);

        void SaveChanges();
    }
}
