/*
 * A placeholder text box extended for search. It holds search and clear commands and the layout
 * values ImageWidth, TextHeight and CornerRadius as dependency properties; this class itself only
 * stores the layout values and never reads them. The KeyDown handler is attached on Loaded and
 * removed on Unloaded, so it is active only while the box is in the visual tree. Pressing Return
 * runs SearchCommand, but only when no ClearCommand is set.
 */
using System.Windows;
using System.Windows.Input;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// 定制一个搜索框
    /// </summary>
    internal class SearchTextBox : PlaceHolderTextBox
    {
        /// <summary>
        /// 图片宽度
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(
            "ImageWidth", typeof(double), typeof(SearchTextBox), new PropertyMetadata(0d));

        /// <summary>
        /// 文字高度
        /// </summary>
        public static readonly DependencyProperty TextHeightProperty = DependencyProperty.Register(
            "TextHeight", typeof(double), typeof(SearchTextBox), new PropertyMetadata(0d));

        /// <summary>
        /// The default CornerRadius is zero on every corner, which means square corners.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            "CornerRadius", typeof(CornerRadius), typeof(SearchTextBox), new PropertyMetadata(new CornerRadius()));

        /// <summary>
        /// The search command stays null until it is set or bound; while it is null, pressing
        /// Return does nothing.
        /// </summary>
        public static readonly DependencyProperty SearchCommandProperty = DependencyProperty.Register(
            nameof(SearchCommand), typeof(ICommand), typeof(SearchTextBox), new PropertyMetadata(null));

        public static readonly DependencyProperty ClearCommandProperty = DependencyProperty.Register(
            nameof(ClearCommand), typeof(ICommand), typeof(SearchTextBox), new PropertyMetadata(null));

        public ICommand ClearCommand
        {
            get { return (ICommand)GetValue(ClearCommandProperty); }
            set { SetValue(ClearCommandProperty, value); }
        }

        public ICommand SearchCommand
        {
            get { return (ICommand)GetValue(SearchCommandProperty); }
            set { SetValue(SearchCommandProperty, value); }
        }

        /// <summary>
        /// 圆角半径
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// 图片宽度
        /// </summary>
        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        /// <summary>
        /// 文字高度
        /// </summary>
        public double TextHeight
        {
            get { return (double)GetValue(TextHeightProperty); }
            set { SetValue(TextHeightProperty, value); }
        }

        public SearchTextBox()
        {
            // The handlers are wired in this pairing so that a box loaded and unloaded repeatedly
            // holds at most one KeyDown subscription at a time.
            Loaded += SearchTextBox_Loaded;
            Unloaded += SearchTextBox_Unloaded;
        }

        private void SearchTextBox_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler here matches the subscription made in SearchTextBox_Loaded.
            KeyDown -= SearchTextBox_KeyDown;
        }

        private void SearchTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            KeyDown += SearchTextBox_KeyDown;
        }

        private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Key.Return and Key.Enter are the same key value, so either name matches the Enter
            // key.
            if (e.Key == Key.Return)
            {
                // While a ClearCommand is set, Return is ignored here. Otherwise
                // SearchCommand.Execute is called directly with a null parameter.
                if (ClearCommand == null)
                {
                    SearchCommand?.Execute(null);
                }
            }
        }
    }
}
