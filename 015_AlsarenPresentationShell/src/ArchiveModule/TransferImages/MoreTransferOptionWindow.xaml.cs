/*
 * Rebuilds the view model of the extra transfer options window from a collection of clipboard
 * images each time a data context is generated, unregistering the previous view model first.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure;
using Alsaren.Modules.ArchiveModule.View.TransferImages;
using Alsaren.Modules.ArchiveModule.View.ViewExames;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.ArchiveModule.TransferImages
{
    /// <summary>
    /// Interaction logic for MoreTransferOptionWindow.xaml
    /// </summary>
    public partial class MoreTransferOptionWindow : FunctionWindow
    {
        public MoreTransferOptionWindow()
        {
            InitializeComponent();
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);

            // Any other data context gives a null list, which is passed to the new view model as
            // is.
            var clipImagesList = dataContext as System.Collections.ObjectModel.ObservableCollection<ViewModeImage>;

            if (this.DataContext != null)
            {
                var temp = DataContext as MoreTransferOptionViewModel;

                if(null != temp)
                    temp.UnRegister();
            }


            // A fresh view model is made on every call, even when one already exists.
            var viewModel = new MoreTransferOptionViewModel(clipImagesList);
            DataContext = viewModel;
        }
    }
}
