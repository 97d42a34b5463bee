/*
 * Tests text-message senders resolved from the kernel that Host.Start returns. The default factory
 * sender and the older Web ITextSender both turn a number and carrier domain into an e-mail
 * address. When settings name PlivoTextSender, sending goes through the Plivo API with the
 * configured credentials. Blank content is refused by the Plivo sender but passed on by the e-mail
 * sender.
 */
using System;
using System.Linq;
using Ninject;
using Plivo;
using Xunit;
using Zalrivel.Sitefinity.Utils.SMS;
using Zalrivel.Sitefinity.Utils.SMS.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Tests
{
    public class TextTests
    {
        [Fact]
        public void DefaultSenderMailsTheCarrierGateway()
        {
            var kernel = Host.Start();
            // A fresh id makes each body unique, so Mail.Find picks out this run's message among
            // any other mail.
            var id = Guid.NewGuid().ToString("N");
            var sender = kernel.Get<ITextSenderFactory>().CreateTextSender();
            Assert.IsType<EmailTextSender>(sender);
            sender.SendText(" 5551234567 ", "txt.example", "Code " + id);
            Assert.Equal("5551234567@txt.example", Mail.Find(m => m.Body == "Code " + id)["To"]);

            kernel.Get<Zalrivel.Utils.Web.Interfaces.ITextSender>().SendText("5557654321", "txt.example", "Old " + id);
            Assert.Equal("5557654321@txt.example", Mail.Find(m => m.Body == "Old " + id)["To"]);
        }

        [Fact]
        public void PlivoSenderNamedBySetting_SendsFromConfiguredSource()
        {
            // The first setting names the provider class and the second holds its JSON
            // credentials. The lambda stores its outcome in the AppDomain slot "result", and the
            // string Site.Run returns is compared as that outcome.
            var sent = Site.Run(
                "<add key='Zalrivel_Utils_SMSProvider' value='Zalrivel.Sitefinity.Utils.SMS.PlivoTextSender, Zalrivel.Sitefinity.Utils' />" +
                "<add key='Zalrivel_Utils_SMSProvider_Config_Json' value='{\"AuthId\":\"MA123\",\"AuthToken\":\"tok\",\"SourcePhone\":\"15550001111\"}' />",
                () =>
                {
                    var sender = Host.Start().Get<ITextSenderFactory>().CreateTextSender();
                    sender.SendText("5551234567", null, "Your code is 42");
                    sender.SendText("447700900123", null, "Hi");
                    AppDomain.CurrentDomain.SetData("result", sender.GetType().Name + " " + string.Join(" ",
                        PlivoApi.Outbox.Select(m => $"{m.AuthId}:{m.Source}>{string.Join(",", m.Destinations)}:{m.Text}")));
                });
            // The ten-digit 5551234567 is expected to leave as 15551234567, while the twelve-digit
            // 447700900123 goes unchanged.
            Assert.Equal("PlivoTextSender MA123:15550001111>15551234567:Your code is 42 MA123:15550001111>447700900123:Hi", sent);
        }

        [Fact]
        public void BlankContent_RefusedByPlivo_PassedOnByEmailSender()
        {
            var kernel = Host.Start();
            // Whitespace-only content is refused, with the parameter name content.
            var plivo = Assert.Throws<ArgumentNullException>(() => kernel.Get<PlivoTextSender>().SendText("5551234567", null, " "));
            Assert.Equal("content", plivo.ParamName);
            // The e-mail sender hands blank content on; the string e-mail then refuses the blank body.
            var email = Assert.Throws<ArgumentException>(() => kernel.Get<EmailTextSender>().SendText("5551234567", "txt.example", ""));
            Assert.Equal("Invalid or missing Body", email.Message);
        }
    }
}
