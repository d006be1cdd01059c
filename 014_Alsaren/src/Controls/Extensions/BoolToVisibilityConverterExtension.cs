/*
 * Converts a bound bool to a Visibility and back for XAML bindings. The behaviour comes from a
 * BoolToVisibilityEnums flags value passed as the converter parameter. Every use of the markup
 * extension returns the one shared instance made in the static constructor, so the converter holds
 * no per-binding state and reads everything from its arguments.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Alsaren.Controls.Extensions
{
    /// <summary>
    /// Flags for BoolToVisibilityConverterExtension: Revert flips the value, Invisible hides with
    /// Hidden instead of Collapsed.
    /// </summary>
    [Flags]
    public enum BoolToVisibilityEnums
    {
        NormalVisible = 0,
        Revert = 1,
        Invisible = 2,
        /// <summary>
        /// InverseAndCollapsed has Revert's value 1, so it flips the bool and still collapses
        /// rather than hides.
        /// </summary>
        InverseAndCollapsed = Revert,
        // the name the client's player buttons (001) give the default
        Visible = NormalVisible
    }

    /// <summary>
    /// 布尔值转换为Visibility: true shows, false collapses (or hides, with Invisible).
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BoolToVisibilityConverterExtension : MarkupExtension, IValueConverter
    {
        public static BoolToVisibilityConverterExtension Converter { get; private set; }

        static BoolToVisibilityConverterExtension()
        {
            Converter = new BoolToVisibilityConverterExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A parameter that is not this enum, such as a plain string written in XAML, falls
            // back to NormalVisible.
            var flags = parameter is BoolToVisibilityEnums ? (BoolToVisibilityEnums)parameter : BoolToVisibilityEnums.NormalVisible;
            // Null or any value that is not a bool counts as false, so it collapses unless Revert
            // is set.
            var flag = value is bool && (bool)value;
            if ((flags & BoolToVisibilityEnums.Revert) != 0)
            {
                flag = !flag;
            }
            // Example: Revert|Invisible (3) with true flips to false and gives Hidden; with false
            // it flips to true and gives Visible.
            return flag ? Visibility.Visible : ((flags & BoolToVisibilityEnums.Invisible) != 0 ? Visibility.Hidden : Visibility.Collapsed);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var flags = parameter is BoolToVisibilityEnums ? (BoolToVisibilityEnums)parameter : BoolToVisibilityEnums.NormalVisible;
            var visible = value is Visibility && (Visibility)value == Visibility.Visible;
            // Hidden and Collapsed both read back as false, and the Invisible flag plays no part
            // on the way back.
            return (flags & BoolToVisibilityEnums.Revert) != 0 ? !visible : visible;
        }
    }
}
