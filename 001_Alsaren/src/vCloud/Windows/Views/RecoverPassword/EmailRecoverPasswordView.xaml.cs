/*
 * Code-behind for an email password-recovery view; construction only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.RecoverPassword
{
    public partial class EmailRecoverPasswordView : UserControl
    {
        public EmailRecoverPasswordView()
        {
            InitializeComponent();
        }
    }
}
