// Stand-in for the host CMS (Telerik.Sitefinity): the host's services (object factory, system
// manager, configuration, logging, notifications, multisite). Settings come from the site's
// appSettings or are set by the host at start. Written from the library's callers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Web;
using Telerik.Sitefinity.Multisite;
using Telerik.Sitefinity.Services.Notifications;

namespace Telerik.Sitefinity.Abstractions
{
    /// <summary>The host's service registry.</summary>
    public static class ObjectFactory
    {
        private static readonly Dictionary<Type, Func<object>> Registrations = new Dictionary<Type, Func<object>>();

        public static T Resolve<T>()
        {
            lock (Registrations)
            {
                if (Registrations.TryGetValue(typeof(T), out var create)) return (T)create();
            }
            throw new InvalidOperationException("Nothing is registered for " + typeof(T).FullName);
        }

        public static void RegisterInstance<T>(T instance)
        {
            lock (Registrations) Registrations[typeof(T)] = () => instance;
        }

        public static void RegisterType<TFrom, TTo>() where TTo : TFrom, new()
        {
            lock (Registrations) Registrations[typeof(TFrom)] = () => new TTo();
        }
    }

    public enum ConfigurationPolicy
    {
        Default,
        ErrorLog,
        Trace
    }

    public enum ExceptionPolicyName
    {
        Global,
        IgnoreExceptions,
        UnhandledExceptions
    }

    /// <summary>The host's log: each entry kept in memory and written to the trace.</summary>
    public static class Log
    {
        private static readonly List<string> Entries = new List<string>();

        public static IList<string> Read(string category)
        {
            lock (Entries) return Entries.Where(x => x.StartsWith(category + ": ")).ToList();
        }

        public static void Write(object message, ConfigurationPolicy policy)
        {
            Write(message, policy.ToString());
        }

        public static void Write(object message, string category)
        {
            lock (Entries) Entries.Add(category + ": " + message);
            System.Diagnostics.Trace.WriteLine(message, category);
        }
    }

    public static class Exceptions
    {
        /// <summary>Logs the exception; true when the policy asks the caller to rethrow it.</summary>
        public static bool HandleException(Exception ex, ExceptionPolicyName policy)
        {
            Log.Write(ex.ToString(), ConfigurationPolicy.ErrorLog);
            return policy != ExceptionPolicyName.IgnoreExceptions;
        }
    }
}

namespace Telerik.Sitefinity.Configuration
{
    /// <summary>Sections of the host's configuration, one instance each.</summary>
    public static class Config
    {
        private static readonly Dictionary<Type, object> Sections = new Dictionary<Type, object>();

        /// <summary>
        /// Each section here is a new T with its default values, made on the first call and shared
        /// after that, unlike Sitefinity, which loads its configuration sections from the site's
        /// configuration files.
        /// </summary>
        public static T Get<T>() where T : class, new()
        {
            lock (Sections)
            {
                if (!Sections.TryGetValue(typeof(T), out var section)) Sections[typeof(T)] = section = new T();
                return (T)section;
            }
        }
    }
}

namespace Telerik.Sitefinity.Configuration.Environment
{
    public class EnvironmentVariables
    {
        public static EnvironmentVariables Current { get; } = new EnvironmentVariables();

        /// <summary>The validation key: appSetting "sf:validationKey", else "Auto".</summary>
        public string ValidationKey { get; set; } = ConfigurationManager.AppSettings["sf:validationKey"] ?? "Auto";

        public string GetValidationKey() => ValidationKey;
    }
}

namespace Telerik.Sitefinity.Services
{
    using Telerik.Sitefinity.Abstractions;

    public static class ServiceBus
    {
        public static T ResolveService<T>() => ObjectFactory.Resolve<T>();
    }

    public class QueryParameters
    {
    }

    public class SystemManager
    {
        private static readonly INotificationService Notifications = new NotificationService();

        /// <summary>The multisite context of the host.</summary>
        public static MultisiteContext CurrentContext { get; set; } = new MultisiteContext();

        public static HttpContextBase CurrentHttpContext => HttpContext.Current == null ? null : new HttpContextWrapper(HttpContext.Current);

        public static bool IsDesignMode => HttpContext.Current?.Request.QueryString["sfaction"] == "edit";

        public static INotificationService GetNotificationService() => Notifications;
    }
}

namespace Telerik.Sitefinity.Services.Notifications
{
    using Telerik.Sitefinity.Services;

    public interface ISenderProfile
    {
        string ProfileName { get; }
        bool IsDefault { get; }
        NameValueCollection CustomProperties { get; }
    }

    public class SenderProfile : ISenderProfile
    {
        public string ProfileName { get; set; }
        public bool IsDefault { get; set; }
        public NameValueCollection CustomProperties { get; } = new NameValueCollection();
    }

    public interface INotificationService
    {
        IEnumerable<ISenderProfile> GetSenderProfiles(QueryParameters parameters);
    }

    /// <summary>
    /// Sender profiles: those the host adds, and a default SMTP profile from the appSettings
    /// "smtp:host", "smtp:port", "smtp:useSSL", "smtp:username", "smtp:password" and
    /// "smtp:defaultSenderEmailAddress" when "smtp:host" is set.
    /// </summary>
    public class NotificationService : INotificationService
    {
        public static IList<ISenderProfile> Profiles { get; } = new List<ISenderProfile>();

        public IEnumerable<ISenderProfile> GetSenderProfiles(QueryParameters parameters)
        {
            var profiles = Profiles.ToList();
            var settings = ConfigurationManager.AppSettings;
            if (!string.IsNullOrEmpty(settings["smtp:host"]))
            {
                var profile = new SenderProfile { ProfileName = "Default", IsDefault = true };
                foreach (var key in new[] { "host", "port", "useSSL", "username", "password", "defaultSenderEmailAddress" })
                {
                    profile.CustomProperties[key] = settings["smtp:" + key];
                }
                profiles.Add(profile);
            }
            return profiles;
        }
    }

    namespace Configuration
    {
        internal static class NamespaceHolder { }
    }
}

namespace Telerik.Sitefinity.Multisite.Model
{
    internal static class NamespaceHolder { }
}

namespace Telerik.Sitefinity.Multisite
{
    public interface ISite
    {
        Guid Id { get; }
        string Name { get; }
        bool IsDefault { get; }
    }

    public class Site : ISite
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public bool IsDefault { get; set; }
    }

    /// <summary>The sites of the host and the current one.</summary>
    public class MultisiteContext
    {
        public IList<ISite> Sites { get; } = new List<ISite>();

        public ISite CurrentSite { get; set; }

        public IEnumerable<ISite> GetSites() => Sites;
    }
}

namespace Telerik.Sitefinity.Frontend
{
    using Ninject;

    public class FrontendModule
    {
        public static FrontendModule Current { get; set; } = new FrontendModule();

        /// <summary>The host's Ninject kernel.</summary>
        public IKernel DependencyResolver { get; set; }
    }
}

namespace Telerik.Sitefinity.Mvc
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ControllerToolboxItemAttribute : Attribute
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string SectionName { get; set; }
    }
}

namespace Telerik.Sitefinity.Utilities
{
    public static class Utility
    {
        public static byte[] HexToBytes(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }
    }

    public static class EnumerableExtensions
    {
        public static IEnumerable<T[]> OnBatchesOf<T>(this IEnumerable<T> source, int size)
        {
            var batch = new List<T>(size);
            foreach (var item in source)
            {
                batch.Add(item);
                if (batch.Count == size)
                {
                    yield return batch.ToArray();
                    batch.Clear();
                }
            }
            if (batch.Count > 0) yield return batch.ToArray();
        }
    }

    namespace SortingComparers { internal static class NamespaceHolder { } }
    namespace Cache { internal static class NamespaceHolder { } }

    namespace TypeConverters
    {
        using System.ComponentModel.Design;
        using System.Reflection;

        /// <summary>Resolves types by name across the loaded assemblies.</summary>
        public class TypeResolutionService : ITypeResolutionService
        {
            public Assembly GetAssembly(AssemblyName name) => GetAssembly(name, false);
            public Assembly GetAssembly(AssemblyName name, bool throwOnError) => Assembly.Load(name);
            public string GetPathOfAssembly(AssemblyName name) => GetAssembly(name).Location;
            public Type GetType(string name) => GetType(name, false, false);
            public Type GetType(string name, bool throwOnError) => GetType(name, throwOnError, false);

            public Type GetType(string name, bool throwOnError, bool ignoreCase)
            {
                var type = Type.GetType(name, false, ignoreCase)
                    ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false, ignoreCase)).FirstOrDefault(t => t != null);
                if (type == null && throwOnError) throw new TypeLoadException(name);
                return type;
            }

            public void ReferenceAssembly(AssemblyName name) { }
        }
    }
}
