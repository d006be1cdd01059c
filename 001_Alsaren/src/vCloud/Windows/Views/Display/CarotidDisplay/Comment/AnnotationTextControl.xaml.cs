/*
 * Code-behind for an annotation line control that builds its visual tree from markup. It exposes
 * AdornerRegion, a DRect dependency property that defaults to a rectangle built from four zeros
 * until a binding or caller sets it.
 */
using Alsaren.DataTypes;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Data;
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Comment
{
    /// <summary>
    /// AnnotationTextControl.xaml 的交互逻辑。汉字注释线控件
    /// </summary>
    public partial class AnnotationTextControl : UserControl
    {
        #region Dependency Properties
        /// <summary>
        /// The region the annotation line occupies. Bindings and styles write the dependency
        /// property directly and bypass this wrapper, so put no logic in the setter.
        /// </summary>
        public DRect AdornerRegion
        {
            get => (DRect)this.GetValue(AdornerRegionProperty);
            set => this.SetValue(AdornerRegionProperty, value);
        }

        #endregion Dependency Properties

        #region Dependency Property Statics

        /// <summary>
        /// AdornerRegionProperty
        /// 注释线条占据的区域
        /// </summary>
        public static readonly DependencyProperty AdornerRegionProperty = DependencyProperty.Register(
            nameof(AdornerRegion),
            typeof(DRect),
            typeof(AnnotationTextControl),
            new FrameworkPropertyMetadata(new DRect(0, 0, 0, 0)));

        #endregion Dependency Property Statics

        /// <summary>
        /// Loads the markup-defined layout; the control does no other setup.
        /// </summary>
        public AnnotationTextControl()
        {
            InitializeComponent();
        }
    }
}
