/*
 * Sets a user's password, and turns a password plus salt into the form chosen by a
 * MembershipPasswordFormat.
 */
using System.Web.Security;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.Sitefinity.Utils.Users.Interfaces
{
    public interface IPasswordChanger
    {
        void ChangePassword(User user, string password);
        string EncryptPassword(string password, string salt, MembershipPasswordFormat passwordFormat);
        
    }
}
