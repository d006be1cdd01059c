/*
 * Turns an AI diagnosis record into the relative path of a status icon for a WPF binding. It picks
 * the image set by organ, then the icon within that set by diagnosis status. One shared instance
 * serves every XAML use.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class AIDiagStatusToIconConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Created once by the static constructor, and ProvideValue returns this same object to
        /// every XAML usage. The ?? fallback there only builds a new one if this is null.
        /// </summary>
        public static AIDiagStatusToIconConverter Converter { get; private set; }

        static AIDiagStatusToIconConverter()
        {
            Converter = new AIDiagStatusToIconConverter();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new AIDiagStatusToIconConverter());
        }



        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var diagnosisResult = value as Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AIDiagnosisRecordInfo;
                // Thyroid records use the AI icon set, and liver and fatty-liver records use the
                // abdomen set below. Any other organ falls through to the empty string.
                if (diagnosisResult.Organ == Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumOrgans.THYROID)
                {
                    // Compares by the enum's declared order, so every status declared after BENIGN
                    // gets the warning icon. Statuses declared before BENIGN, other than
                    // NOFOCUSLESION, match no branch and end at the empty string.
                    if (diagnosisResult.Status > Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.BENIGN)
                    {
                        return "../../Resources/Images/AIWarn.png";
                    }
                    else if (diagnosisResult.Status == Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.NOFOCUSLESION)
                    {
                        return "../../Resources/Images/AINormal.png";
                    }
                    else if (diagnosisResult.Status == Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.BENIGN)
                    {
                        return "../../Resources/Images/AIBenign.png";
                    }
                }
                else if (diagnosisResult.Organ == Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumOrgans.LIVER || diagnosisResult.Organ == Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumOrgans.FATTYLIVER)
                {
                    if (diagnosisResult.Status > Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.BENIGN)
                    {
                        return "../../Resources/Images/AbdomenMalignant.png";
                    }
                    else if (diagnosisResult.Status == Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.NOFOCUSLESION)
                    {
                        return "../../Resources/Images/AbdomenNormal.png";
                    }
                    else if (diagnosisResult.Status == Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis.EnumAiDiagnosisStatus.BENIGN)
                    {
                        return "../../Resources/Images/AbdomenBenign.png";
                    }
                }
                
            }
            // Returned for a null value and for any organ and status pair that the branches above
            // do not cover.
            return "";
        }

        /// <summary>
        /// Throws, so only one-way bindings can use this converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
