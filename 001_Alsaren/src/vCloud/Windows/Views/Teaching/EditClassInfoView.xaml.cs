/*
 * Code-behind whose only work is building the view declared in EditClassInfoView.xaml through
 * InitializeComponent.
 */
using Alsaren.Presentation.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// EditClassInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class EditClassInfoView
    {
        public EditClassInfoView()
        {
            InitializeComponent();
        }
    }
}
