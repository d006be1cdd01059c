/*
 * Holds the view models for one row of the group member grid, turning each table member into a
 * member view model and each operation button into a button view model.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public class GroupMemberLineViewModel : ViewModel, ILineViewModel
    {
        public int ColumnNums { get; set; }

        public ObservableCollection<GroupMemberBaseViewModel> Members { get; private set; }

        public void Initialize(IEnumerable<IClientModel> models)
        {
            // Members is created on first use and then appended to, so a second call adds to the
            // row rather than replacing it; models of any other type are skipped.
            if (Members == null)
            {
                Members = new ObservableCollection<GroupMemberBaseViewModel>();
            }

            foreach (IClientModel model in models)
            {
                if (model is LocalTableMember member)
                {
                    Members.Add(new GroupMemberViewModel(member));
                }

                if (model is Models.GroupOperationButton button)
                {
                    Members.Add(new GroupMemberButtonViewModel(button));
                }
            }
        }
    }
}
