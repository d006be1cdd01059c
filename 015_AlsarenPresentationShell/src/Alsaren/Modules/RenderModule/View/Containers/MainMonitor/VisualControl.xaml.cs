/*
 * Builds the main monitor's visual control by registering three value converters as resources
 * before its XAML loads, then exposing AreasContainer as the visual areas container. The
 * converters turn an offset into horizontal margins, a clip rectangle into margins, and patient
 * data into a translated name and ID line. The touch panel reuses the last two.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.Modes;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.RenderModule.View.Containers.Common;

namespace Alsaren.Modules.RenderModule.View.Containers.MainMonitor
{
    /// <summary>
    /// Interaction logic for VisualControl.xaml
    /// </summary>
    public partial class VisualControl
    {
        /// <summary>
        /// Parses the value's text as a double and uses its absolute value plus 2.5 for the left
        /// and right margins. For example, -3 gives Thickness(5.5, 0, 5.5, 0), and text that does
        /// not parse gives a zero thickness.
        /// </summary>
        private class OffsetToMarginConverter : IValueConverter
        {
            #region IValueConverter Members

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                double val;
                if (Double.TryParse(value.ToString(), out val))
                {
                    val = Math.Abs(val) + 2.5;
                    return new Thickness(val, 0, val, 0);
                }
                else
                    return new Thickness(0, 0, 0, 0);
            }

            /// <summary>
            /// Only one-way conversion is supported.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion
        }
        
        /// <summary>
        /// Internal so the touch panel control can reuse it.
        /// </summary>
        internal class PatientToDescConverter : IValueConverter
        {
            #region IValueConverter Members

            public object Convert(object value, Type targetType, object parameter, 
                                  System.Globalization.CultureInfo culture)
            {
                // Produces "Name:<full name>  ID:<patient id>" with translated labels. Any value
                // that is not a PatientInfo returns UnsetValue, so the binding falls back to its
                // fallback or default value.
                var info = value as PatientInfo;
                if (info != null)
                {
                    var txt = string.Format("{0}:{1}  {2}:{3}", 
                                            TranslateHelper.Translate("Name"),
                                            info.FullName,
                                            TranslateHelper.Translate("ID"),
                                            info.PatientId
                        );
                    return txt;
                }
                else
                {
                    return DependencyProperty.UnsetValue;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion
        }

        internal class ClipToMarginConverter : IValueConverter
        {
            #region IValueConverter Members

            /// <summary>
            /// Uses the rectangle's Left plus 12 for the left and right margins, with a fixed
            /// bottom of 12. For example, Left 8 gives Thickness(20, 0, 20, 12).
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                double val = 12;
                try
                {
                    val = ((Rect)value).Left + 12;
                }
                catch (Exception e)
                {
                    // A value that is not a Rect is logged, and the margin falls back to 12 on
                    // each side.
                    Logger.WriteLineError("ClipToMarginConverter failed: {0}.", e);
                }
                return new Thickness(val, 0, val, 12);
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion
        }
        
        public VisualControl()
        {
            // The converters are added before InitializeComponent so resource lookups made while
            // the XAML loads can find them.
            Resources["OffsetToMarginConverter"] = new OffsetToMarginConverter();
            Resources["PatientToDescConverter"] = new PatientToDescConverter();
            Resources["ClipToMarginConverter"] = new ClipToMarginConverter();

            InitializeComponent();
            // Assigned after InitializeComponent because AreasContainer exists only once the XAML
            // has loaded.
            VisualAreasContainer = AreasContainer;
        }
    }
}
