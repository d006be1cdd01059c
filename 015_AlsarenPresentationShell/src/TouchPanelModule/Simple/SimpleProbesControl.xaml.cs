/*
 * Hosts the probes view from XAML and defines ShowAppIcon, an inheritable bool attached property
 * that other elements can set.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple
{
    public partial class SimpleProbesControl : UserControl
    {
        #region ShowAppIcon Attached Properpy
        /// <summary>
        /// Defaults to false; with Inherits, a value set on an ancestor reaches each descendant
        /// that has no value of its own.
        /// </summary>
        public static readonly DependencyProperty ShowAppIconProperty
            = DependencyProperty.RegisterAttached("ShowAppIcon", typeof(bool), typeof(SimpleProbesControl),
          new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Standard accessor pair that lets XAML use the SimpleProbesControl.ShowAppIcon attribute
        /// syntax.
        /// </summary>
        public static bool GetShowAppIcon(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowAppIconProperty);
        }

        public static void SetShowAppIcon(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowAppIconProperty, value);
        }
        #endregion

        public SimpleProbesControl()
        {
            InitializeComponent();
        }
    }
}
