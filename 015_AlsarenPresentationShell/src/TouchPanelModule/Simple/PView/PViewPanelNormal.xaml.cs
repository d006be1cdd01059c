#region Using

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Alsaren.Modules.TouchPanelModule.CommonPanel;

using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using System.Globalization;

#endregion

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.PView
{
    public partial class PViewPanelNormal : ModeSubPanel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PViewPanelNormal"/> class.
        /// </summary>
        public PViewPanelNormal()
        {
            // Switch Visibility For Two Bool Values.
            this.Resources["BoolsToVisibilityConverter"] = new BoolsToVisibilityConverter();
            
            // The converter is added to Resources before this call so it already exists while the
            // XAML loads. StaticResource lookups made during loading would not find a resource
            // added afterwards.
            this.InitializeComponent();

            PanelMode = PanelViewModeEnum.Normal;
        }

        /// <summary>
        /// Multi-binding converter that returns Visible only when exactly two values arrive and
        /// both are true. Every other case, including an error, yields Collapsed.
        /// </summary>
        private class BoolsToVisibilityConverter : IMultiValueConverter
        {
            /// <summary>
            /// Convert the specified values and targetType.
            /// </summary>
            /// <param name="values">The values.</param>
            /// <param name="targetType">The type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="culture">The culture.</param>
            /// <returns>Return Visibility</returns>
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                try
                {
                    // With one value or three, the check is skipped and Collapsed results. For
                    // example, a binding with an extra source hides the element.
                    if (values.Length == 2)
                    {
                        // A non-bool value, such as DependencyProperty.UnsetValue while a binding
                        // is unresolved, or a null, throws on unboxing. The exception is logged
                        // and the result is Collapsed.
                        if ((bool)values[0] && (bool)values[1])
                        {
                            return Visibility.Visible;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("BoolsToVisibilityConverter, ex:{0}.", ex);
                }

                return Visibility.Collapsed;
            }

            /// <summary>
            /// Convert the specified value, targetTypes, parameter and culture.
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetTypes">The target types.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="culture">The culture.</param>
            public object[] ConvertBack(
                object value,
                Type[] targetTypes,
                object parameter,
                CultureInfo culture)
            {
                // Works one way only. A TwoWay multi-binding that uses this converter throws when
                // writing back.
                throw new NotSupportedException();
            }
        }
    }
}
