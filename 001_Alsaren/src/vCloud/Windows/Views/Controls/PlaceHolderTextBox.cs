/*
 * A TextBox that turns its PlaceHolderText into a brush. Each time the text changes, a gray
 * TextBlock holding it is wrapped in a VisualBrush and stored in the PlaceHolder property. The
 * brush reads the box's FontSize, TextWrapping and VerticalContentAlignment at that moment, so
 * later changes to those properties do not rebuild it until the placeholder text changes again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace vCloud.Windows.Views.Controls
{
    public class PlaceHolderTextBox : TextBox
    {
        public static readonly DependencyProperty PlaceHolderProperty = DependencyProperty.Register("PlaceHolder"
            , typeof(Brush), typeof(PlaceHolderTextBox), new PropertyMetadata(null));

        public static readonly DependencyProperty PlaceHolderTextProperty = DependencyProperty.Register("PlaceHolderText"
            , typeof(string), typeof(PlaceHolderTextBox), new PropertyMetadata(null, OnPlaceHolderTextChange));

        public string PlaceHolderText
        {
            get { return (string)GetValue(PlaceHolderTextProperty); }
            set { SetValue(PlaceHolderTextProperty, value); }
        }

        public Brush PlaceHolder
        {
            get { return (Brush)GetValue(PlaceHolderProperty); }
            set { SetValue(PlaceHolderProperty, value); }
        }

        private static void OnPlaceHolderTextChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var current = d as PlaceHolderTextBox;
            if (current == null) return;
            // A null new value gives the TextBlock null text. The brush is still built and
            // assigned.
            var brush = new VisualBrush(new TextBlock
            {
                Text = e.NewValue?.ToString(),
                Foreground = new SolidColorBrush { Color = Colors.Gray },
                FontSize = current.FontSize,
                ClipToBounds = true
            })
            {
                // Stretch None keeps the text at its natural size. By default it is anchored at
                // the left and centred vertically.
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Center,
                Stretch = Stretch.None
            };

            // Only a wrapping box, which is typically a multi-line field, moves the placeholder to
            // the top or bottom to match its content alignment; any other combination keeps it
            // centred.
            if (current.TextWrapping == TextWrapping.Wrap)
            {
                if (current.VerticalContentAlignment == VerticalAlignment.Top)
                {
                    brush.AlignmentY = AlignmentY.Top;
                }
                else if (current.VerticalContentAlignment == VerticalAlignment.Bottom)
                {
                    brush.AlignmentY = AlignmentY.Bottom;
                }
            }

            current.PlaceHolder = brush;
        }
    }
}
