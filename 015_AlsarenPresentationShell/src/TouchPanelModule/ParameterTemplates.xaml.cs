using System.Windows;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.TouchPanelModule;

namespace Alsaren.Presentation.Shell.TouchPanelModule
{
    /// <summary>
    /// The parameter templates of the touch panel's mode pages.
    /// </summary>
    public partial class ParameterTemplates : ResourceDictionary
    {
        public ParameterTemplates()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A step of an up/down parameter (Tag -1 or 1), as a turn of its rotary key changes it.
        /// </summary>
        private void OnStepClick(object sender, RoutedEventArgs e)
        {
            var button = (FrameworkElement)sender;
            var parameter = button.DataContext as NamedViewModelBase;
            if (parameter != null)
            {
                AccTrigger.ChangeValue(parameter, int.Parse((string)button.Tag));
            }
        }
    }
}
