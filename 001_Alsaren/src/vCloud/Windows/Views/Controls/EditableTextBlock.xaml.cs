/*
 * Text box control whose Value dependency property pushes its text into MyTextBox, with Enter
 * moving focus out of the box. The property callback copies a new Value into the box only when the
 * text differs, and the key handler moves focus upward on Return and marks the key handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// EditableTextBlock.xaml 的交互逻辑
    /// </summary>
    public partial class EditableTextBlock : UserControl
    {
        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(EditableTextBlock),
            new PropertyMetadata(string.Empty, OnValuePropertyChanged));

        /// <summary>
        /// Comparing first avoids rewriting the box when it already shows the new value.
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editableTextBlock = d as EditableTextBlock;
            if(editableTextBlock != null)
            {
                var newValue = (string)e.NewValue;
                if(editableTextBlock.MyTextBox.Text != newValue)
                {
                    editableTextBlock.MyTextBox.Text = newValue;
                }
            }
        }

        public EditableTextBlock()
        {
            InitializeComponent();
            MyTextBox.KeyDown += OnTextBoxKeyDown;
        }

        /// <summary>
        /// Only Return is intercepted; every other key reaches the text box unchanged.
        /// </summary>
        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                MyTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                e.Handled = true;
            }
        }
    }
}
