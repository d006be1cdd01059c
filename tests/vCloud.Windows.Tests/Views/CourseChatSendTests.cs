using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The course chat (TrainingChatView over the course's chat table page): Return sends the typed text to the
    /// chat table through the message manager, clears the box and tells the view it was sent; an empty box sends nothing.
    /// </summary>
    public class CourseChatSendTests : IDisposable
    {
        private readonly List<IMessageContentParameter> _sent = new List<IMessageContentParameter>();

        public CourseChatSendTests()
        {
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(Double<IPlatformManager>.Of(("LoginSource", a => LoginSource.MobileDevice)));
            AppManager.Instance.RegisterManager<IMessageManager>(Double<IMessageManager>.Of(
                ("GetLastMessages", a => new List<LocalMessage>()),
                ("SetMessageToReadStatusAsync", a => System.Threading.Tasks.Task.CompletedTask),
                ("SendMessage", a => { _sent.Add((IMessageContentParameter)a[0]); return null; })));
            AppManager.Instance.RegisterManager<IContactsManager>(Double<IContactsManager>.Of());
            AppManager.Instance.RegisterManager<ILiveUSManager>(Double<ILiveUSManager>.Of());
            AppManager.Instance.RegisterManager<IvCloudClientManager>(Double<IvCloudClientManager>.Of());
            AppManager.Instance.RegisterManager<IUIManager>(Double<IUIManager>.Of());
            AppManager.Instance.RegisterManager<IScreenStatusManager>(Double<IScreenStatusManager>.Of());
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
        }

        [Fact]
        public void ReturnSendsTheTypedTextToTheCourseTableAndEmptyTextNothing()
        {
            var chat = new ChatTablePageViewModel(new LocalChatTable { Id = "course-table", Name = "course" }, true);
            var states = new List<SendMessageState>();
            chat.MessageSendEvent += (s, e) => states.Add(e);

            chat.SendTextMessageCommand.Execute();
            Assert.Empty(_sent);

            chat.EditingText = "hello";
            chat.SendTextMessageCommand.Execute();

            var text = Assert.IsType<TextMessageParameter>(Assert.Single(_sent));
            Assert.Equal("course-table", text.ChatTableId);
            Assert.Contains("hello", text.Content);
            Assert.Equal(string.Empty, chat.EditingText);
            Assert.Equal(SendMessageState.Sent, Assert.Single(states));
        }

        /// <summary>
        /// A manager of another part: the members the test names answer, the rest the type's default.
        /// </summary>
        private sealed class Double<T> : RealProxy where T : class
        {
            private readonly Dictionary<string, Func<object[], object>> _answers;

            private Double(Dictionary<string, Func<object[], object>> answers) : base(typeof(T))
            {
                _answers = answers;
            }

            public static T Of(params (string Member, Func<object[], object> Answer)[] answers)
            {
                return (T)new Double<T>(answers.ToDictionary(a => a.Member, a => a.Answer)).GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = (MethodInfo)call.MethodBase;
                var name = method.Name.StartsWith("get_") ? method.Name.Substring(4) : method.Name;
                object result = _answers.TryGetValue(name, out var answer) ? answer(call.Args)
                    : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
