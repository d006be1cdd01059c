/*
 * Window for user-defined OB tables. It makes sure a UserDefinedOBTableViewModel is the
 * DataContext, creating one only when none of that type is present. On every list box selection
 * change, it replaces the view model's SelectedTableDescItems with the list box's current
 * selection and then tells the delete command to re-check whether it can run.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.SystemSettingModule
{
    /// <summary>
    /// UserDefinedOBTableWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserDefinedOBTableWindow : FunctionWindow
    {
        UserDefinedOBTableViewModel _userOBTableViewModel;
        /// <summary>
        /// Returns the view model's own list, so changes made through this property alter the view
        /// model's selection; it returns null when the DataContext is of another type.
        /// </summary>
        public IList<OBTableDescription> SelectedTableDescs
        {
            get
            {
                var tableVM = this.DataContext as UserDefinedOBTableViewModel;
                if (tableVM != null)
                {
                    return tableVM.SelectedTableDescItems;
                }
                return null;
            }
        }

        public UserDefinedOBTableWindow()
        {
            InitializeComponent();
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            UserDefinedOBTableViewModel meterVM = this.DataContext as UserDefinedOBTableViewModel;
            // A view model that is already set keeps priority, and a new one is created only
            // otherwise.
            if (meterVM == null)
            {
                _userOBTableViewModel = new UserDefinedOBTableViewModel();
                this.DataContext = _userOBTableViewModel;
            }
        }

        private void AlsarenListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listbox = sender as ListBox;
            // Nothing happens until the DataContext is the expected view model.
            if (this.SelectedTableDescs != null)
            {
                // Clearing before re-adding keeps the list an exact copy: selecting A and then
                // also B yields [A, B], not A twice. The foreach casts each selected item to
                // OBTableDescription.
                this.SelectedTableDescs.Clear();
                foreach (OBTableDescription desc in listbox.SelectedItems)
                {
                    this.SelectedTableDescs.Add(desc);
                }
                var tableViewModel = this.DataContext as UserDefinedOBTableViewModel;
                // Raised after the list is updated, so the delete command's enabled state follows
                // the new selection.
                if (tableViewModel != null) tableViewModel.DeleteCommand.RaiseCanExecuteChanged();
            }
        }

    }
}
