using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Windows.Tests.Displayers;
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
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>().Answer("LoginSource", a => LoginSource.MobileDevice).Object);
            AppManager.Instance.RegisterManager<IMessageManager>(new InterfaceDouble<IMessageManager>()
                .Answer("GetLastMessages", a => new List<LocalMessage>())
                .Answer("SetMessageToReadStatusAsync", a => System.Threading.Tasks.Task.CompletedTask)
                .Answer("SendMessage", a => { _sent.Add((IMessageContentParameter)a[0]); return null; }).Object);
            AppManager.Instance.RegisterManager<IContactsManager>(new InterfaceDouble<IContactsManager>().Object);
            AppManager.Instance.RegisterManager<ILiveUSManager>(new InterfaceDouble<ILiveUSManager>().Object);
            AppManager.Instance.RegisterManager<IvCloudClientManager>(new InterfaceDouble<IvCloudClientManager>().Object);
            AppManager.Instance.RegisterManager<IUIManager>(new InterfaceDouble<IUIManager>().Object);
            AppManager.Instance.RegisterManager<IScreenStatusManager>(new InterfaceDouble<IScreenStatusManager>().Object);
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
    }
}
