/*
 * Extends the base window with three grid-length dependency properties for a three-column split;
 * the class only stores them and leaves their use to a style or template.
 */
using System.Windows;

namespace Alsaren.Presentation.Controls.Commons
{
    public class ModeSubPanel : AlsarenWindow
    {
        /// <summary>
        /// The defaults of 0.25, 0.75 and 0.75 star give a 1:3:3 ratio, so a 700-pixel Grid bound
        /// to all three columns yields 100, 300 and 300. Each change requests a new measure pass.
        /// </summary>
        public static readonly DependencyProperty Column0WidthProperty = DependencyProperty.Register(
           "Column0Width",
           typeof(GridLength),
           typeof(ModeSubPanel),
           new FrameworkPropertyMetadata(new GridLength(0.25, GridUnitType.Star), FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty Column1WidthProperty = DependencyProperty.Register(
           "Column1Width",
           typeof(GridLength),
           typeof(ModeSubPanel),
           new FrameworkPropertyMetadata(new GridLength(0.75, GridUnitType.Star), FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Shares Column1Width's 0.75 star default, so the last two columns start out equal.
        /// </summary>
        public static readonly DependencyProperty Column2WidthProperty = DependencyProperty.Register(
           "Column2Width",
           typeof(GridLength),
           typeof(ModeSubPanel),
           new FrameworkPropertyMetadata(new GridLength(0.75, GridUnitType.Star), FrameworkPropertyMetadataOptions.AffectsMeasure));

        public GridLength Column0Width
        {
            get { return (GridLength)GetValue(Column0WidthProperty); }
            set { SetValue(Column0WidthProperty, value); }
        }

        public GridLength Column1Width
        {
            get { return (GridLength)GetValue(Column1WidthProperty); }
            set { SetValue(Column1WidthProperty, value); }
        }

        public GridLength Column2Width
        {
            get { return (GridLength)GetValue(Column2WidthProperty); }
            set { SetValue(Column2WidthProperty, value); }
        }
    }
}
