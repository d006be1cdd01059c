/*
 * Modal window that hosts a web browser. It navigates to a view model's Link whenever the data
 * context becomes a UserDocumentPageViewModel. Null or other data contexts leave the current page
 * in place.
 */
using Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.ViewModels;
using System;
using System.Windows;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// UserDocumentWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserDocumentWindow : ModalWindow
    {
        public UserDocumentWindow() : base()
        {
            InitializeComponent();
        }

        private void ModalWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                var data = e.NewValue as UserDocumentPageViewModel;
                if (data !=null)
                {
                    // The Uri constructor throws on a null, relative or malformed link.
                    MyWebBrowser.Source = new Uri(data.Link);
                }
            }
        }
    }
}
