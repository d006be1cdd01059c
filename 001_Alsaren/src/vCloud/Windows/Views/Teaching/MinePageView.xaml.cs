/*
 * Code-behind for the "mine" page. At construction it sets contentControl1's visibility from the
 * current account's role, and it keeps the view model taken from DataContext whenever that
 * changes.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Managers;
//using Alsaren.vCloud.Common.Client.Management.Media;
//using Alsaren.vCloud.Common.Client.Management.Media.Models;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// MinePageView.xaml 的交互逻辑
    /// </summary>
    public partial class MinePageView : UserControl
    {
        private MinePageViewModel MinePageViewModel;
        private RoleType roleType;
        private readonly IAccountManager _accountManager;

        public MinePageView()
        {
            InitializeComponent();

            // The role is read only once, here, so the account detail must already be loaded when
            // the view is built. A later role change is not reflected.
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            roleType = _accountManager.CurrentAccountDetail.RoleType;
            if (roleType == RoleType.Student)
            {
                // Hidden still reserves the control's layout space. Roles other than Student and
                // Teacher keep whatever visibility the XAML sets.
                contentControl1.Visibility = Visibility.Hidden;
            }
            else if (roleType == RoleType.Teacher)
            {
                contentControl1.Visibility = Visibility.Visible;
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is MinePageViewModel)
            {
                MinePageViewModel = DataContext as MinePageViewModel;
            }

        }
    }
}
