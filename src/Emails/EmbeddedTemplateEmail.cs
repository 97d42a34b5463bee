/*
 * Sends an email whose Razor template comes from an embedded resource. SendTemplateEmail stores
 * the template and a cache key in fields, then calls the base Send, whose GetBody call reads them
 * back.
 */
using Zalrivel.Sitefinity.Utils.Emails.Interfaces;
using Zalrivel.Sitefinity.Utils.Files.Interfaces;
using RazorEngine;
using System;

namespace Zalrivel.Sitefinity.Utils.Emails
{
    public class EmbeddedTemplateEmail : EmailBase, IEmbeddedTemplateEmail
    {
        private IEmbeddedResource _template;
		private Guid _key;

        public EmbeddedTemplateEmail(ISmtpClientBuilder builder, ISmtpSettingsAccessor settings)
			: base(builder, settings)
		{

		}

        public void SendTemplateEmail(EmbeddedTemplateEmailArgs args, object model = null, Guid? key = null)
        {
            if (args == null) { throw new ArgumentNullException(nameof(args)); }

            if (args.Template == null){ throw new NullReferenceException("Embedded resource template is not set."); }

			// Without a caller key, the key is hashed from the template text. A supplied key names
			// the compiled template in Razor's cache, so the same key should always refer to the
			// same text.
			if (key == null)
			{
				_key = GetTemplateKey(args.Template.GetString());
			}
			else
			{
				_key = key.Value;
			}

			this._template = args.Template;

            Send(args, model);
        }

		protected override string GetBody(object model = null)
		{
			return Razor.Parse(GetTemplateContent(), model, _key.ToString());
		}

		protected override string GetTemplateContent()
        {
            if (_template == null) { throw new ArgumentNullException(nameof(_template), "Template is not set"); }

            return this._template.GetString();
        }
    }
}
