/*
 * Puts the platform UserProfileManager behind IUserProfileManagerWrapper, so profiles can be
 * created, looked up, have their item URLs recompiled and be saved through an injectable
 * interface. Every method forwards to the one injected manager, so SaveChanges commits whatever
 * that shared manager holds from earlier calls made here. The class is marked obsolete in favour
 * of the manager itself.
 */
using Zalrivel.Sitefinity.Utils.Users.Interfaces;
using System;
using System.Linq;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.Sitefinity.Utils.Users
{
    [Obsolete("Use sitefinity manager instead")]
    public class UserProfileManagerWrapper : IUserProfileManagerWrapper
    {
        private readonly UserProfileManager _userProfileManager;
        public UserProfileManagerWrapper(UserProfileManager userProfileManager)
        {
            // Rejects a null manager at construction, so later calls need no check.
            _userProfileManager = userProfileManager ?? throw new ArgumentNullException(nameof(userProfileManager));
        }

        /// <summary>
        /// The CreateProfile overloads differ in how much is given: an explicit id, a profile type
        /// as a Type or as a type name, or neither, which leaves those choices to the manager.
        /// </summary>
        public UserProfile CreateProfile(User user, Guid profileId, Type profileType)
        {
            return _userProfileManager.CreateProfile(user, profileId, profileType);
        }

        public UserProfile CreateProfile(User user, Guid profileId, string profileTypeName)
        {
            return _userProfileManager.CreateProfile(user, profileId, profileTypeName);
        }

        public UserProfile CreateProfile(User user, Guid profileId)
        {
            return _userProfileManager.CreateProfile(user, profileId);
        }

        public UserProfile CreateProfile(User user, string profileTypeName)
        {
            return _userProfileManager.CreateProfile(user, profileTypeName);
        }

        public UserProfile CreateProfile(User user)
        {
            return _userProfileManager.CreateProfile(user);
        }

        /// <summary>
        /// In the generic lookup, TUserProfileType gives the profile type, must derive from
        /// UserProfile, and types the returned profile.
        /// </summary>
        public TUserProfileType GetUserProfile<TUserProfileType>(User user) where TUserProfileType : UserProfile
        {
            return _userProfileManager.GetUserProfile<TUserProfileType>(user);
        }

        public UserProfile GetUserProfile(User user, string profileTypeName)
        {
            return _userProfileManager.GetUserProfile(user, profileTypeName);
        }

        public UserProfile GetUserProfile(Guid userId, string profileTypeName)
        {
            return _userProfileManager.GetUserProfile(userId, profileTypeName);
        }

        public UserProfile GetUserProfile(User user, Type profileType)
        {
            return _userProfileManager.GetUserProfile(user, profileType);
        }

        /// <summary>
        /// The returned queries are deferred; the overloads cover all profiles, or the profiles of
        /// one user named by id or by entity.
        /// </summary>
        public IQueryable<UserProfile> GetUserProfiles()
        {
            return _userProfileManager.GetUserProfiles();
        }

        public IQueryable<UserProfile> GetUserProfiles(Guid userId)
        {
            return _userProfileManager.GetUserProfiles(userId);
        }

        public IQueryable<UserProfile> GetUserProfiles(User user)
        {
            return _userProfileManager.GetUserProfiles(user);
        }

        /// <summary>
        /// Takes any ILocatable item, not only a profile, and forwards it unchanged.
        /// </summary>
        public void RecompileItemUrls<TItem>(TItem item) where TItem : ILocatable
        {
            _userProfileManager.RecompileItemUrls(item);
        }

        public void SaveChanges()
        {
            _userProfileManager.SaveChanges();
        }
    }
}
