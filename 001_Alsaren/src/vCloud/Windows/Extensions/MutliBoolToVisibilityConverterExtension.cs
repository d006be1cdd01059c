/*
 * Supplies one static multi-value converter that decides a training control's Visibility from two
 * bools, with the converter parameter naming the rule to apply. Every rule reads values[0] and
 * values[1] as bool. Any failure is logged and gives Collapsed, as does an unknown parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    public class MutliBoolToVisibilityConverterExtension : MarkupExtension
    {
        private static MutliBoolToVisibilityConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new MutliBoolToVisibilityConverter());
        }

        private class MutliBoolToVisibilityConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                try
                {
                    var keyType = parameter?.ToString();
                    // The play button is collapsed only when values[0] is true and values[1] is
                    // false; the buy button below is its exact inverse.
                    if (keyType == "TrainingPlayButton")
                    {
                        var hasPurchaged = (bool)(values[0]);
                        var isTrainingCasePlay = (bool)(values[1]);
                        return (hasPurchaged && !isTrainingCasePlay) ? Visibility.Collapsed : Visibility.Visible;
                    }
                    else if (keyType == "TrainingBuyButton")
                    {
                        var hasPurchaged = (bool)(values[0]);
                        var isTrainingCasePlay = (bool)(values[1]);
                        return (hasPurchaged && !isTrainingCasePlay) ? Visibility.Visible : Visibility.Collapsed;
                    }
                    else if (keyType == "TrainingNoSpeaking")
                    {
                        // TrainingNoSpeaking and TrainingPreviewView share one rule: the control
                        // is visible only when values[0] is true and values[1] is false.
                        var hasHighRightsToTraining = (bool)values[0];
                        var isTrainingCasePlay = (bool)values[1];
                        return (hasHighRightsToTraining && !isTrainingCasePlay) ? Visibility.Visible : Visibility.Collapsed;
                    }
                    else if (keyType == "TrainingPreviewView")
                    {
                        var hasHighRightsToTraining = (bool)values[0];
                        var isTrainingCasePlay = (bool)values[1];
                        return (hasHighRightsToTraining && !isTrainingCasePlay) ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
                catch (Exception ex)
                {
                    // Null or non-bool entries fail the unboxing casts, and too few entries fail
                    // the indexing. The exception is logged together with the parameter, and the
                    // result falls back to Collapsed.
                    Logger.WriteLineError($"MutliBoolToVisibilityConverter error:{parameter}, {ex}");
                }
                // This is also reached, without logging, for a null or unrecognised parameter.
                return Visibility.Collapsed;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
