/*
 * Puts the platform UserManager behind IUserManagerWrapper, so user creation, lookup, password and
 * question changes, validation, unlocking and password mails go through an injectable interface.
 * One UserManager instance is injected and shared by every call, so SaveChanges commits whatever
 * that same instance holds from earlier calls such as CreateUser or Delete. Each method passes its
 * arguments straight through and returns the manager's result unchanged, and the class is marked
 * obsolete in favour of the manager itself.
 */
using Zalrivel.Sitefinity.Utils.Users.Interfaces;
using System;
using System.Linq;
using System.Web.Security;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.Sitefinity.Utils.Users
{
    [Obsolete("Use sitefinity manager instead")]
    public class UserManagerWrapper : IUserManagerWrapper
    {
        private readonly UserManager _userManager;

        public UserManagerWrapper(UserManager userManager)
        {
            // Fails fast on a null manager, so no method below has to check it.
            _userManager = userManager ?? throw new ArgumentNullException(nameof(userManager));
        }

        /// <summary>
        /// The three ChangePassword overloads differ only in how the user is identified (entity,
        /// user name or id), and each returns the manager's bool.
        /// </summary>
        public bool ChangePassword(User user, string oldPassword, string newPassword)
        {
            return _userManager.ChangePassword(user, oldPassword, newPassword);
        }

        public bool ChangePassword(string userName, string oldPassword, string newPassword)
        {
            return _userManager.ChangePassword(userName, oldPassword, newPassword);
        }

        public bool ChangePassword(Guid userId, string oldPassword, string newPassword)
        {
            return _userManager.ChangePassword(userId, oldPassword, newPassword);
        }

        /// <summary>
        /// These overloads name the user in the same three ways as ChangePassword and pass the
        /// current password along with the new question and answer.
        /// </summary>
        public bool ChangePasswordQuestionAndAnswer(string userName, string password, string newPasswordQuestion, string newPasswordAnswer)
        {
            return _userManager.ChangePasswordQuestionAndAnswer(userName, password, newPasswordQuestion, newPasswordAnswer);
        }

        public bool ChangePasswordQuestionAndAnswer(User user, string password, string newPasswordQuestion, string newPasswordAnswer)
        {
            return _userManager.ChangePasswordQuestionAndAnswer(user, password, newPasswordQuestion, newPasswordAnswer);
        }

        public bool ChangePasswordQuestionAndAnswer(Guid id, string password, string newPasswordQuestion, string newPasswordAnswer)
        {
            return _userManager.ChangePasswordQuestionAndAnswer(id, password, newPasswordQuestion, newPasswordAnswer);
        }

        /// <summary>
        /// The outcome of this overload is reported through the MembershipCreateStatus out
        /// parameter, which the manager fills.
        /// </summary>
        public User CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            return _userManager.CreateUser(username, password, email, passwordQuestion, passwordAnswer, isApproved, providerUserKey, out status);
        }

        public User CreateUser(Guid id, string email)
        {
            return _userManager.CreateUser(id, email);
        }

        public User CreateUser(string email)
        {
            return _userManager.CreateUser(email);
        }

        public void Delete(User item)
        {
            _userManager.Delete(item);
        }

        public bool EmailExists(string email)
        {
            return _userManager.EmailExists(email);
        }

        public User GetUser(Guid id)
        {
            return _userManager.GetUser(id);
        }

        public User GetUser(string userName)
        {
            return _userManager.GetUser(userName);
        }

        /// <summary>
        /// The IQueryable is returned as is, so filters a caller adds are composed onto it and run
        /// only when the result is enumerated.
        /// </summary>
        public IQueryable<User> GetUsers()
        {
            return _userManager.GetUsers();
        }

        /// <summary>
        /// Returns the string the manager produces for the reset; the three overloads name the user
        /// by entity, user name or id.
        /// </summary>
        public string ResetPassword(User user, string answer)
        {
            return _userManager.ResetPassword(user, answer);
        }

        public string ResetPassword(string userName, string answer)
        {
            return _userManager.ResetPassword(userName, answer);
        }

        public string ResetPassword(Guid userId, string answer)
        {
            return _userManager.ResetPassword(userId, answer);
        }

        /// <summary>
        /// Commits the pending changes held by the shared manager; the wrapper itself tracks
        /// nothing.
        /// </summary>
        public void SaveChanges()
        {
            _userManager.SaveChanges();
        }

        /// <summary>
        /// The mail helpers are static on UserManager, so the held instance is passed in
        /// explicitly; newPassword defaults to null.
        /// </summary>
        public void SendPasswordMail(User user, string newPassword = null)
        {
            UserManager.SendPasswordMail(_userManager, user, newPassword);
        }

        public void SendRecoveryPasswordMail(string userEmail, string confirmationPageUrl)
        {
            UserManager.SendRecoveryPasswordMail(_userManager, userEmail, confirmationPageUrl);
        }

        /// <summary>
        /// Reports success through the bool and hands the found user back through the out
        /// parameter.
        /// </summary>
        public bool TryGetUser(Guid id, out User user)
        {
            return _userManager.TryGetUser(id, out user);
        }

        public bool UnlockUser(Guid userId)
        {
            return _userManager.UnlockUser(userId);
        }

        public bool UnlockUser(string userName)
        {
            return _userManager.UnlockUser(userName);
        }

        public bool UserExists(string userName)
        {
            return _userManager.UserExists(userName);
        }

        /// <summary>
        /// The validation overloads name the user by name, entity or id and return the manager's
        /// verdict on the password.
        /// </summary>
        public bool ValidateUser(string userName, string password)
        {
            return _userManager.ValidateUser(userName, password);
        }

        public bool ValidateUser(User user, string password)
        {
            return _userManager.ValidateUser(user, password);
        }

        public bool ValidateUser(Guid userId, string password)
        {
            return _userManager.ValidateUser(userId, password);
        }
    }
}
