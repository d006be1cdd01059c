using Alsaren.Modules.PrintModule;

namespace Alsaren.Modules.Dicom.Print
{
    ///<summary>
    ///DicomPrintConfigurationBuilder
    ///</summary>
    public class DicomPrintConfigurationBuilder : PrintConfigurationBuilder
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DicomPrintConfigurationBuilder"/> class.
        /// </summary>
        public DicomPrintConfigurationBuilder()
        {
            // The label presumably marks which saved strings this builder reads.
            Label = "DicomPrintConfiguration";
        }

        public override PrintConfiguration Create(string value)
        {
            // Starts from the defaults, landscape and 8INX10IN, so keys missing from the text keep
            // those values.
            DicomPrintConfiguration configuration = new DicomPrintConfiguration();
            configuration.FromString(value);
            return configuration;
        }
    }
}
