/*
 * Extends TextBox so that focus, caret position and selection can be driven through bindings.
 * IsTextBoxFocused focuses the box when it turns true, and BindableSelectionStart and
 * BindableSelectionLength mirror SelectionStart and SelectionLength in both directions. A shared
 * _changeFromUi flag stops an update that came from the UI from being written back into the text
 * box. Each text change pushes the Text binding to its source at once, without waiting for the
 * binding's own update trigger.
 */
namespace vCloud.Windows.Views.Term
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// TermSelectorTextBox.
    /// </summary>
    public class TermSelectorTextBox : TextBox
    {
        /// <summary>
        /// Identifies the <see cref="IsTextBoxFocused" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsTextBoxFocusedProperty = DependencyProperty.RegisterAttached("IsTextBoxFocused", typeof(bool), typeof(TermSelectorTextBox), new UIPropertyMetadata(false, OnIsFocusedChanged));

        /// <summary>
        /// Identifies the <see cref="BindableSelectionLength" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty BindableSelectionLengthProperty = DependencyProperty.Register("BindableSelectionLength", typeof(int), typeof(TermSelectorTextBox), new PropertyMetadata(0, OnBindableSelectionLengthChanged));

        /// <summary>
        /// Identifies the <see cref="BindableSelectionStart" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty BindableSelectionStartProperty = DependencyProperty.Register("BindableSelectionStart", typeof(int), typeof(TermSelectorTextBox), new PropertyMetadata(0, OnOnBindableSelectionStartChanged));

        /// <summary>
        /// Set just before the selection handler writes a bindable property. The matching change
        /// callback clears it and skips writing the value back to the text box.
        /// </summary>
        private bool _changeFromUi;

        /// <summary>
        /// Gets or sets a value indicating whether IsTextBoxFocused.
        /// </summary>
        public bool IsTextBoxFocused
        {
            get { return (bool)this.GetValue(IsTextBoxFocusedProperty); }
            set { this.SetValue(IsTextBoxFocusedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the BindableSelectionStart.
        /// </summary>
        public int BindableSelectionStart
        {
            get { return (int)this.GetValue(BindableSelectionStartProperty); }
            set { this.SetValue(BindableSelectionStartProperty, value); }
        }

        /// <summary>
        /// Gets or sets the BindableSelectionLength.
        /// </summary>
        public int BindableSelectionLength
        {
            get { return (int)this.GetValue(BindableSelectionLengthProperty); }
            set { this.SetValue(BindableSelectionLengthProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TermSelectorTextBox" /> class.
        /// TermSelectorTextBox.
        /// </summary>
        public TermSelectorTextBox()
        {
            this.SelectionChanged += this.OnSelectionChanged;
            this.TextChanged += this.OnTextChanged;
        }

        private static void OnIsFocusedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is TermSelectorTextBox ctrl)
            {
                var newValue = (bool)e.NewValue;
                var oldValue = (bool)e.OldValue;

                // Acts only on a change from false to true while the box is unfocused. Setting
                // false never removes focus, and a value that is already true must go false first
                // before it can refocus.
                if (newValue && !oldValue && !ctrl.IsFocused)
                {
                    ctrl.Focus();
                }
            }
        }

        private static void OnOnBindableSelectionStartChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (dependencyObject is TermSelectorTextBox favoriteTextBox)
            {
                // A UI-sourced change only resets the flag. A change from the binding moves the
                // caret; for example, a bound value of 5 sets SelectionStart to 5.
                if (!favoriteTextBox._changeFromUi)
                {
                    int newValue = (int)args.NewValue;
                    favoriteTextBox.SelectionStart = newValue;
                }
                else
                {
                    favoriteTextBox._changeFromUi = false;
                }
            }
        }

        private static void OnBindableSelectionLengthChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (dependencyObject is TermSelectorTextBox favoriteTextBox)
            {
                // Same handshake as the start callback. Because the flag is a single bool, each UI
                // write must be followed by exactly one callback that consumes it.
                if (!favoriteTextBox._changeFromUi)
                {
                    int newValue = (int)args.NewValue;
                    favoriteTextBox.SelectionLength = newValue;
                }
                else
                {
                    favoriteTextBox._changeFromUi = false;
                }
            }
        }

        private void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            // Each property is written only when it differs. An equal value raises no change
            // callback, so the flag is set only when a callback will reset it.
            if (this.BindableSelectionStart != this.SelectionStart)
            {
                this._changeFromUi = true;
                this.BindableSelectionStart = this.SelectionStart;
            }

            if (this.BindableSelectionLength != this.SelectionLength)
            {
                this._changeFromUi = true;
                this.BindableSelectionLength = this.SelectionLength;
            }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Pushes Text to the source on every change. With no Text binding the expression is
            // null and nothing happens.
            this.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }
    }
}
