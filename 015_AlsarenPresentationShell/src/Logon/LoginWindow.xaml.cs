/*
 * Login window whose password reaches the view model without a plain string. The PasswordBox
 * change handler copies its SecureString into SecurePassword, and a one-way-to-source binding
 * pushes that to the view model's Password. Reselecting a user-name tip selects that name again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Security;
using Alsaren.Modules.LogonModule.Logon;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.Logon
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow
    {
        public static readonly DependencyProperty SecurePasswordProperty =
            DependencyProperty.Register("SecurePassword", typeof(SecureString), typeof(LoginWindow),
                                        new FrameworkPropertyMetadata(new SecureString()));

        public SecureString SecurePassword
        {
            get { return (SecureString)GetValue(SecurePasswordProperty); }
            set { SetValue(SecurePasswordProperty, value); }
        }

        public LoginWindow()
        {
            InitializeComponent();
            // The final true makes the handler run even after another handler has already marked
            // the reselection event handled.
            UserNameTips.AddHandler(AlsarenListBoxItem.ReselectedEvent, new RoutedEventHandler(OnUserNameTipsListBoxItemSelected), true);
        }

        private void OnUserNameTipsListBoxItemSelected(object sender, RoutedEventArgs e)
        {
            var clickedItem = (FrameworkElement)e.OriginalSource;
            // Only string data contexts are applied; any other item is ignored.
            var userName = clickedItem.DataContext as string;
            if (userName != null)
            {
                UserNameTips.SelectedItem = userName;
            }
        }

        /// <summary>
        /// The base binding runs first, then the DataContext is replaced with a new
        /// LoginWindowViewModel, so the password binding targets that instance.
        /// </summary>
        public override void GenerateViewModel(object dataContext)
        {
            //set default binding
            base.GenerateViewModel(dataContext);

            //set user defined binding
            var loginVM = new LoginWindowViewModel();
            DataContext = loginVM;

            var binding = new Binding
            {
                Source = loginVM,
                Path = new PropertyPath("Password"),
                Mode = BindingMode.OneWayToSource
            };

            // OneWayToSource means each new SecurePassword value is written to loginVM.Password
            // and is never read back.
            SetBinding(SecurePasswordProperty, binding);
        }

        private void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            SecurePassword = PasswordBox.SecurePassword;
        }
    }
}
