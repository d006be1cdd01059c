/*
 * A text box for annotation text that switches between an idle look and an editing look through
 * the IsEditing dependency property. Setting IsEditing to true focuses the box, moves the caret
 * after the last character, and shows a dark gray background with a yellow caret. Setting it to
 * false, or the box losing focus, makes the caret and background transparent again. Separately,
 * each text change resizes the box to the measured width of its text, never narrower than
 * MinWidth. The colours follow IsEditing alone and the width follows the text alone.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Comment
{
    /// <summary>
    /// 汉字输入编辑控件
    /// </summary>
    public class AnnotationInputBox : TextBox
    {
        /// <summary>
        /// Defaults to false, which matches the transparent caret and background the constructor
        /// sets. Each change runs OnIsEditingPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register(
      nameof(IsEditing),
      typeof(bool),
      typeof(AnnotationInputBox),
      new FrameworkPropertyMetadata(false,
          new PropertyChangedCallback(OnIsEditingPropertyChanged)));

        public bool IsEditing
        {
            get => (bool)GetValue(IsEditingProperty);
            set => SetValue(IsEditingProperty, value);
        }

        /// <summary>
        /// Starts in the idle look, so a new box shows only its text until IsEditing becomes true.
        /// </summary>
        public AnnotationInputBox()
        {
            CaretBrush = System.Windows.Media.Brushes.Transparent;
            Background = System.Windows.Media.Brushes.Transparent;
        }

        /// <summary>
        /// Leaving the box ends editing, and the property callback then restores the transparent
        /// caret and background.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            IsEditing = false;
        }

        private static void OnIsEditingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // WPF runs this callback only when the value actually changes, so setting true while
            // already editing does not refocus the box or move the caret.
            if (d is AnnotationInputBox annotationInputBox)
            {
                bool isEditing = (bool)e.NewValue;
                if (!isEditing)
                {
                    annotationInputBox.CaretBrush = System.Windows.Media.Brushes.Transparent;
                    annotationInputBox.Background = System.Windows.Media.Brushes.Transparent;
                }
                else
                {
                    annotationInputBox.Focus();
                    if (annotationInputBox.Text.Length > 0)
                    {
                        // Selecting length 0 at Text.Length places the caret past the last
                        // character, so typing appends. For example, the text "abc" puts the caret
                        // at index 3. Empty text needs no move.
                        annotationInputBox.Select(annotationInputBox.Text.Length, 0);
                    }
                    annotationInputBox.Background = System.Windows.Media.Brushes.DarkGray;
                    annotationInputBox.CaretBrush = System.Windows.Media.Brushes.Yellow;
                }
            }
        }

        /// <summary>
        /// The width rule is max(measured text width + 3, MinWidth). Empty or null text goes
        /// straight to MinWidth, so the box never collapses to zero width.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!string.IsNullOrEmpty(this.Text))
            {
                // Example: with MinWidth 50, text measuring 40 gives 43, so Width becomes 50. Text
                // measuring 60 gives a Width of 63.
                double width = this.MeasureTextWidth(Text) + 3;
                if (width > this.MinWidth)
                {
                    this.Width = width;
                }
                else
                {
                    this.Width = this.MinWidth;
                }
            }
            else
            {
                this.Width = this.MinWidth;
            }
        }

        /// <summary>
        /// Measures with the box's own font family, style, weight, stretch and size. Trailing
        /// whitespace is counted, so typing a space widens the box at once.
        /// </summary>
        private double MeasureTextWidth(string text)
        {
            FormattedText formattedText = new FormattedText(
                text,
                CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch),
                this.FontSize,
                this.Foreground);

            return formattedText.WidthIncludingTrailingWhitespace;
        }
    }
}
