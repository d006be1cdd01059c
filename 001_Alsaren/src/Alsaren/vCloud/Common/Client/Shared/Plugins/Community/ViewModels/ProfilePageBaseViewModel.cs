/*
 * Gives profile pages a shared set of four commands, each wired to an abstract handler that
 * subclasses must supply; when a command runs, its delegate calls the subclass override.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public abstract class ProfilePageBaseViewModel : BasePageViewModel
    {
        /// <summary>
        /// Subclasses can set this one, unlike the other three, so a derived page can replace the
        /// send-message action after the base constructor runs.
        /// </summary>
        public ButtonCommand SendMessageCommand { get; protected set; }
        public ButtonCommand DeleteCommand { get; }
        public ButtonCommand ClearChatMessagesCommand { get; }
        public ImageCommand AddMemberCommand { get; }

        protected ProfilePageBaseViewModel()
        {
            SendMessageCommand = new ButtonCommand(OnSendMessage, "SendMessage");

            DeleteCommand = new ButtonCommand(OnDeleteFriend, "DeleteFriend");

            ClearChatMessagesCommand = new ButtonCommand(OnClearChatMessages, "ClearChatMessages");

            AddMemberCommand = new ImageCommand("AddMember", OnAddMember, "AddMembers");

        }
        protected abstract void OnAddMember(object o);

        protected abstract void OnClearChatMessages(object obj);

        protected abstract void OnDeleteFriend(object obj);


        protected abstract void OnSendMessage(object obj);
    }
}
