using System.Windows;
using System.Windows.Data;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.IoC;
using Alsaren.Modules.MeasureModule.Enumerates;
using Alsaren.Modules.MeasureModule.View.Config;
using Alsaren.Modules.MeasureModule.View.WorkSheet;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Services.SystemServices.Barcoder;
using Alsaren.Services.UIService.DataObject;
using Alsaren.Services.UIService.Interfaces;
using Alsaren.Utilities;
using Alsaren.Infrastructure.UnityExtensions;
using Alsaren.Modules.MeasureModule.Interfaces;
using Binding = System.Windows.Data.Binding;
using Alsaren.Services.SystemServices.Controller;

namespace Alsaren.Presentation.Shell.MeasureModule.Config
{
    /// <summary>
    ///     Interaction logic for MeasureConfigWindow.xaml
    /// </summary>
    public partial class MeasureConfigWindow : FunctionWindow
    {
        public MeasureConfigWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The passed context is ignored here: every call builds a fresh MeasureConfigWindowVM,
        /// dropping any earlier view model state.
        /// </summary>
        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            this.DataContext = new MeasureConfigWindowVM();
        }
    }
}
