using System;
using System.IO;
using System.Text;
using Ninject;
using Xunit;
using Zalrivel.Sitefinity.Utils.Encryption;
using Zalrivel.Sitefinity.Utils.Encryption.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void Strings_RoundTripWithMarkerAndRefuseTwice()
        {
            var encryption = Host.Start().Get<IEncryption>();
            var cipher = encryption.EncryptStringAES("secret text", "shared");
            Assert.True(encryption.IsEncrypted(cipher));
            Assert.False(encryption.IsEncrypted("secret text"));
            Assert.Equal("secret text", encryption.DecryptStringAES(cipher, "shared"));
            Assert.ThrowsAny<Exception>(() => encryption.EncryptStringAES(cipher, "shared"));
            Assert.ThrowsAny<Exception>(() => encryption.DecryptStringAES("secret text", "shared"));
        }

        [Fact]
        public void Streams_RoundTrip()
        {
            var data = Encoding.UTF8.GetBytes("stream body");
            var encrypted = Crypto.EncryptStreamAES(new MemoryStream(data), "shared");
            var decrypted = Crypto.DecryptStreamAES(encrypted, "shared");
            Assert.Equal("stream body", new StreamReader(decrypted).ReadToEnd());
        }
    }
}
