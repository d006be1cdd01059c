/*
 * Maps an AI diagnosis status to one of the predefined WPF brushes. The converter parameter picks
 * one of two colour schemes. ProvideValue returns the static instance, so all XAML usages share
 * it.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;


namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    class AIDiagnosisStatusToBrushConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Set in the static constructor, so ProvideValue can return the same instance every time.
        /// </summary>
        public static AIDiagnosisStatusToBrushConverterExtension Converter { get; private set; }

        static AIDiagnosisStatusToBrushConverterExtension()
        {
            Converter = new AIDiagnosisStatusToBrushConverterExtension();
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new AIDiagnosisStatusToBrushConverterExtension());
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a boxed status enum, including null, falls to the black brush
            // at the end.
            if (value != null && value is Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus)
            {
                var input = (Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus)value;

                // The parameter is compared through its ToString text and is case-sensitive, so
                // only text exactly equal to "Status" picks this scheme. A null parameter takes
                // the other scheme.
                if (parameter != null && parameter.ToString() == "Status")
                {
                    switch (input)
                    {
                        case Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.NOFOCUSLESION:                            
                            // In this scheme only no lesion stays black. Benign, malignant and
                            // invasive all show red, so the colour flags any finding rather than
                            // grading it.
                            return Brushes.Black;
                        case Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.BENIGN:                           
                        case Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.MALIGNANT:
                        case Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.INVASIVE:
                            return Brushes.Red;
                        default:
                            return Brushes.Black;
                    }
                }
                else
                {
                    // Without the "Status" parameter the colour grades the finding instead:
                    // neutral for no lesion, then separate colours for benign and for malignant or
                    // invasive.
                    switch (input)
                    {
                        case Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.NOFOCUSLESION:
                            return Brushes.Gray;
                        case Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.BENIGN:
                            return Brushes.Lime;
                        case Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.MALIGNANT:
                        case Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.INVASIVE:
                            return Brushes.Orange;
                        default:
                            // Any other enum value gets black in both schemes.
                            return Brushes.Black;
                    }
                }
            }
            else
            {
                return Brushes.Black;
            }
        }

        /// <summary>
        /// Throws, so bindings must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
