/*
 * Checks the index installer widget in two ways. First it calls the controller directly, comparing
 * its Index model with what the definition loader finds and its Run output with the publishing
 * points that get created. Then it serves the example site through a stub web server under Mono
 * and checks the rendered page over HTTP. Both tests install real publishing points, so they run
 * in a collection kept apart from the parallel tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Web.Mvc;
using Ninject;
using Telerik.Sitefinity.Publishing.Web.Services;
using Xunit;
using Zalrivel.Sitefinity.Utils.Mvc.Controllers;
using Zalrivel.Sitefinity.Utils.Mvc.Model.ZalrivelIndexInstaller;
using Zalrivel.Sitefinity.Utils.Search.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Tests
{
    /// <summary>Run installs every definition found, so it runs alone, after the parallel tests.</summary>
    [CollectionDefinition("Index installer widget", DisableParallelization = true)]
    public class IndexInstallerWidgetCollection
    {
    }

    [Collection("Index installer widget")]
    public class IndexInstallerWidgetTests
    {
        /// <summary>
        /// Found by the definition loader simply because it implements IIndexInstallerDefinition.
        /// Run must install it as the search point "widget-test-news".
        /// </summary>
        public class WidgetNewsIndex : IIndexInstallerDefinition
        {
            public IList<string> AdditionalFields { get; } = new List<string> { "Summary" };
            public IList<string> ContentTypes { get; } = new List<string> { "News items" };
            public bool AllContentTypes => false;
            public string Name => "widget-test-news";
            public bool DoNotInstall => false;
        }

        /// <summary>
        /// Found and listed like the other definition, but DoNotInstall means Run must create no
        /// point for it.
        /// </summary>
        public class WidgetSkippedIndex : IIndexInstallerDefinition
        {
            public IList<string> AdditionalFields { get; } = new List<string>();
            public IList<string> ContentTypes { get; } = new List<string>();
            public bool AllContentTypes => true;
            public string Name => "widget-test-skipped";
            public bool DoNotInstall => true;
        }

        [Fact]
        public void Widget_ListsTheDefinitionsFound_AndRunInstallsThem()
        {
            var kernel = Host.Start();
            var model = (IndexModel)((ViewResult)kernel.Get<ZalrivelIndexInstallerController>().Index()).Model;
            var found = kernel.Get<IIndexInstallerDefinitionLoader>().GetAllDefinitions();
            // Compared as an ordered sequence of types, so the controller must list the
            // definitions in the loader's order.
            Assert.Equal(found.Select(x => x.GetType()), model.Definitions.Select(x => x.GetType()));
            Assert.Contains(model.Definitions, x => x is WidgetNewsIndex);
            Assert.Contains(model.Definitions, x => x is WidgetSkippedIndex);

            var answer = (ContentResult)kernel.Get<ZalrivelIndexInstallerController>().Run();
            Assert.Equal("The installer has finished.  You will need to reindex any affected indexes.", answer.Content);
            // Lists every search publishing point, taking up to 9999 from index 0, and keeps only
            // their titles.
            var titles = new PublishingAdminService().GetPublishingPoints("SearchPublishingProvider", "", 0, 9999, "").Items.Select(x => x.Title).ToList();
            Assert.Contains("widget-test-news", titles);
            Assert.DoesNotContain("widget-test-skipped", titles);

            // An installer error comes back as the exception's text.
            var failed = (ContentResult)new ZalrivelIndexInstallerController(kernel.Get<IIndexInstaller>(), new IIndexInstallerDefinition[] { null }).Run();
            // A null definition makes the installer throw, and Run turns the exception into its
            // ToString text instead of rethrowing it.
            Assert.StartsWith("System.NullReferenceException", failed.Content);
        }

        [Fact]
        public void ExampleSite_RendersTheShippedView_AndRuns()
        {
            // Goes three levels up from the test binaries to reach the folder that holds the stubs
            // and the example site.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
            // Binding to port 0 makes the OS choose a free port. The listener is stopped at once
            // so the server process can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Starts the stub server under Mono with the example folder and the port. Standard
            // output is redirected so the test can wait for it.
            var server = Process.Start(new ProcessStartInfo("mono", $"\"{root}/stubs/WebServer/bin/Debug/Zalrivel.Stubs.WebServer.exe\" \"{root}/example\" {port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            try
            {
                server.StandardOutput.ReadLine(); // "Serving ..." once it listens
                using (var client = new WebClient())
                {
                    string page = client.DownloadString($"http://127.0.0.1:{port}/ZalrivelIndexInstaller/Index");
                    // Each definition in the example site shows up as a table cell. A definition
                    // marked DoNotInstall is shown as "skipped".
                    Assert.Contains("<td>example-site-search</td>", page);
                    Assert.Contains("<td>Static HTML in pages, News items</td>", page);
                    Assert.Contains("<td>example-archive</td>", page);
                    Assert.Contains("<td>skipped</td>", page);
                    Assert.Contains("href=\"/ZalrivelIndexInstaller/Run\"", page);
                    Assert.StartsWith("The installer has finished.", client.DownloadString($"http://127.0.0.1:{port}/ZalrivelIndexInstaller/Run"));
                }
            }
            finally
            {
                // Runs whether or not the asserts pass, so no server process is left holding the
                // port.
                server.Kill();
            }
        }
    }
}
