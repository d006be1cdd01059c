/*
 * Shows a nullable integer in a text box with up and down buttons, clamped to optional MaxValue
 * and MinValue bounds. Every change goes through the Value setter. It clamps the value, stores the
 * private field, rewrites the text box without raising TextChanged again, and pushes the result
 * into ValueProperty, whose callback feeds bound values back into the same setter. Typed text that
 * parses as an integer becomes Value, and text that does not parse is replaced by the current
 * value.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// NumericUpDown.xaml 的交互逻辑
    /// </summary>
    public partial class NumericUpDown : UserControl
    {
        private int? _value;
        private int? _maxValue;
        private int? _minValue;
        /// <summary>
        /// Mirrors _value for bindings. The CLR getter reads _value, not GetValue.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(int?), typeof(NumericUpDown), new PropertyMetadata(null, OnValueChanged));
        public int? Value
        {
            get
            {
                return _value;
            }

            set
            {
                // An equal value returns early. This also ends the round trip in which SetValue
                // fires OnValueChanged, which calls this setter again with the value just stored.
                if (_value != value)
                {
                    // With Max 10 and Min 0, 15 becomes 10, -3 becomes 0, and null becomes 0,
                    // because a set minimum also replaces null. With no minimum, null stays null.
                    if (value != null && MaxValue != null && value > MaxValue)
                    {
                        value = MaxValue;
                    }

                    if (MinValue != null && (value == null || value < MinValue))
                    {
                        value = MinValue;
                    }

                    _value = value;

                    var textValue = _value == null ? string.Empty : _value.Value.ToString();

                    if (ValueText.Text != textValue)
                    {
                        ChangeTextValue(textValue);
                        ValueText.SelectionStart = ValueText.Text.Length;
                    }

                    // Runs after clamping, so a bound source receives the clamped value rather
                    // than the one it wrote.
                    SetValue(ValueProperty, _value);
                }
            }
        }

        public int? MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                if (_maxValue != value)
                {
                    _maxValue = value;
                    // Lowering the maximum pulls a larger existing value down through the Value
                    // setter. Raising it leaves Value unchanged.
                    if (_maxValue != null && Value != null && Value > _maxValue)
                    {
                        Value = _maxValue;

                    }
                }
            }
        }
        public int? MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                if (_minValue != value)
                {
                    _minValue = value;
                    // Setting a minimum also fills a null Value with that minimum.
                    if (_minValue != null && (Value == null || Value < _minValue))
                    {
                        Value = _minValue;
                    }
                }
            }
        }
        public int Step { get; set; }
        public NumericUpDown()
        {
            InitializeComponent();

            // Set after InitializeComponent, so each button click moves Value by 1 unless a caller
            // changes Step.
            Step = 1;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is NumericUpDown numericUpDown)
            {
                numericUpDown.Value = e.NewValue as int?;
            }
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // A null Value starts from Step, so with Step 1 the first click gives 1. The result is
            // still clamped by the setter.
            Value = Value.HasValue ? Value + Step : Step;
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            Value = Value.HasValue ? Value - Step : Step;
        }

        private void ValueText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the box sets null. A set MinValue turns that back into the minimum and
            // rewrites the text at once.
            if (string.IsNullOrEmpty(ValueText.Text))
            {
                Value = null;
                return;
            }
            // For example, typing "12" with Max 10 stores 10, and the text is rewritten to "10".
            if (int.TryParse(ValueText.Text, out int textValue))
            {
                Value = textValue;
                return;
            }

            // Text that does not parse, such as "1a" or a lone "-", reverts to the stored value's
            // text.
            var textValueString = _value == null ? string.Empty : _value.Value.ToString();
            if (ValueText.Text != textValueString)
            {
                ChangeTextValue(textValueString);
            }
        }

        private void ChangeTextValue(string text)
        {
            if (ValueText.Text != text)
            {
                // The handler is detached so that writing Text does not re-enter
                // ValueText_TextChanged and run Value again.
                ValueText.TextChanged -= ValueText_TextChanged;
                ValueText.Text = text;
                ValueText.SelectionStart = ValueText.Text.Length;
                ValueText.TextChanged += ValueText_TextChanged;
            }
        }
    }
}
