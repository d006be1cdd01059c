/*
 * Reset-password dialog that closes itself when its view model raises ClosedRequest, which is
 * wired up each time the DataContext changes.
 */
using Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.ViewModels;

using System.Windows;

namespace vCloud.Windows.Views.BasicData
{
    /// <summary>
    /// Interaction logic for ResetPasswordDialog.xaml
    /// </summary>
    public partial class ResetPasswordDialog : ModalWindow
    {
        public ResetPasswordDialog()
            : base(true)
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Connects the view model's close request to the base window's OnClosedRequest.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (ViewModel as ResetPasswordDialogViewModel).ClosedRequest += OnClosedRequest;
        }
    }
}
