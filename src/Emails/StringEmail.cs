/*
 * Sends an email whose body is a string supplied by the caller. SendStringEmail rejects null args
 * and a blank body, stores the body on the instance so the GetBody override can return it, and
 * then calls the base Send with the args.
 */
using Zalrivel.Sitefinity.Utils.Emails.Interfaces;
using System;
namespace Zalrivel.Sitefinity.Utils.Emails
{
  public class StringEmail : EmailBase, IStringEmail
  {
    private string _body;
    public StringEmail(ISmtpClientBuilder builder, ISmtpSettingsAccessor settings) : base(builder, settings) { }
    public void SendStringEmail(StringEmailArgs args)
    {
      if (args == null)
      {
        throw new ArgumentNullException(nameof(args));
      }
      if (string.IsNullOrWhiteSpace(args.Body))
      {
        throw new ArgumentException("Invalid or missing Body");
      }
      _body = args.Body;
      Send(args);
    }
    protected override string GetBody(object model = null)
    {
      return _body;
    }
  }
  public class StringEmailArgs : EmailArgs
  {
    public virtual string Body { get; set; }
  }
}
