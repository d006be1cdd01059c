using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Common.Models;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// ExamRecordFilterView.xaml 的交互逻辑
    /// </summary>
    public partial class ExamRecordFilterView : UserControl
    {
        public ExamRecordFilterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The records page searches again with the dates, organizations and terminals chosen here.
        /// </summary>
        private void OnSearchClick(object sender, RoutedEventArgs e)
        {
            (DataContext as FilterViewModel)?.OnExecuteSearch();
        }
    }
}
