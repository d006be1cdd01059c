/*
 * A network settings dialog that gives its view model a way to ask whether the process runs as a
 * Windows administrator.
 */
namespace vCloud.Windows.Views.NetWorkSetting
{
    using System.Security.Principal;

    using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels;

    /// <summary>
    /// Interaction logic for FixNetWorkSettingWindow
    /// </summary>
    public partial class FixNetWorkSettingWindow : ModalWindow
    {
        public FixNetWorkSettingWindow()
            : base( true )
        {
            InitializeComponent();

            this.DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Each time DataContext becomes a FixNetworkPageViewModel, that view model receives
            // this window's IsAdministrator check as a delegate.
            if (e.NewValue is FixNetworkPageViewModel viewModel)
            {
                viewModel.GetIsAdministrator = IsAdministrator;
            }
        }

        public bool IsAdministrator()
        {
            // Returns true only when the current Windows identity is in the built-in
            // Administrators role; under UAC, a token that is not elevated returns false.
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
