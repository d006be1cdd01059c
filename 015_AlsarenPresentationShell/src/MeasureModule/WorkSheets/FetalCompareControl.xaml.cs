/*
 * Code-behind for a fetal comparison control that takes over two vertical scroll offset properties
 * from AlsarenScrollViewer, so bindings and XAML can set or read them on this control. Plain CLR
 * wrappers expose each one as a double.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    /// <summary>
    ///     Interaction logic for FetalCompareControl.xaml
    /// </summary>
    public partial class FetalCompareControl
    {
        /// <summary>
        /// AddOwner reuses the scroll viewer's property instance with its name, default and
        /// metadata, so both types share one property identity.
        /// </summary>
        public static readonly DependencyProperty NormalizedVerticalOffsetProperty =
            AlsarenScrollViewer.NormalizedVerticalOffsetProperty.AddOwner(typeof (FetalCompareControl));


        public static readonly DependencyProperty BindingableNormalizedVerticalOffsetProperty =
            AlsarenScrollViewer.BindingableNormalizedVerticalOffsetProperty.AddOwner(typeof (FetalCompareControl));

        public FetalCompareControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The getter casts straight to double, so the value stored under this property must be a
        /// double.
        /// </summary>
        public double NormalizedVerticalOffset
        {
            get
            {
                return (double)this.GetValue(NormalizedVerticalOffsetProperty);
            }
            set
            {
                this.SetValue(NormalizedVerticalOffsetProperty, value);
            }
        }

        public double BindingableNormalizedVerticalOffset
        {
            get { return (double)this.GetValue(BindingableNormalizedVerticalOffsetProperty); }
            set { this.SetValue(BindingableNormalizedVerticalOffsetProperty, value); }
        }
    }
}
