/*
 * Hosts the account registration flow in a modal window. The constructor creates a
 * RegisterAccountPageViewModel, makes it the DataContext, and closes the window when the view
 * model raises ClosedRequest. A text-input handler rejects any typed text that contains a
 * non-digit character.
 */
namespace vCloud.Windows.Views.RegisterAccount
{
    using System;
    using System.Windows.Input;
    using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.RegisterAccount;

    /// <summary>
    /// Interaction logic for RegisterAccountWindow.xaml.
    /// </summary>
    public partial class RegisterAccountWindow : ModalWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RegisterAccountWindow"/> class.
        /// </summary>
        public RegisterAccountWindow()
            : base(false)
        {
            this.InitializeComponent();
            this.ViewModel = new RegisterAccountPageViewModel();
            this.ViewModel.ClosedRequest += this.OnClose;
            this.DataContext = this.ViewModel;
            this.CaptionElements = new[] { this.HeaderBar };
        }

        private void OnClose(object sender, EventArgs e)
        {
            this.Close();
        }

        private void PhoneNumberCheck(object sender, TextCompositionEventArgs e)
        {
            var r = new System.Text.RegularExpressions.Regex("[^0-9]+");
            // Setting Handled drops the input. For example, "5" passes, while "5a" or "-" is
            // blocked.
            e.Handled = r.IsMatch(e.Text);
        }
    }
}
