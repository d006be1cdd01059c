/*
 * Loads the scan image control's XAML and subscribes a DataContext handler whose body is empty. It
 * also exposes the control itself as its control grid element.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Modes;
using Alsaren.Modules.RenderModule.View.Containers.Common;

namespace Alsaren.Modules.RenderModule.View.Containers.MainMonitor
{
    /// <summary>
    /// Interaction logic for ScanImageControl.xaml
    /// </summary>
    public partial class ScanImageControl
    {
        
        public ScanImageControl()
        {
            this.InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Returns this instance, so callers asking for the control grid get the whole control.
        /// </summary>
        public FrameworkElement ControlGrid
        {
            get
            {
                return this;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
