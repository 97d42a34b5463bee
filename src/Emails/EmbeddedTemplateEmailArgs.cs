/*
 * Email arguments plus the embedded resource used as the body template.
 */
using Zalrivel.Sitefinity.Utils.Files.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Emails
{
    public class EmbeddedTemplateEmailArgs : EmailArgs
    {
        public virtual IEmbeddedResource Template { get; set; }
    }
}
