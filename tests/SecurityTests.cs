/*
 * Tests the security, user, profile, toolbox, logout, multisite and system wrappers resolved from
 * the kernel against the Sitefinity managers. NewUser creates saved users with unique names, and
 * Request builds a System.Web request and makes it current for wrappers that read
 * HttpContext.Current; every test that sets it clears it in finally. The nested classes give a
 * profile repository for a Contact model, a tagged toolbox item that also acts as a filter hiding
 * everything, and a page that records what the wrapper reports as current while it runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using Ninject;
using Ninject.Parameters;
using Telerik.Sitefinity.Configuration.Environment;
using Telerik.Sitefinity.DesignerToolbox;
using Telerik.Sitefinity.Multisite;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Services;
using Xunit;
using Zalrivel.Sitefinity.Utils.Managers.Interfaces;
using Zalrivel.Sitefinity.Utils.Multisite.Interfaces;
using Zalrivel.Sitefinity.Utils.Security.Interfaces;
using Zalrivel.Sitefinity.Utils.SitefinitySystem.Interfaces;
using Zalrivel.Sitefinity.Utils.Users;
using Zalrivel.Sitefinity.Utils.Users.Interfaces;

#pragma warning disable CS0618 // the wrappers are marked obsolete

namespace Zalrivel.Sitefinity.Utils.Tests
{
    public class SecurityTests
    {
        [Fact]
        public void Roles_AppRolesAreTheirOwnProvider()
        {
            var kernel = Host.Start();
            var appRoles = kernel.Get<IAppRoleManagerWrapper>();
            var name = Unique("Reviewers");
            var user = NewUser("Secret-1");
            // The role and membership are saved, then read back through a second resolved wrapper.
            var role = appRoles.CreateRole(name);
            appRoles.AddUserToRole(user, role);
            appRoles.SaveChanges();

            var again = kernel.Get<IAppRoleManagerWrapper>();
            Assert.True(again.RoleExists(name));
            // App roles are kept apart from normal roles: the role exists for the app-role wrapper
            // only.
            Assert.False(kernel.Get<IRoleManagerWrapper>().RoleExists(name));
            // The second wrapper returns the very same role instance.
            Assert.Same(role, again.GetRole(name));
            Assert.True(again.IsUserInRole(user.Id, name));
            Assert.True(again.IsUserInRole(user.Id, role.Id));
            // The removal shows in IsUserInRole before SaveChanges is called.
            again.RemoveUserFromRole(user.Id, again.GetRole(role.Id));
            Assert.False(again.IsUserInRole(user.Id, name));
            again.Delete(role);
            again.SaveChanges();
            Assert.False(kernel.Get<IAppRoleManagerWrapper>().RoleExists(name));
        }

        [Fact]
        public void Users_AuthenticateWithTheirPasswordOnly()
        {
            var kernel = Host.Start();
            var users = kernel.Get<IUserManagerWrapper>();
            var security = kernel.Get<ISecurityManagerWrapper>();
            var claims = kernel.Get<IClaimsManagerWrapper>();
            var name = Unique("ann");
            // CreateUser reports its outcome through status, and the user is saved before it is
            // looked up by name.
            var user = users.CreateUser(name, "Secret-1", name + "@example.test", null, null, true, null, out var status);
            Assert.Equal(MembershipCreateStatus.Success, status);
            users.SaveChanges();
            Assert.True(users.UserExists(name));
            Assert.Same(user, kernel.Get<IUserManagerWrapper>().GetUser(name));

            // AuthenticateUser signs in and hands back the user; the claims identity then carries
            // that user's id until Logout.
            Assert.Equal(UserLoggingReason.Success, security.AuthenticateUser(null, name, "Secret-1", false, out var signedIn));
            Assert.Same(user, signedIn);
            Assert.Equal(user.Id, claims.GetCurrentIdentity().UserId);
            security.Logout();
            Assert.Null(claims.GetCurrentIdentity());
            // A wrong password fails and sets the user to null.
            Assert.NotEqual(UserLoggingReason.Success, security.AuthenticateUser(null, name, "wrong", false, out signedIn));
            Assert.Null(signedIn);

            // ChangePassword needs the current password and accepts the user name or the id;
            // afterwards the old password no longer validates.
            Assert.False(users.ChangePassword(name, "wrong", "Secret-2"));
            Assert.True(users.ChangePassword(user.Id, "Secret-1", "Secret-2"));
            Assert.False(users.ValidateUser(name, "Secret-1"));
            // Lockout is only set on the object, unsaved, yet authentication already reports
            // UserLockedOut; UnlockUser by name clears it.
            user.IsLockedOut = true;
            Assert.Equal(UserLoggingReason.UserLockedOut, security.AuthenticateUser(null, name, "Secret-2", false));
            Assert.True(users.UnlockUser(name));
            Assert.Equal(UserLoggingReason.Success, security.AuthenticateUser(null, name, "Secret-2", false));
            claims.Logout((HttpContext)null);
            Assert.Null(claims.GetCurrentIdentity());
        }

        [Fact]
        public void PasswordChanger_HashesWithTheValidationKeyOrAuto()
        {
            var kernel = Host.Start();
            var changer = kernel.Get<IPasswordChanger>();
            var user = NewUser("Secret-1");
            var settings = EnvironmentVariables.Current;
            var savedKey = settings.ValidationKey;
            // A 20-byte key, written as hex without the dashes BitConverter puts between bytes,
            // becomes the validation key; the previous key is restored in finally because the
            // settings object is shared.
            var key = Enumerable.Range(1, 20).Select(i => (byte)(i * 13)).ToArray();
            try
            {
                settings.ValidationKey = BitConverter.ToString(key).Replace("-", "");
                // The old salt is kept to show that every change makes a new salt.
                var oldSalt = user.Salt;
                var before = DateTime.UtcNow;
                changer.ChangePassword(user, "Other-2");
                var stored = UserManager.GetManager().GetUser(user.Id);
                Assert.NotEqual(oldSalt, stored.Salt);
                Assert.InRange(stored.LastPasswordChangedDate, before, DateTime.UtcNow);
                // Expected value: HMAC-SHA1 keyed with the validation key bytes over the UTF-16
                // text of password followed by salt, Base64 encoded.
                using (var hmac = new HMACSHA1(key))
                {
                    var hash = hmac.ComputeHash(Encoding.Unicode.GetBytes("Other-2" + stored.Salt));
                    Assert.Equal(Convert.ToBase64String(hash), stored.Password);
                }
                var security = kernel.Get<ISecurityManagerWrapper>();
                Assert.Equal(UserLoggingReason.Success, security.AuthenticateUser(null, user.UserName, "Other-2", false));
                security.Logout();

                // With the key set to Auto the hash is plain SHA1 over the same text.
                settings.ValidationKey = "Auto";
                changer.ChangePassword(user, "Other-2");
                using (var sha1 = SHA1.Create())
                {
                    Assert.Equal(Convert.ToBase64String(sha1.ComputeHash(Encoding.Unicode.GetBytes("Other-2" + stored.Salt))), stored.Password);
                }
                Assert.Equal(UserLoggingReason.Success, security.AuthenticateUser(null, user.UserName, "Other-2", false));
                security.Logout();

                // In Clear format EncryptPassword just appends the salt to the password.
                Assert.Equal("pw" + "salt", changer.EncryptPassword("pw", "salt", MembershipPasswordFormat.Clear));
                // A blank password throws ArgumentNullException, not only a null one.
                Assert.Throws<ArgumentNullException>(() => changer.ChangePassword(user, " "));
            }
            finally
            {
                settings.ValidationKey = savedKey;
            }
        }

        [Fact]
        public void ProfileRepository_SavesAndReadsItsModel()
        {
            var kernel = Host.Start();
            var repository = kernel.Get<ContactRepository>();
            var user = NewUser("Secret-1");
            // The full type name is the Sitefinity model namespace followed by ProfileName.
            Assert.Equal("Telerik.Sitefinity.Security.Model.ContactProfile", repository.GetTypeString());
            // A user without a profile gives null, not an empty model.
            Assert.Null(repository.GetUserProfile(user));

            // Saving twice updates one profile: the second phone wins and only one profile exists.
            repository.SaveProfile(user, new Contact { Phone = "555-0100" });
            repository.SaveProfile(user, new Contact { Phone = "555-0199" });
            repository.SaveChanges();
            Assert.Equal("555-0199", kernel.Get<ContactRepository>().GetUserProfile(user.Id).Phone);
            var profile = Assert.Single(kernel.Get<IUserProfileManagerWrapper>().GetUserProfiles(user));
            // The profile's URL name is its id in N format.
            Assert.Equal(profile.Id.ToString("N"), profile.UrlName);
            Assert.Throws<ArgumentNullException>(() => repository.SaveProfile(user, null));
        }

        [Fact]
        public void RoleToolboxFilter_ShowsRoleToolsToMembersOnly()
        {
            var kernel = Host.Start();
            // Built with a null next filter, so nothing follows it in the chain.
            var filter = kernel.Get<IToolboxFilter>(new ConstructorArgument("next", (object)null));
            // A tag role: followed by a role name limits the tool to that role's members; untagged
            // tools are not limited.
            var editors = new Tool("role:Editors");
            var admins = new Tool("role:Admins");
            var untagged = new Tool();
            var roles = RoleManager.GetManager();
            var member = NewUser("Secret-1");
            var other = NewUser("Secret-1");
            // Editors is created only when missing, because it can already exist in the role
            // store.
            roles.AddUserToRole(member, roles.GetRole("Editors") ?? roles.CreateRole("Editors"));
            roles.SaveChanges();
            var security = kernel.Get<ISecurityManagerWrapper>();

            security.Logout();
            // With nobody signed in every tool is visible, role tools included.
            Assert.True(filter.IsToolVisible(editors) && filter.IsToolVisible(admins));
            security.AuthenticateUser(null, other.UserName, "Secret-1", false);
            // Signed in without the role, the Editors tool is hidden while the untagged one stays.
            Assert.False(filter.IsToolVisible(editors));
            Assert.True(filter.IsToolVisible(untagged));
            security.AuthenticateUser(null, member.UserName, "Secret-1", false);
            Assert.True(filter.IsToolVisible(editors));
            // Tag prefix and role name are matched without regard to case, and sections are
            // filtered like tools.
            Assert.True(filter.IsSectionVisible(new Tool("ROLE:editors"), null));
            Assert.False(filter.IsToolVisible(admins));

            // A tool visible to this filter is still hidden when the next filter hides it, and
            // Tool as a filter hides everything.
            var chained = kernel.Get<IToolboxFilter>(new ConstructorArgument("next", new Tool()));
            Assert.False(chained.IsToolVisible(editors));
            Assert.False(chained.IsSectionVisible(untagged, null));
            security.Logout();
        }

        [Fact]
        public void UserLogout_SignsOutOfOwinAndRedirects()
        {
            var kernel = Host.Start();
            var context = Request("/account");
            try
            {
                // LogOut revokes both OWIN cookie types with a redirect to the root, and redirects
                // the response to the Sitefinity sign-out address with sts_signout set.
                kernel.Get<IUserLogout>().LogOut();
                var revoke = new HttpRequestWrapper(context.Request).GetOwinContext().Authentication.AuthenticationResponseRevoke;
                Assert.Equal(new[] { "ApplicationCookie", "ExternalCookie" }, revoke.AuthenticationTypes);
                Assert.Equal("/", revoke.Properties.RedirectUri);
                Assert.Equal(302, context.Response.StatusCode);
                Assert.Equal("/Sitefinity/SignOut?sts_signout=true&redirect_uri=%20", context.Response.RedirectLocation);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void CurrentSiteFinder_BackendUsesTheCookieOthersTheContext()
        {
            var kernel = Host.Start();
            // Main is the default and current site; the context replaces
            // SystemManager.CurrentContext and the old one is restored in finally.
            var main = new Telerik.Sitefinity.Multisite.Site { Name = "Main", IsDefault = true };
            var second = new Telerik.Sitefinity.Multisite.Site { Name = "Second" };
            var sites = new MultisiteContext { CurrentSite = main };
            sites.Sites.Add(main);
            sites.Sites.Add(second);
            var saved = SystemManager.CurrentContext;
            SystemManager.CurrentContext = sites;
            Func<ISite> find = () => kernel.Get<ICurrentSiteFinder>().FindCurrentSite();
            try
            {
                // Backend paths, starting with sitefinity in any case, take the site from the
                // sf_site cookie, and without a cookie the default site.
                Request("/sitefinity/pages", new HttpCookie("sf_site", second.Id.ToString()));
                Assert.Same(second, find());
                Request("/Sitefinity/pages");
                Assert.Same(main, find());
                // The /sf path is treated as backend too, and a cookie holding no site id gives
                // null.
                Request("/sf/x", new HttpCookie("sf_site", " "));
                Assert.Null(find());
                // Frontend paths ignore the cookie and use the context's current site.
                Request("/about", new HttpCookie("sf_site", second.Id.ToString()));
                Assert.Same(main, find());
                sites.CurrentSite = second;
                Request("/about");
                Assert.Same(second, find());
            }
            finally
            {
                SystemManager.CurrentContext = saved;
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void SystemManagerWrapper_ReadsDesignModeAndThePage()
        {
            var kernel = Host.Start();
            try
            {
                // sfaction=edit in the query string marks design mode.
                var context = Request("/home?sfaction=edit");
                var wrapper = kernel.Get<ISystemManagerWrapper>();
                Assert.True(wrapper.IsDesignMode);
                // CurrentPage is read from inside ProcessRequest while Server.Execute runs the
                // page, and must return that page.
                var page = new ProbePage { Read = () => wrapper.CurrentPage };
                context.Server.Execute(page, new StringWriter(), false);
                Assert.Same(page, page.Seen);
                Request("/home");
                Assert.False(wrapper.IsDesignMode);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        /// <summary>
        /// Eight hex digits of a new Guid keep names distinct across tests sharing the user store.
        /// </summary>
        private static string Unique(string name) => name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Creates and saves a user with a unique name and matching email, ignoring the create
        /// status.
        /// </summary>
        private static User NewUser(string password)
        {
            var users = UserManager.GetManager();
            var name = Unique("user");
            var user = users.CreateUser(name, password, name + "@example.test", null, null, true, null, out _);
            users.SaveChanges();
            return user;
        }

        // A request as System.Web builds it, made current; the app's paths set as an ASP.NET host does.
        private static HttpContext Request(string url, params HttpCookie[] cookies)
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            var uri = new Uri("http://localhost" + url);
            // The request gets no file name, the URL without its query, and the query without its
            // leading ?.
            var request = new HttpRequest("", uri.GetLeftPart(UriPartial.Path), uri.Query.TrimStart('?'));
            foreach (var cookie in cookies) request.Cookies.Add(cookie);
            // The context becomes current and is returned so tests can read its response.
            return HttpContext.Current = new HttpContext(request, new HttpResponse(new StringWriter()));
        }

        public class Contact
        {
            public string Phone { get; set; }
        }

        /// <summary>
        /// Keeps Contact in the Sitefinity profile type named ContactProfile, mapping Phone both
        /// ways.
        /// </summary>
        public class ContactRepository : UserProfileRepositoryBase<Contact>
        {
            public ContactRepository(ISitefinityManagerFactory factory) : base(factory) { }

            public override string ProfileName => "ContactProfile";

            protected override Contact GetModel(UserProfile profile) => new Contact { Phone = profile.GetValue<string>("Phone") };

            protected override void PopulateUserProfile(UserProfile profile, Contact model) => profile.SetValue("Phone", model.Phone);
        }

        // A tool or section with tags; as a filter it hides everything.
        private class Tool : IToolboxItem, IToolboxSection, IToolboxFilter
        {
            /// <summary>
            /// Tags form a set, so duplicates collapse, and Name joins them with commas.
            /// </summary>
            public Tool(params string[] tags) { Tags = new HashSet<string>(tags); }
            public string Name => string.Join(",", Tags);
            public ISet<string> Tags { get; }
            public bool IsSectionVisible(IToolboxSection section, IToolboxFilterContext context) => false;
            public bool IsToolVisible(IToolboxItem tool) => false;
        }

        private class ProbePage : Page
        {
            public Func<Page> Read;
            public Page Seen;
            public override void ProcessRequest(HttpContext context) => Seen = Read();
        }
    }
}
