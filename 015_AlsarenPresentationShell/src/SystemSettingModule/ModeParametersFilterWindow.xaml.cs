/*
 * Builds the filter window's view model from a (string, ConfigurationCategory) tuple passed to
 * GenerateViewModel.
 */
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.Specials;
using Alsaren.Services.SystemServices;

namespace Alsaren.Presentation.Shell.SystemSettingModule
{
    /// <summary>
    /// Interaction logic for ModeParametersFilterWindow.xaml
    /// </summary>
    public partial class ModeParametersFilterWindow : FunctionWindow
    {
        

        public ModeParametersFilterWindow()
        {
            InitializeComponent();
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            // Any other object, including null, fails the as-cast, and DataContext is left
            // untouched.
            var modeCategoryTuple = dataContext as System.Tuple<string, ConfigurationCategory>;
            if (modeCategoryTuple != null)
            {
                // A fresh view model is built on every call, so calling again replaces the
                // previous one.
                DataContext=new ModeParametersFilterViewModel(modeCategoryTuple.Item1, modeCategoryTuple.Item2);

            }
        }
    }
}
