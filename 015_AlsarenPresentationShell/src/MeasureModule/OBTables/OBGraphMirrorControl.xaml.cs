/*
 * Code-behind for a mirrored OB graph view that exposes a FontSizeFactor (default 2) and registers
 * the converter its markup needs.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.MeasureModule.OBTables
{
    public partial class OBGraphMirrorControl
    {
        public static readonly DependencyProperty FontSizeFactorProperty =
            DependencyProperty.Register("FontSizeFactor", typeof (float), typeof (OBGraphMirrorControl),
                                        new PropertyMetadata(2f));

        public float FontSizeFactor
        {
            get { return (float) GetValue(FontSizeFactorProperty); }
            set { SetValue(FontSizeFactorProperty, value); }
        }

        public OBGraphMirrorControl()
        {
            // The converter is placed in Resources before InitializeComponent, so the resource is
            // already there when the markup is loaded and looks it up by this key.
            Resources["ItemsCountToLineVisibility"] = new OBGraph.ItemsCountToLineVisibilityConverter();
            InitializeComponent();
        }
    }
}
