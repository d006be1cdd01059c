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
        public void LoginRequestAndResultCrossTheWire()
        {
            var request = LoginRequest.Convert(OverTheWire(new ClientLoginRequest("doctor", "secret", LoginSource.PC, true)));

            Assert.Equal("doctor", request.Name);
            Assert.Equal("secret", request.Password);
            Assert.Equal(LoginSource.PersonalComputer, request.Source);
            Assert.Equal(LoginType.User, request.Type);
            Assert.True(request.Force);

            var result = LoginResult.Convert(OverTheWire(new ClientLoginResult(LoginStatus.Success, "account-1", "session-1")));

            Assert.Equal(LoginStatus.Success, result.Status);
            Assert.Equal("account-1", result.AccountId);
            Assert.Equal("session-1", result.AccountSessionId);
        }

        // The heartbeat and the feature clients judge a reply by comparing it with CCR's results.
        [Fact]
        public void ResultRepliesAreToldApartByCode()
        {
            var ok = ResultMessage.Convert(OverTheWire(CCR.OK));
            var missingGroup = ResultMessage.Convert(OverTheWire(CCR.GroupNotExist));

            Assert.True(ok == CCR.OK);
            Assert.True(missingGroup != CCR.OK);
            Assert.True(missingGroup == CCR.GroupNotExist);
            Assert.False(missingGroup == CCR.TableNotExits);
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
