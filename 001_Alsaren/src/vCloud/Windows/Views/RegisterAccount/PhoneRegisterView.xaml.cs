namespace vCloud.Windows.Views.RegisterAccount
{
    using System.Windows.Controls;
    using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.RegisterAccount;

    /// <summary>
    /// Interaction logic for PhoneRegisterView.xaml.
    /// </summary>
    public partial class PhoneRegisterView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PhoneRegisterView"/> class.
        /// </summary>
        public PhoneRegisterView()
        {
            // The view holds no code-behind logic; its behaviour comes entirely from the XAML and
            // its bindings.
            this.InitializeComponent();
        }
    }
}
