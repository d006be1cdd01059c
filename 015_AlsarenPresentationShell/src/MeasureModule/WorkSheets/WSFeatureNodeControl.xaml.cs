/*
 * Code-behind for a user control that loads its XAML and lets callers set an item template on it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    /// <summary>
    /// WSFeatureNodeControl.xaml 的交互逻辑
    /// </summary>
    public partial class WSFeatureNodeControl : UserControl
    {
        /// <summary>
        /// Reuses ItemsControl's ItemTemplate property through AddOwner instead of registering a
        /// new one. It keeps that property's DataTemplate type and default metadata.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
            ItemsControl.ItemTemplateProperty.AddOwner(typeof(WSFeatureNodeControl));

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public WSFeatureNodeControl()
        {
            this.InitializeComponent();
        }
    }
}
