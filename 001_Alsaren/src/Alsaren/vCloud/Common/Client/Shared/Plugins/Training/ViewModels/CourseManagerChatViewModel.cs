using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// The course chat of the one who runs the course: the chat table's messages and its members, whose tab the
    /// course chat view refreshes when it is chosen and when its list is scrolled to the end.
    /// </summary>
    internal class CourseManagerChatViewModel : ChatTablePageViewModel
    {
        public GroupMemberListViewModel Members { get; }

        public CourseManagerChatViewModel(LocalChatTable chatTable)
            : base(chatTable, true)
        {
            Members = new GroupMemberListViewModel(chatTable.Id, false);
        }

        /// <summary>
        /// Shows the stored members at once and syncs them with the server.
        /// </summary>
        public void RefreshMembers()
        {
            Members.InitDatas();
        }

        /// <summary>
        /// The member list is not paged (the group holds every member), so the end of the list reads the members
        /// again: those who joined meanwhile are added.
        /// </summary>
        public void ShowMoreMembers()
        {
            Members.InitDatas();
        }

        public override void Dispose()
        {
            Members.Dispose();
            base.Dispose();
        }
    }
}
