/*
 * Evaluates an arithmetic expression, given as the converter parameter, against one or more bound
 * values. It uses a small recursive-descent parser: Sum handles + and -, Product handles * and /,
 * and Factor handles unary minus, brackets, variables and numbers, so multiplication binds tighter
 * than addition. Each Convert call builds a fresh Expression holding the text, the values and a
 * read position that the three methods advance in turn.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Alsaren.Controls.Extensions
{
    /// <summary>
    /// Evaluates the arithmetic expression given as parameter (e.g. "x*y", "(x-4)/2") over the
    /// bound values: x is the first, y the second, z the third. Numbers, + - * / and brackets;
    /// the result is a double.
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class MathConverterExtension : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        public static MathConverterExtension Converter { get; private set; }

        static MathConverterExtension()
        {
            Converter = new MathConverterExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The single-value form passes the value as x only, so a y or z in its expression
            // indexes past the array and throws.
            return Convert(new[] { value }, targetType, parameter, culture);
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Spaces are removed first so the parser never has to skip them. Formatting with the
            // invariant culture turns a null parameter into empty text, which then fails in
            // double.Parse.
            var expression = new Expression(string.Format(CultureInfo.InvariantCulture, "{0}", parameter).Replace(" ", string.Empty), values);
            var result = expression.Sum();
            // Sum stops at the first character it cannot use, such as the stray ')' in "x)+1"
            // (position 1 of 4). Any leftover text therefore means the expression was not fully
            // read.
            if (expression.Position != expression.Text.Length)
            {
                throw new FormatException(string.Format("Unexpected '{0}' in '{1}'", expression.Text[expression.Position], expression.Text));
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private class Expression
        {
            private readonly object[] _values;

            public Expression(string text, object[] values)
            {
                Text = text;
                _values = values;
            }

            public string Text { get; private set; }
            public int Position { get; private set; }

            private char Current
            {
                // '\0' marks the end of the text, so the parsing loops stop there without their
                // own bounds checks.
                get { return Position < Text.Length ? Text[Position] : '\0'; }
            }

            public double Sum()
            {
                var result = Product();
                while (Current == '+' || Current == '-')
                {
                    // The operator is consumed before the right operand is read, and terms fold
                    // left to right: "8-2-1" gives 5, not 7.
                    result = Text[Position++] == '+' ? result + Product() : result - Product();
                }
                return result;
            }

            private double Product()
            {
                var result = Factor();
                while (Current == '*' || Current == '/')
                {
                    // The same left-to-right folding applies here, so "8/2/2" gives 2.
                    result = Text[Position++] == '*' ? result * Factor() : result / Factor();
                }
                return result;
            }

            private double Factor()
            {
                var c = Current;
                if (c == '-')
                {
                    Position++;
                    // Unary minus recurses into Factor alone, so "--x" is x and "-x*2" is (-x)*2.
                    return -Factor();
                }
                if (c == '(')
                {
                    Position++;
                    var result = Sum();
                    if (Current != ')')
                    {
                        throw new FormatException(string.Format("Missing ')' in '{0}'", Text));
                    }
                    Position++;
                    return result;
                }
                // Variables match case-insensitively: x or X is values[0], y is values[1] and z is
                // values[2]. Each is converted with the invariant culture, so a null bound value
                // gives 0.
                var index = "xyz".IndexOf(char.ToLowerInvariant(c));
                if (index >= 0)
                {
                    Position++;
                    return System.Convert.ToDouble(_values[index], CultureInfo.InvariantCulture);
                }
                var start = Position;
                // A number is any run of digits and dots. If there is none, such as after an
                // unknown letter or a leading '*', the substring is empty and double.Parse throws.
                while (char.IsDigit(Current) || Current == '.')
                {
                    Position++;
                }
                return double.Parse(Text.Substring(start, Position - start), CultureInfo.InvariantCulture);
            }
        }
    }
}
