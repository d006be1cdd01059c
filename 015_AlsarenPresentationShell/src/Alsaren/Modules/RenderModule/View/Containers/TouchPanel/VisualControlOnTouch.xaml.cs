/*
 * Touch panel visual control that reuses the main monitor's patient description and clip margin
 * converters. It then loads its XAML and exposes AreasContainer as the visual areas container.
 */
using System.Windows.Controls;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.RenderModule.View.Containers.Common;
using Alsaren.Modules.RenderModule.View.Containers.MainMonitor;

namespace Alsaren.Modules.RenderModule.View.Containers.TouchPanel
{
    /// <summary>
    /// Interaction logic for VisualControl.xaml
    /// </summary>
    public partial class VisualControlOnTouch
    {
        public VisualControlOnTouch()
        {
            // The converter resources are registered before InitializeComponent so the XAML can
            // resolve them while loading.
            this.Resources["PatientToDescConverter"] = new VisualControl.PatientToDescConverter();
            this.Resources["ClipToMarginConverter"] = new VisualControl.ClipToMarginConverter();

            InitializeComponent();
            VisualAreasContainer = AreasContainer;
        }
    }
}
