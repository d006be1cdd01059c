using System;
using System.IO;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Initializers;
using Alsaren.vCloud.Protocol.Messages.Client;
using Alsaren.vCloud.Protocol.Messages.Client.Login;
using Alsaren.vCloud.Protocol.Messages.Login;
using Xunit;

namespace vCloud.Windows.Tests.Protocol
{
    public class LoginMessageTests
    {
        // As the client starts: the common initializer (system tags), then the client's tags.
        public LoginMessageTests()
        {
            CommonInitializer.Initialize(Path.Combine(Path.GetTempPath(), "vCloud.Windows.Tests"));
            ClientTagsInitializer.Initialize();
        }

        // What the leaf does with a message: its buffer goes over the stream and is read back.
        private static Message OverTheWire(Message message)
        {
            var stream = new MemoryStream();
            new AsyncBufferWriter(stream).WriteBufferAsync(message.GetBuffer()).GetAwaiter().GetResult();
            stream.Position = 0;
            return Message.FromBuffer(new AsyncBufferReader(stream).ReadBufferAsync().GetAwaiter().GetResult());
        }

        [Fact]
        public void MessageOfAnotherKindOrUnregisteredTagIsNotTaken()
        {
            Assert.Null(LoginResult.Convert(OverTheWire(new HeartRateRequest("session-1"))));

            var unregistered = new DictionaryMessage(new MessageTag((int)vCloudTagId.Dummy, "Dummy", TransferType.Dictionary));
            Assert.Throws<InvalidOperationException>(() => OverTheWire(unregistered));
        }
    }
}
