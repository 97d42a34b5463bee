/*
 * Tests for the e-mail services taken from Host.Start(): string, file-template, embedded-template
 * and error mails, refusals of incomplete mail, and the address validator. A sent mail is checked
 * by reading what a test SMTP server saved to a maildir folder; Mail parses those files. Each test
 * tags subjects and addresses with a fresh id so that Mail.Find, which needs exactly one match,
 * picks the message of this run. Site runs code in a second app domain with its own appSettings,
 * which is how a site with an empty sender address is tried.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Ninject;
using Xunit;
using Zalrivel.Sitefinity.Utils.Emails;
using Zalrivel.Sitefinity.Utils.Emails.Interfaces;
using Zalrivel.Utils.Files.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Tests
{
    public class EmailTests
    {
        [Fact]
        public void SendsStringTemplateEmbeddedAndErrorMail_FromDefaultSenderProfile()
        {
            var kernel = Host.Start();
            // The "N" form of the GUID has no dashes. It makes each subject unique even when the
            // maildir still holds mails from earlier runs.
            var id = Guid.NewGuid().ToString("N");
            // The single To entry holds two addresses joined by ";", and the saved mail lists both
            // in To, separated by ", ". No sender is given, so From comes from the site's default
            // SMTP profile.
            kernel.Get<IStringEmail>().SendStringEmail(new StringEmailArgs
            {
                ToAddresses = new List<string> { $"ann-{id}@example.test; bob-{id}@example.test" },
                CC = new List<string> { $"cy-{id}@example.test" },
                BCC = new List<string> { $"dee-{id}@example.test" },
                ReplyTo = $"rex-{id}@example.test",
                Subject = "String " + id,
                Body = "<p>Hello</p>"
            });
            var mail = Mail.Find(m => m["Subject"] == "String " + id);
            Assert.Equal($"ann-{id}@example.test, bob-{id}@example.test", mail["To"]);
            Assert.Equal($"cy-{id}@example.test", mail["Cc"]);
            Assert.Equal($"rex-{id}@example.test", mail["Reply-To"]);
            // The Bcc address appears in no header, yet it is among the envelope recipients that
            // X-RcptTo records.
            Assert.Null(mail["Bcc"]);
            Assert.Contains($"dee-{id}@example.test", mail["X-RcptTo"]);
            Assert.Equal("site@example.test", mail["From"]);
            Assert.Equal("<p>Hello</p>", mail.Body);

            var template = Path.GetTempFileName();
            File.WriteAllText(template, "Hello @Model.Name");
            // The template file holds "Hello @Model.Name" and is rendered with an anonymous object
            // as the model, which gives "Hello Ada".
            kernel.Get<ITemplateEmail>().SendTemplateEmail(new TemplateEmailArgs
            {
                ToAddresses = new List<string> { $"ada-{id}@example.test" },
                Subject = "Template " + id,
                TemplatePath = template
            }, new { Name = "Ada" });
            Assert.Equal("Hello Ada", Mail.Find(m => m["Subject"] == "Template " + id).Body);
            // Sending a template again reuses the template compiled the first time.
            var loaded = AppDomain.CurrentDomain.GetAssemblies().Length;
            // ToAddresses = { ... } adds to the list the args object already holds, so ToAddresses
            // must not be null by default. The assembly count is compared before and after this
            // second send, and deleting the template file only afterwards keeps it available for
            // that send.
            kernel.Get<ITemplateEmail>().SendTemplateEmail(new TemplateEmailArgs { ToAddresses = { $"bo-{id}@example.test" }, TemplatePath = template }, new { Name = "Bo" });
            File.Delete(template);
            Assert.Equal(loaded, AppDomain.CurrentDomain.GetAssemblies().Length);

            // The resource name is the test assembly's default namespace, then the Data folder,
            // then the file name.
            var resource = kernel.Get<IEmbeddedResourceFactory>()
                .CreateEmbeddedResource(typeof(EmailTests).Assembly, "Zalrivel.Sitefinity.Utils.Tests.Data.OrderReady.cshtml");
            kernel.Get<IEmbeddedTemplateEmail>().SendTemplateEmail(new EmbeddedTemplateEmailArgs
            {
                ToAddresses = new List<string> { $"ada-{id}@example.test" },
                Subject = "Embedded " + id,
                Template = resource
            }, new { Name = "Ada", Number = 7 });
            Assert.Equal("<p>Dear Ada, order 7 is ready.</p>", Mail.Find(m => m["Subject"] == "Embedded " + id).Body);
            loaded = AppDomain.CurrentDomain.GetAssemblies().Length;
            kernel.Get<IEmbeddedTemplateEmail>().SendTemplateEmail(new EmbeddedTemplateEmailArgs { ToAddresses = { $"bo-{id}@example.test" }, Template = resource }, new { Name = "Bo", Number = 8 });
            Assert.Equal(loaded, AppDomain.CurrentDomain.GetAssemblies().Length);

            // The body begins with the exception's type and message, in the form of
            // Exception.ToString().
            kernel.Get<IErrorEmail>().SendErrorEmail("Error " + id, new List<string> { $"ops-{id}@example.test" }, new InvalidOperationException("Disk full"));
            Assert.StartsWith("System.InvalidOperationException: Disk full", Mail.Find(m => m["Subject"] == "Error " + id).Body);
        }

        [Fact]
        public void RefusesMailWithoutRecipientBodyTemplateOrSender()
        {
            var kernel = Host.Start();
            var to = new List<string> { "x@example.test" };
            // With no To addresses the send fails with InvalidOperationException. A
            // whitespace-only body instead fails with ArgumentException.
            var toMissing = Assert.Throws<InvalidOperationException>(() => kernel.Get<IStringEmail>().SendStringEmail(new StringEmailArgs { Body = "b" }));
            Assert.Equal("To Addresses missing", toMissing.Message);
            var blank = Assert.Throws<ArgumentException>(() => kernel.Get<IStringEmail>().SendStringEmail(new StringEmailArgs { ToAddresses = to, Body = " " }));
            Assert.Equal("Invalid or missing Body", blank.Message);
            var noPath = Assert.Throws<ArgumentException>(() => kernel.Get<ITemplateEmail>().SendTemplateEmail(new TemplateEmailArgs { ToAddresses = to }));
            Assert.Equal("Missing template path", noPath.Message);
            // A path given for a file that does not exist is refused before any mail is built, and
            // the message names the path.
            var noFile = Assert.Throws<ArgumentException>(() => kernel.Get<ITemplateEmail>().SendTemplateEmail(new TemplateEmailArgs { ToAddresses = to, TemplatePath = "/nonexistent/t.cshtml" }));
            Assert.Equal("Could not find template at /nonexistent/t.cshtml", noFile.Message);
            // A mail server that cannot be reached fails the send once the retries are spent.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            var smtp = new SmtpSettings { Host = "127.0.0.1", Port = ((IPEndPoint)closed.LocalEndpoint).Port };
            closed.Stop();
            Assert.Throws<SmtpException>(() => kernel.Get<IStringEmail>().SendStringEmail(new StringEmailArgs { ToAddresses = to, Body = "b", SmtpSettingsOverride = smtp }));

            // A site whose SMTP profile names no sender address.
            var noSender = Site.Run(
                "<add key='smtp:host' value='127.0.0.1' /><add key='smtp:port' value='2525' /><add key='smtp:defaultSenderEmailAddress' value='' />",
                () =>
                {
                    // The delegate captures no locals, which is why it repeats the address instead
                    // of using to; a closure object would have to cross into the other domain. The
                    // delegate stores the exception message as "result". If nothing is thrown,
                    // result stays null and the assertion fails.
                    try { Host.Start().Get<IStringEmail>().SendStringEmail(new StringEmailArgs { ToAddresses = { "x@example.test" }, Body = "b" }); }
                    catch (InvalidOperationException e) { AppDomain.CurrentDomain.SetData("result", e.Message); }
                });
            Assert.Equal("From email missing (Set in Administrator > Settings > Advanced > System > SMTP Settings).", noSender);
        }

        [Fact]
        public void EmailValidator_NeedsAtAndShortTopLevelDomain()
        {
            var validator = Host.Start().Get<IEmailValidator>();
            // Four-letter top-level domains pass while six-letter ones fail. An address with no
            // dot after the @, one with a space, and a blank string are all refused.
            Assert.True(validator.GetIsValid("a@b.com"));
            Assert.True(validator.GetIsValid("first.last@mail.example.info"));
            Assert.False(validator.GetIsValid("a@b"));
            Assert.False(validator.GetIsValid("a@b.museum"));
            Assert.False(validator.GetIsValid("a b@c.com"));
            Assert.False(validator.GetIsValid(" "));
        }
    }

    /// <summary>
    /// A mail the test SMTP server saved: headers (X-RcptTo lists the envelope recipients, Bcc
    /// included) and the decoded body.
    /// </summary>
    internal class Mail
    {
        /// <summary>
        /// Header names match regardless of case. When a name repeats, the later value replaces the
        /// earlier one.
        /// </summary>
        private Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Body { get; private set; }
        /// <summary>
        /// An absent header gives null, which the Bcc check relies on.
        /// </summary>
        public string this[string header] => Headers.TryGetValue(header, out var value) ? value : null;

        /// <summary>
        /// The SMTP_MAILDIR environment variable takes precedence over the test:maildir app
        /// setting.
        /// </summary>
        private static string Maildir => Environment.GetEnvironmentVariable("SMTP_MAILDIR") ?? ConfigurationManager.AppSettings["test:maildir"];

        /// <summary>
        /// Every file in the maildir's "new" folder is parsed. Single throws when no mail, or more
        /// than one, matches.
        /// </summary>
        public static Mail Find(Func<Mail, bool> match) =>
            Directory.GetFiles(Path.Combine(Maildir, "new")).Select(Read).Single(match);

        private static Mail Read(string file)
        {
            // Line endings are normalised to \n so the first blank line, "\n\n", separates the
            // headers from the body.
            var text = File.ReadAllText(file).Replace("\r\n", "\n");
            var split = text.IndexOf("\n\n", StringComparison.Ordinal);
            var mail = new Mail();
            // The split only breaks at a newline not followed by a space or tab, so folded header
            // lines stay with their header. For example, "To: a,\n b" becomes "a, b" after
            // whitespace is collapsed. Lines without a colon are skipped, and with no blank line
            // at all, split is -1 and no headers are read.
            foreach (var line in Regex.Split(text.Substring(0, Math.Max(split, 0)), "\n(?![ \t])").Where(l => l.Contains(':')))
            {
                var colon = line.IndexOf(':');
                mail.Headers[line.Substring(0, colon)] = Regex.Replace(line.Substring(colon + 1), @"\s+", " ").Trim();
            }
            var body = split < 0 ? "" : text.Substring(split + 2);
            mail.Headers.TryGetValue("Content-Transfer-Encoding", out var encoding);
            // Only an exact "base64" encoding is decoded, as UTF-8. Any other encoding leaves the
            // body as saved.
            mail.Body = encoding == "base64" ? Encoding.UTF8.GetString(Convert.FromBase64String(body)) : body;
            return mail;
        }
    }

    /// <summary>
    /// Runs code as a site whose web.config holds the given appSettings: in an app domain with that
    /// config file. The code hands back a string through the domain's "result" data.
    /// </summary>
    internal static class Site
    {
        public static string Run(string appSettings, CrossAppDomainDelegate code)
        {
            var config = Path.GetTempFileName();
            File.WriteAllText(config, "<configuration><appSettings>" + appSettings + "</appSettings></configuration>");
            // The new domain shares this one's base directory so the same assemblies load there.
            // Its configuration file is the temporary file that holds the given appSettings.
            var domain = AppDomain.CreateDomain("site", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                domain.DoCallBack(code);
                // If the code set no "result", null is returned.
                return (string)domain.GetData("result");
            }
            finally
            {
                // Not unloaded: unloading a domain under Mono 6.8 can crash the runtime later.
                File.Delete(config);
            }
        }
    }
}
