/*
 * Code-behind for a phone password-recovery view; construction only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.RecoverPassword
{
   public partial class PhoneRecoverPasswordView : UserControl
    {
        public PhoneRecoverPasswordView()
        {
            InitializeComponent();
        }
    }
}
