/*
 * Code-behind for the remote diagnosis page that loads more results when a scrolled list reaches
 * its bottom, by running SearchMoreCommand on the RemoteDiagnosisPageViewModel in DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
// using vCloud.Windows.CloseReport;
// using Alsaren.IUS.Common.Client.Helpers;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
// using Alsaren.vCloud.Common.Client.Models;
// using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.Helpers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels;
// using Alsaren.vCloud.Common.Protocol.Service.Model;
// using Alsaren.vCloud.ReportTemplate.ViewModel;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    /// <summary>
    /// RemoteDiagnosisView.xaml 的交互逻辑
    /// </summary>
    public partial class RemoteDiagnosisView : ClientContentView
    {

        private readonly IAccountManager _accountManager;

        public RemoteDiagnosisView()
        {
            InitializeComponent();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            
        }
        private void DataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // OriginalSource is used because ScrollChanged bubbles up from inner ScrollViewers.
            // Requiring ScrollableHeight above zero stops a list that fits without scrolling,
            // where offset and height are both 0, from requesting more on every change.
            if (e.OriginalSource is ScrollViewer scroll && scroll.ScrollableHeight > 0)
            {
                // Exact equality means paging fires only when the offset lands on the very bottom.
                if (scroll.ScrollableHeight.Equals(scroll.VerticalOffset))
                {
                    if (DataContext is RemoteDiagnosisPageViewModel viewModel)
                    {
                        viewModel.SearchMoreCommand.Execute(null);
                    }
                }
            }

        }

        private void SaveImage_Click(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
