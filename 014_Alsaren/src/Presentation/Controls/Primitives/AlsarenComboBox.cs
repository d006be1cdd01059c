/*
 * Extends ComboBox with styling and popup-placement dependency properties for its template, and
 * coordinates the drop-down with an enclosing scroll viewer. The inherited attached
 * HostScrollViewer string names that ancestor. When the drop-down opens, the control searches its
 * visual ancestors for both scroll viewer types under that name and passes them to a
 * ScrollViewerScrollableBreaker. When the drop-down closes, the same breaker instance is reset.
 * When the template is applied, a configuration setting decides whether the cursor over the list
 * part inside the popup is hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class AlsarenComboBox : ComboBox
    {
        /// <summary>
        /// One breaker per control, created in the constructor; OnDropDownOpened calls Break and
        /// OnDropDownClosed calls Reset on this same instance, so open and close must pair up on
        /// one control.
        /// </summary>
        private readonly ScrollViewerScrollableBreaker _scrollViewerScrollableBreaker;
        private ScrollType _scrollableScrollViewerScrollType;

        public static readonly DependencyProperty ExpandButtonStyleProperty =
            DependencyProperty.Register("ExpandButtonStyle", typeof(Style), typeof(AlsarenComboBox)
                , new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty EditableTextBoxStyleProperty =
            DependencyProperty.Register("EditableTextBoxStyle", typeof(Style), typeof(AlsarenComboBox)
                , new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Defaults to the pass-through EmptyConverter, so this property holds a converter until a
        /// caller replaces it.
        /// </summary>
        public static readonly DependencyProperty ItemValueConverterProperty =
            DependencyProperty.Register("ItemValueConverter", typeof(IValueConverter), typeof(AlsarenComboBox),
                new FrameworkPropertyMetadata(AlsarenComboBox.EmptyConverter.Instance));

        /// <summary>
        /// Item text is white unless a style or caller overrides it.
        /// </summary>
        public static readonly DependencyProperty ItemsForegroundProperty =
            DependencyProperty.Register("ItemsForeground", typeof(Brush), typeof(AlsarenComboBox),
                new FrameworkPropertyMetadata(Brushes.White));

        /// <summary>
        /// Attached and marked Inherits, so setting it once on a container reaches every combo box
        /// below it in the tree. The empty default means no ancestor lookup happens on open.
        /// </summary>
        public static readonly DependencyProperty HostScrollViewerProperty = DependencyProperty.RegisterAttached("HostScrollViewer",
            typeof(string), typeof(AlsarenComboBox), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.Inherits, OnHostScrollViewerChanged));

        public static readonly DependencyProperty ItemValueConverterParamterProperty =
            DependencyProperty.Register("ItemValueConverterParamter", typeof(object), typeof(AlsarenComboBox),
                new UIPropertyMetadata(null));
        #region SelectedItemSuffix
        public static readonly DependencyProperty SelectedItemSuffixProperty = DependencyProperty.Register("SelectedItemSuffix", typeof(string), typeof(AlsarenComboBox), new UIPropertyMetadata(string.Empty));
        #endregion
        /// <summary>
        /// AddOwner reuses Popup's property identifiers and default metadata, so a template can
        /// pass these values straight to its Popup.
        /// </summary>
        public static readonly DependencyProperty PopupAnimationProperty =
            Popup.PopupAnimationProperty.AddOwner(typeof(AlsarenComboBox));

        public static readonly DependencyProperty PlacementProperty =
            Popup.PlacementProperty.AddOwner(typeof(AlsarenComboBox));

        public static readonly DependencyProperty PlacementTargetProperty =
            Popup.PlacementTargetProperty.AddOwner(typeof(AlsarenComboBox));

        public static readonly DependencyProperty HeaderProperty =
            HeaderedContentControl.HeaderProperty.AddOwner(typeof(AlsarenComboBox));

        public static readonly DependencyProperty HeaderTemplateProperty =
            HeaderedContentControl.HeaderTemplateProperty.AddOwner(typeof(AlsarenComboBox));

        public static readonly DependencyProperty IsShowHeaderProperty = DependencyProperty.Register("IsShowHeader",
            typeof(bool), typeof(AlsarenComboBox), new PropertyMetadata(false));

        public static readonly DependencyProperty ItemsPanelMarginProperty = DependencyProperty.Register("ItemsPanelMargin",
            typeof(Thickness), typeof(AlsarenComboBox), new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// Shares IconButton's property identifier, so the same attribute name works on both
        /// controls.
        /// </summary>
        public static readonly DependencyProperty AdditionalTextProperty = IconButton.AdditionalTextProperty.AddOwner(typeof(AlsarenComboBox));

        public Thickness ItemsPanelMargin
        {
            get { return (Thickness)GetValue(ItemsPanelMarginProperty); }
            set { SetValue(ItemsPanelMarginProperty, value); }
        }

        public bool IsShowHeader
        {
            get { return (bool)GetValue(IsShowHeaderProperty); }
            set { SetValue(IsShowHeaderProperty, value); }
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

        public UIElement PlacementTarget
        {
            get { return (UIElement)GetValue(PlacementTargetProperty); }
            set { SetValue(PlacementTargetProperty, value); }
        }

        public PlacementMode Placement
        {
            get { return (PlacementMode)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        public PopupAnimation PopupAnimation
        {
            get { return (PopupAnimation)GetValue(PopupAnimationProperty); }
            set { SetValue(PopupAnimationProperty, value); }
        }
        #region SelectedItemSuffix
        public string SelectedItemSuffix
        {
            get { return (string)GetValue(SelectedItemSuffixProperty); }
            set { SetValue(SelectedItemSuffixProperty, value); }
        }
        #endregion
        public object ItemValueConverterParamter
        {
            get { return GetValue(ItemValueConverterParamterProperty); }
            set { SetValue(ItemValueConverterParamterProperty, value); }
        }

        public Brush ItemsForeground
        {
            get { return (Brush)GetValue(ItemsForegroundProperty); }
            set { SetValue(ItemsForegroundProperty, value); }
        }

        public IValueConverter ItemValueConverter
        {
            get { return (IValueConverter)GetValue(ItemValueConverterProperty); }
            set { SetValue(ItemValueConverterProperty, value); }
        }

        public Style ExpandButtonStyle
        {
            get { return (Style)GetValue(ExpandButtonStyleProperty); }
            set { SetValue(ExpandButtonStyleProperty, value); }
        }

        public Style EditableTextBoxStyle
        {
            get { return (Style)GetValue(EditableTextBoxStyleProperty); }
            set { SetValue(EditableTextBoxStyleProperty, value); }
        }

        public string AdditionalText
        {
            get { return (string)GetValue(AdditionalTextProperty); }
            set { SetValue(AdditionalTextProperty, value); }
        }

        /// <summary>
        /// Points the default style key at this type, so the theme style keyed by AlsarenComboBox
        /// is applied instead of the plain ComboBox style.
        /// </summary>
        static AlsarenComboBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AlsarenComboBox),
                new FrameworkPropertyMetadata(typeof(AlsarenComboBox)));
        }

        public AlsarenComboBox()
        {
            _scrollViewerScrollableBreaker = new ScrollViewerScrollableBreaker();
        }

        /// <summary>
        /// Returns the value unchanged in both directions and ignores the parameter and culture. It
        /// holds no state, so the single static instance can serve every combo box.
        /// </summary>
        private class EmptyConverter : IValueConverter
        {
            //使用饿汉式单例模式构建空转换器对象实例
            public static readonly IValueConverter Instance = new EmptyConverter();

            private EmptyConverter()
            {
            }

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }
        }

        public static string GetHostScrollViewer(DependencyObject obj)
        {
            return (string)obj.GetValue(HostScrollViewerProperty);
        }

        public static void SetHostScrollViewer(DependencyObject obj, string value)
        {
            obj.SetValue(HostScrollViewerProperty, value);
        }

        private static void OnHostScrollViewerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The setting falls back to "0" when absent, so the cursor is hidden by default; any
            // other value leaves it visible.
            if (ResourceManager.AppSettings("FactoryDebug", "debugShowCursor", "0") == "0")
            {
                Popup popup = GetTemplateChild("Popup") as Popup;
                if (popup != null)
                {
                    // The list part is looked up only when the template also contains a part named
                    // "Popup"; without it the cursor is left alone.
                    AlsarenListBox control = GetTemplateChild("ScrollableListView") as AlsarenListBox;
                    if (control != null) control.Cursor = Cursors.None;
                }
            }
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            string scrollViewerName = GetHostScrollViewer(this);

            // The search starts at the visual parent rather than at the combo box, and is skipped
            // entirely when the control has no parent or the inherited name is empty.
            DependencyObject obj = VisualTreeHelper.GetParent(this);
            if (obj != null && !string.IsNullOrEmpty(scrollViewerName))
            {
                // Both ancestor types are looked up under the same name, and both results go to
                // the breaker together.
                AlsarenScrollViewer hostScrollViewer = Utility.FindVisualParent<AlsarenScrollViewer>(obj, scrollViewerName);
                AlsarenScrollableScrollViewer hostScrollableScrollViewer =
                    Utility.FindVisualParent<AlsarenScrollableScrollViewer>(obj, scrollViewerName);

                _scrollViewerScrollableBreaker.Break(hostScrollViewer, hostScrollableScrollViewer);
            }
            // Break runs before the base call, which raises DropDownOpened, so handlers of that
            // event already see the host scrolling changed.
            base.OnDropDownOpened(e);
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            // Reset runs on every close, including when no Break happened on open because the name
            // was empty or the control had no parent.
            _scrollViewerScrollableBreaker.Reset();
            base.OnDropDownClosed(e);
        }
    }
}
