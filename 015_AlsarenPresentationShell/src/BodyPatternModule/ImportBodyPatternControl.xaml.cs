/*
 * Function window for importing body patterns: it registers its root as the slide root and, after
 * the base view model setup, ensures an ImportBodyPatternWindowViewModel whose destination
 * category comes from the data passed in.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Modules.BodyPatternModule.View;

namespace Alsaren.Presentation.Shell.BodyPatternModule
{
    /// <summary>
    /// Interaction logic for ImportBodyPatternControl.
    /// </summary>
    public partial class ImportBodyPatternControl : FunctionWindow
    {
        public ImportBodyPatternControl()
        {
            InitializeComponent();
            SetSlideRoot(this.root);
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            ImportBodyPatternWindowViewModel viewModel = DataContext as ImportBodyPatternWindowViewModel;
            if (viewModel == null)
            {
                viewModel = new ImportBodyPatternWindowViewModel();
                DataContext = viewModel;
            }

            // A data context that is not a string sets DestinationCategory to null, replacing any
            // earlier value.
            viewModel.DestinationCategory = dataContext as string;
        }
    }
}
