/*
 * Base class that maps one platform user-profile type to a model T. A subclass names the profile
 * through ProfileName and supplies GetModel and PopulateUserProfile. This class turns that name
 * into a full type string, fetches or creates the profile and calls those hooks. Reads return the
 * model, or null when the user has no such profile. SaveProfile never commits, so the caller calls
 * SaveChanges afterwards.
 */
using System;
using Zalrivel.Sitefinity.Utils.Managers.Interfaces;
using Zalrivel.Sitefinity.Utils.Users.Interfaces;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.Sitefinity.Utils.Users
{
    public abstract class UserProfileRepositoryBase<T> : IUserProfileRepositoryBase<T> where T : class, new()
    {
        public const string TypeStringBase = "Telerik.Sitefinity.Security.Model";

        private readonly UserProfileManager _userProfileManager;

        public UserProfileRepositoryBase(ISitefinityManagerFactory sitefinityManagerFactory)
        {
            _userProfileManager = sitefinityManagerFactory.GetManager<UserProfileManager>();
        }

        /// <summary>
        /// The name of the sitefinity profile. This defines the type.
        /// </summary>
        public abstract string ProfileName { get; }

        /// <summary>
        /// With ProfileName "CustomerProfile" this returns
        /// "Telerik.Sitefinity.Security.Model.CustomerProfile", the type name used for every lookup
        /// and creation below.
        /// </summary>
        public string GetTypeString()
        {
            return $"{TypeStringBase}.{ProfileName}";
        }

        public T GetUserProfile(User user)
        {
            UserProfile userProfile = _userProfileManager.GetUserProfile(user, GetTypeString());

            return GetProfile(userProfile);
        }

        public T GetUserProfile(Guid userId)
        {
            UserProfile userProfile = _userProfileManager.GetUserProfile(userId, GetTypeString());

            return GetProfile(userProfile);
        }

        /// <summary>
        /// Gets the object of the model type from a profile.
        /// </summary>
        protected abstract T GetModel(UserProfile profile);

        public void SaveProfile(User user, T model)
        {
            user = user ?? throw new ArgumentNullException(nameof(user));
            model = model ?? throw new ArgumentNullException(nameof(model));

            UserProfile userProfile = _userProfileManager.GetUserProfile(user, GetTypeString());

            // A user without a profile of this type gets one created here with a new random id, so
            // SaveProfile behaves the same on first and later saves.
            if (userProfile == null)
            {
                userProfile = _userProfileManager.CreateProfile(user, Guid.NewGuid(), GetTypeString());
            }

            PopulateUserProfile(userProfile, model);
            _userProfileManager.RecompileItemUrls(userProfile);
        }

        protected abstract void PopulateUserProfile(UserProfile profile, T model);

        public void SaveChanges()
        {
            _userProfileManager.SaveChanges();
        }

        private T GetProfile(UserProfile profile)
        {
            // When no profile is found the result is default(T), which is null because T is
            // constrained to class, and GetModel is never called with null.
            if (profile == null)
            {
                return default(T);
            }

            return GetModel(profile);
        }
    }
}
