/*
 * Code-behind for a user control whose layout and bindings live in its XAML; it adds no members
 * and only loads that markup when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Modules.MeasureModule.View.Config;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.MeasureModule.Config
{
    /// <summary>
    /// Interaction logic for ConfigFoldersControl.xaml
    /// </summary>
    public partial class ConfigFoldersControl : UserControl
    {
        public ConfigFoldersControl()
        {
            this.InitializeComponent();
        }

    }
}
