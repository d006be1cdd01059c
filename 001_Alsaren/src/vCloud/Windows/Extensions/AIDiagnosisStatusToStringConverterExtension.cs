/*
 * Produces localized text for an AI diagnosis status by passing a fixed key to
 * TranslateHelper.Translate. The parameter "ToolTip" selects a detailed wording that separates
 * benign from malignant. Any other parameter gives a coarser wording: no lesion or abnormal. One
 * static instance is shared by all XAML usages through ProvideValue.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;
using vCloud.Windows.Extensions;


namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class AIDiagnosisStatusToStringConverterExtension : MarkupExtension, IValueConverter
    {
        public static AIDiagnosisStatusToStringConverterExtension Converter { get; private set; }

        static AIDiagnosisStatusToStringConverterExtension()
        {
            Converter = new AIDiagnosisStatusToStringConverterExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new AIDiagnosisStatusToStringConverterExtension());
        }



        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and non-status values skip both switches and end at string.Empty.
            if (value != null && value is Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus)
            {
                var input = (Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus)value;
                // Matched case-sensitively against the parameter's ToString text; a null parameter
                // takes the coarse branch.
                if (parameter != null && parameter.ToString() == "ToolTip")
                {
                    switch (input)
                    {
                        case Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.NOFOCUSLESION:
                            return TranslateHelper.Translate("NoObviousLesion");
                        case Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.BENIGN:
                            return TranslateHelper.Translate("BenignLesion");
                        case Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.MALIGNANT:
                        case Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.INVASIVE:
                            // Malignant and invasive share one key, so the tool tip does not tell
                            // them apart.
                            return TranslateHelper.Translate("MalignantLesion");
                    }
                }
                else
                {
                    switch (input)
                    {
                        case Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.NOFOCUSLESION:
                            return TranslateHelper.Translate("NoObviousLesion");
                        case Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.BENIGN:
                        // Here benign is grouped with malignant and invasive under
                        // "AbnormalLesion", and only no lesion gets its own text.
                        case Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.MALIGNANT:
                        case Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.INVASIVE:
                            return TranslateHelper.Translate("AbnormalLesion");
                    }
                }               
            }
            // Also reached by any status value that neither switch lists, since the switches have
            // no default case.
            return string.Empty;
        }

        /// <summary>
        /// Throws, so only one-way bindings may use this converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
