/*
 * Wraps user profiles behind an interface. It reads one profile of a given kind, creates profiles,
 * lists them for one user or for all users, and commits with SaveChanges. The profile kind can be
 * given as a generic type, a Type or a type-name string.
 */
using System;
using System.Linq;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.Sitefinity.Utils.Users.Interfaces
{
    [System.Obsolete("Use sitefinity manager instead")]
    public interface IUserProfileManagerWrapper
    {
        TUserProfileType GetUserProfile<TUserProfileType>(User user)
            where TUserProfileType : UserProfile;

        UserProfile GetUserProfile(User user, string profileTypeName);

        UserProfile GetUserProfile(Guid userId, string profileTypeName);

        UserProfile GetUserProfile(User user, Type profileType);

        UserProfile CreateProfile(User user, Guid profileId, Type profileType);
        
        UserProfile CreateProfile(User user, Guid profileId, string profileTypeName);

        UserProfile CreateProfile(User user, Guid profileId);
        
        UserProfile CreateProfile(User user, string profileTypeName);

        UserProfile CreateProfile(User user);

        IQueryable<UserProfile> GetUserProfiles();

        IQueryable<UserProfile> GetUserProfiles(Guid userId);

        IQueryable<UserProfile> GetUserProfiles(User user);

        /// <summary>
        /// The constraint admits any ILocatable, not only profiles.
        /// </summary>
        void RecompileItemUrls<TItem>(TItem item) where TItem : ILocatable;

        void SaveChanges();
    }
}
