/*
 * Generic contract that maps a named user profile onto a model of type T. It loads the model by
 * User or by user id and saves a model back for a user.
 */
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.Sitefinity.Utils.Users.Interfaces
{
    public interface IUserProfileRepositoryBase<T>
    {
        string ProfileName { get; }

        string GetTypeString();

        T GetUserProfile(User user);

        T GetUserProfile(System.Guid userId);

        void SaveProfile(User user, T model);

        void SaveChanges();
    }
}
