/*
 * Sends an email built from a template file. SendTemplateEmail requires a non-blank path, keeps
 * the args on the instance and calls the base Send with the optional model. The GetTemplateContent
 * override reads the file at that stored path.
 */
using System;
using Zalrivel.Sitefinity.Utils.Emails.Interfaces;
using System.IO;
namespace Zalrivel.Sitefinity.Utils.Emails
{
	public class TemplateEmail : EmailBase, ITemplateEmail
	{
		private TemplateEmailArgs _args;
		public TemplateEmail(ISmtpClientBuilder clientBuilder, ISmtpSettingsAccessor settingsAccessor) : base(clientBuilder, settingsAccessor) { }
		public void SendTemplateEmail(TemplateEmailArgs args, object model = null)
		{
			if (args == null)
			{
				throw new ArgumentNullException(nameof(args));
			}
			if (string.IsNullOrWhiteSpace(args.TemplatePath))
			{
				throw new ArgumentException("Missing template path");
			}
			_args = args;
			Send(args, model);
		}
		protected override string GetTemplateContent()
		{
			// The file's existence is checked only here, at read time, so a missing file shows up
			// as ArgumentException rather than an IO exception.
			if (!File.Exists(_args.TemplatePath))
			{
				throw new ArgumentException($"Could not find template at {_args.TemplatePath}");
			}
			return File.ReadAllText(_args.TemplatePath);
		}
	}
	public class TemplateEmailArgs : EmailArgs
	{
		public string TemplatePath { get; set; }
	}
}
