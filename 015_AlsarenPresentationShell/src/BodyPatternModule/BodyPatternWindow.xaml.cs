/*
 * Function window for body patterns: it registers its root element as the slide root and ensures
 * its DataContext is a BodyPatternWindowViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Modules.BodyPatternModule.View;

namespace Alsaren.Presentation.Shell.BodyPatternModule
{
    /// <summary>
    /// Interaction logic for BodyPatternWindow.
    /// </summary>
    public partial class BodyPatternWindow : FunctionWindow, IWindow
    {
        public BodyPatternWindow()
        {
           
            InitializeComponent();
            SetSlideRoot(this.root);
             
        }

        public override void GenerateViewModel(object dataContext)
        {
            // The base runs first; if it left no BodyPatternWindowViewModel in DataContext, a new
            // one replaces whatever was there, so bindings always see that type.
            base.GenerateViewModel(dataContext);
            BodyPatternWindowViewModel viewModel = DataContext as BodyPatternWindowViewModel;
            if (viewModel == null)
            {
                viewModel = new BodyPatternWindowViewModel();
                DataContext = viewModel;
            }
        }
    }
}
