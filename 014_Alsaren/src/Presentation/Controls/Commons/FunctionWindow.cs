/*
 * Extends the base window with dependency properties for a two-column split, a title, a templated
 * header and the header's font size. The class only declares and stores these values and holds no
 * layout or drawing logic. Their visible effect therefore comes from whatever style or template
 * binds to them. The three header properties are shared with HeaderedContentControl, so templates
 * written for headered content bind to them the same way.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Controls.Commons
{
    public class FunctionWindow : Commons.AlsarenWindow
    {
        /// <summary>
        /// The star defaults of 0.25 and 0.75 give a one-to-three split: bound to two star columns
        /// of an 800-pixel Grid, they yield 200 and 600. AffectsMeasure makes any change to either
        /// width request a new measure pass of this window.
        /// </summary>
        public static readonly DependencyProperty Column0WidthProperty = DependencyProperty.Register(
           "Column0Width",
           typeof(GridLength),
           typeof(FunctionWindow),
           new FrameworkPropertyMetadata(new GridLength(0.25, GridUnitType.Star), FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty Column1WidthProperty = DependencyProperty.Register(
           "Column1Width",
           typeof(GridLength),
           typeof(FunctionWindow),
           new FrameworkPropertyMetadata(new GridLength(0.75, GridUnitType.Star), FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Registered under this class with an empty-string default and no layout flags, so a
        /// change does not by itself request a new layout pass.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title",
            typeof(string),
            typeof(FunctionWindow),
            new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// AddOwner reuses the existing property identifier instead of registering a new one, so
        /// the value is stored under the same key that headered controls use.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = HeaderedContentControl.HeaderProperty.AddOwner(typeof(FunctionWindow));
        public static readonly DependencyProperty HeaderTemplateProperty = HeaderedContentControl.HeaderTemplateProperty.AddOwner(typeof(FunctionWindow));
        public static readonly DependencyProperty HeaderTemplateSelectorProperty = HeaderedContentControl.HeaderTemplateSelectorProperty.AddOwner(typeof(FunctionWindow));

        public static readonly DependencyProperty HeaderFontSizeProperty = DependencyProperty.Register(
            "HeaderFontSize",
            typeof(double),
            typeof(FunctionWindow),
            new PropertyMetadata(18.0));

        /// <summary>
        /// Like the other wrappers here, it only forwards to GetValue and SetValue; bindings,
        /// styles and XAML set the dependency property directly, so logic added to a setter would
        /// be skipped.
        /// </summary>
        public string Title
        {
            get
            {
                return (string)this.GetValue(TitleProperty);
            }
            set
            {
                this.SetValue(TitleProperty, value);
            }
        }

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

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        public DataTemplateSelector HeaderTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(HeaderTemplateSelectorProperty); }
            set { SetValue(HeaderTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// 标题字体大小（默认18）。
        /// </summary>
        public double HeaderFontSize
        {
            get { return (double)GetValue(HeaderFontSizeProperty); }
            set { SetValue(HeaderFontSizeProperty, value); }
        }


        #region ---Constructors---

        public FunctionWindow() : base() { }

        #endregion
    }
}
