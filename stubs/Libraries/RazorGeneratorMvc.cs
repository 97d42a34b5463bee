// Stand-in for RazorGenerator.Mvc: PrecompiledMvcEngine, a view engine that serves the Razor views
// an assembly carries as embedded resources, so a site needs no copy of them.
//
// Convention: each view is embedded with its virtual path as the resource's LogicalName, e.g.
//   <EmbeddedResource Include="Mvc\Views\ZalrivelIndexInstaller\Index.cshtml"
//                     LogicalName="~/Mvc/Views/ZalrivelIndexInstaller/Index.cshtml" />
// Every manifest resource whose name starts with "~/" is taken as a file at that virtual path.
//
// The engine registers a VirtualPathProvider (EmbeddedViewVirtualPathProvider) that answers for
// those paths (files and their folders) from the resources and passes everything else on, so
// ASP.NET's BuildManager compiles an embedded view as it would a physical one. The embedded views
// (and physical files replacing them) are compiled as MVC views (WebViewPage, @model) even where
// no web.config names the MVC Razor host for their folder. With UsePhysicalViewsIfNewer a physical file at the same virtual path that
// is newer than the assembly wins. The view locations add ~/Mvc/Views/{1}/{0}.cshtml and
// ~/Mvc/Views/Shared/{0}.cshtml after the usual ~/Views ones. The provider is registered only in
// an ASP.NET application domain (HttpRuntime.AppDomainAppVirtualPath set); both .NET and Mono
// accept the registration at any time there, start-up included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Caching;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Mvc.Razor;
using System.Web.WebPages;
using System.Web.WebPages.Razor;

namespace RazorGenerator.Mvc
{
    public class PrecompiledMvcEngine : RazorViewEngine, IVirtualPathFactory
    {
        private static readonly string[] _mvcNamespaces =
        {
            "System.Web.Mvc",
            "System.Web.Mvc.Ajax",
            "System.Web.Mvc.Html",
            "System.Web.Routing"
        };

        private readonly EmbeddedViewVirtualPathProvider _provider;

        public PrecompiledMvcEngine(Assembly assembly)
        {
            if (assembly == null) throw new ArgumentNullException(nameof(assembly));

            _provider = new EmbeddedViewVirtualPathProvider(assembly);

            string[] locations =
            {
                "~/Views/{1}/{0}.cshtml",
                "~/Views/Shared/{0}.cshtml",
                "~/Mvc/Views/{1}/{0}.cshtml",
                "~/Mvc/Views/Shared/{0}.cshtml"
            };
            ViewLocationFormats = locations;
            MasterLocationFormats = locations;
            PartialViewLocationFormats = locations;
            FileExtensions = new[] { "cshtml" };

            if (HttpRuntime.AppDomainAppVirtualPath != null)
            {
                HostingEnvironment.RegisterVirtualPathProvider(_provider);
            }
            RazorBuildProvider.CompilingPath += OnCompilingPath;
        }

        public bool UsePhysicalViewsIfNewer
        {
            get => _provider.UsePhysicalViewsIfNewer;
            set => _provider.UsePhysicalViewsIfNewer = value;
        }

        public bool Exists(string virtualPath)
        {
            return _provider.IsServedFromAssembly(virtualPath);
        }

        public object CreateInstance(string virtualPath)
        {
            return BuildManager.CreateInstanceFromVirtualPath(virtualPath, typeof(object));
        }

        private void OnCompilingPath(object sender, CompilingPathEventArgs e)
        {
            if (e.Host is MvcWebPageRazorHost || !_provider.HasEmbeddedFile(e.VirtualPath))
            {
                return;
            }

            // An embedded view, or the physical file that replaces it, with no web.config making it
            // an MVC view: use MVC's host, keeping the imports asked for.
            var host = new MvcWebPageRazorHost(e.VirtualPath, e.Host.PhysicalPath)
            {
                DefaultPageBaseClass = typeof(WebViewPage).FullName
            };
            foreach (string ns in e.Host.NamespaceImports.Concat(_mvcNamespaces))
            {
                host.NamespaceImports.Add(ns);
            }
            e.Host = host;
        }
    }

    /// <summary>
    /// Serves the assembly's embedded files (resources named by their virtual path, "~/...") and
    /// the folders that hold them; other paths go to the previous provider.
    /// </summary>
    public class EmbeddedViewVirtualPathProvider : VirtualPathProvider
    {
        private readonly Assembly _assembly;
        private readonly DateTime _assemblyWriteTimeUtc;
        // App-relative file path ("~/Mvc/Views/X/Index.cshtml") -> resource name.
        private readonly Dictionary<string, string> _files =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // App-relative folder paths with a trailing slash ("~/", "~/Mvc/", ...).
        private readonly HashSet<string> _directories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public EmbeddedViewVirtualPathProvider(Assembly assembly)
        {
            _assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));
            _assemblyWriteTimeUtc = string.IsNullOrEmpty(assembly.Location)
                ? DateTime.MinValue
                : File.GetLastWriteTimeUtc(assembly.Location);

            foreach (string resource in assembly.GetManifestResourceNames().Where(r => r.StartsWith("~/")))
            {
                _files[resource] = resource;
                for (int slash = resource.LastIndexOf('/'); slash > 0; slash = resource.LastIndexOf('/', slash - 1))
                {
                    _directories.Add(resource.Substring(0, slash + 1));
                }
            }
        }

        public bool UsePhysicalViewsIfNewer { get; set; }

        /// <summary>
        /// The app-relative paths of the embedded files.
        /// </summary>
        public IEnumerable<string> EmbeddedFiles => _files.Keys;

        /// <summary>
        /// True when the assembly carries a file at the path, whether served or replaced by a newer
        /// physical file.
        /// </summary>
        public bool HasEmbeddedFile(string virtualPath)
        {
            string path = ToAppRelative(virtualPath);
            return path != null && _files.ContainsKey(path);
        }

        /// <summary>
        /// True when the path is an embedded file that this provider serves (not one left to a
        /// newer physical file).
        /// </summary>
        public bool IsServedFromAssembly(string virtualPath)
        {
            return HasEmbeddedFile(virtualPath) && !PhysicalFileIsNewer(ToAppRelative(virtualPath));
        }

        public override bool FileExists(string virtualPath)
        {
            return IsServedFromAssembly(virtualPath) || (Previous?.FileExists(virtualPath) ?? false);
        }

        public override VirtualFile GetFile(string virtualPath)
        {
            if (IsServedFromAssembly(virtualPath))
            {
                return new EmbeddedFile(virtualPath, _assembly, _files[ToAppRelative(virtualPath)]);
            }
            return Previous?.GetFile(virtualPath);
        }

        public override bool DirectoryExists(string virtualDir)
        {
            return IsEmbeddedDirectory(virtualDir) || (Previous?.DirectoryExists(virtualDir) ?? false);
        }

        public override VirtualDirectory GetDirectory(string virtualDir)
        {
            if (!IsEmbeddedDirectory(virtualDir))
            {
                return Previous?.GetDirectory(virtualDir);
            }

            string dir = virtualDir.EndsWith("/") ? virtualDir : virtualDir + "/";
            string appDir = ToAppRelative(dir);

            var files = new Dictionary<string, VirtualFile>(StringComparer.OrdinalIgnoreCase);
            var directories = new Dictionary<string, VirtualDirectory>(StringComparer.OrdinalIgnoreCase);
            foreach (string file in _files.Keys.Where(f => IsDirectChild(appDir, f)))
            {
                string name = file.Substring(appDir.Length);
                files[name] = GetFile(dir + name);
            }
            foreach (string sub in _directories.Where(d => IsDirectChild(appDir, d.TrimEnd('/'))))
            {
                string name = sub.Substring(appDir.Length).TrimEnd('/');
                directories[name] = GetDirectory(dir + name + "/");
            }

            if (Previous != null && Previous.DirectoryExists(virtualDir))
            {
                VirtualDirectory physical = Previous.GetDirectory(virtualDir);
                foreach (VirtualFile file in physical.Files)
                {
                    if (!files.ContainsKey(file.Name))
                    {
                        files[file.Name] = file;
                    }
                }
                foreach (VirtualDirectory sub in physical.Directories)
                {
                    if (!directories.ContainsKey(sub.Name))
                    {
                        directories[sub.Name] = sub;
                    }
                }
            }

            return new EmbeddedDirectory(dir, files.Values.Where(f => f != null).ToList(), directories.Values.Where(d => d != null).ToList());
        }

        public override CacheDependency GetCacheDependency(string virtualPath, IEnumerable virtualPathDependencies, DateTime utcStart)
        {
            // An embedded file changes only with the assembly, which restarts the application.
            if (IsServedFromAssembly(virtualPath))
            {
                return null;
            }
            return Previous?.GetCacheDependency(virtualPath, virtualPathDependencies, utcStart);
        }

        public override string GetFileHash(string virtualPath, IEnumerable virtualPathDependencies)
        {
            if (IsServedFromAssembly(virtualPath))
            {
                return _assembly.FullName + "|" + _assemblyWriteTimeUtc.Ticks + "|" + ToAppRelative(virtualPath);
            }
            return Previous?.GetFileHash(virtualPath, virtualPathDependencies);
        }

        private bool IsEmbeddedDirectory(string virtualDir)
        {
            string path = ToAppRelative(virtualDir);
            return path != null && _directories.Contains(path.EndsWith("/") ? path : path + "/");
        }

        private static bool IsDirectChild(string directory, string path)
        {
            return path.Length > directory.Length
                && path.StartsWith(directory, StringComparison.OrdinalIgnoreCase)
                && path.IndexOf('/', directory.Length) < 0;
        }

        private bool PhysicalFileIsNewer(string appRelativePath)
        {
            string root = HttpRuntime.AppDomainAppPath;
            if (!UsePhysicalViewsIfNewer || string.IsNullOrEmpty(root))
            {
                return false;
            }
            string physical = Path.Combine(root, appRelativePath.Substring(2).Replace('/', Path.DirectorySeparatorChar));
            return File.Exists(physical) && File.GetLastWriteTimeUtc(physical) > _assemblyWriteTimeUtc;
        }

        /// <summary>
        /// "~/a/b" stays as it is; "/app/a/b" becomes "~/a/b" when the application lives at "/app";
        /// anything else (relative paths, paths outside the application) gives null.
        /// </summary>
        private static string ToAppRelative(string virtualPath)
        {
            if (string.IsNullOrEmpty(virtualPath))
            {
                return null;
            }
            if (virtualPath.StartsWith("~/"))
            {
                return virtualPath;
            }
            if (!virtualPath.StartsWith("/"))
            {
                return null;
            }

            string appPath = HttpRuntime.AppDomainAppVirtualPath ?? "/";
            if (!appPath.EndsWith("/"))
            {
                appPath += "/";
            }
            if (virtualPath.StartsWith(appPath, StringComparison.OrdinalIgnoreCase))
            {
                return "~/" + virtualPath.Substring(appPath.Length);
            }
            if (virtualPath + "/" == appPath)
            {
                return "~/";
            }
            return null;
        }

        private class EmbeddedFile : VirtualFile
        {
            private readonly Assembly _assembly;
            private readonly string _resourceName;

            public EmbeddedFile(string virtualPath, Assembly assembly, string resourceName)
                : base(virtualPath)
            {
                _assembly = assembly;
                _resourceName = resourceName;
            }

            public override Stream Open()
            {
                return _assembly.GetManifestResourceStream(_resourceName);
            }
        }

        private class EmbeddedDirectory : VirtualDirectory
        {
            private readonly List<VirtualFile> _files;
            private readonly List<VirtualDirectory> _directories;

            public EmbeddedDirectory(string virtualPath, List<VirtualFile> files, List<VirtualDirectory> directories)
                : base(virtualPath)
            {
                _files = files;
                _directories = directories;
            }

            public override IEnumerable Files => _files;

            public override IEnumerable Directories => _directories;

            public override IEnumerable Children => _files.Cast<object>().Concat(_directories).ToList();
        }
    }
}
