/*
 * Message dialog with a draggable Header caption, a cancel button that closes it, and an input
 * filter that lets only digits into the phone number field.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// SendMessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SendMessageWindow : ModalWindow
    {
        public SendMessageWindow() : base(true)
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void PhoneNumberCheck(object sender, TextCompositionEventArgs e)
        {        
            // Any typed text that contains a non-digit is marked handled and never reaches the
            // box: "5" is accepted, while "a" or "-" is rejected.
            Regex regex = new Regex("[^0-9]+");//匹配非数字
            e.Handled = regex.IsMatch(e.Text);   //true时表示匹配到非数字，即不允许输入    
        }
    }
}
