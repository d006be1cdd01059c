/*
 * Builds registry-setting descriptions from XML elements. Each constructor copies named child
 * elements into the properties it inherits from PrinterRegistryBase, and sets IsParsedFailed when
 * any required child is missing. PrinterRegistry also carries a value, which becomes a byte array
 * for binary values. PrinterPaperSizeRegistry instead carries a file path and whether the spooler
 * should be restarted.
 */
using System.Xml;

namespace Alsaren.Services.StorageVolumeService
{
    public class PrinterRegistry : PrinterRegistryBase
    {
        public object Value { get; set; }

        public PrinterRegistry(XmlElement xmlElement)
        {
            // A null element returns at once, leaving every property, IsParsedFailed included, at
            // its initial value.
            if (xmlElement == null) return;

            XmlElement registryKeyNameElement = xmlElement["RegistryKeyName"];
            XmlElement subKeyNameElement = xmlElement["SubKeyName"];
            XmlElement valueElement = xmlElement["Value"];
            XmlElement valueTypeElement = xmlElement["ValueType"];

            if (registryKeyNameElement != null
                && subKeyNameElement != null
                && valueElement != null
                && valueTypeElement != null)
            {
                RegistryKeyName = registryKeyNameElement.InnerText;
                SubKeyName = subKeyNameElement.InnerText;
                // The raw text is stored first because ParseValue reads Value, and ValueType must
                // already be set on the next line for that call to take the binary branch.
                Value = valueElement.InnerText;
                ValueType = ConvertStringToEnum(valueTypeElement.InnerText);
                Value = ParseValue();
                IsParsedFailed = false;
            }
            else
                IsParsedFailed = true;
        }

        /// <summary>
        /// Binary values are comma-separated hex bytes with spaces, tabs and line breaks ignored:
        /// "01, 0a,\n ff" becomes "01,0a,ff" and then bytes 0x01, 0x0A, 0xFF. Every other kind
        /// keeps the text unchanged. An item that is empty, not hex or above 0xFF throws out of the
        /// constructor.
        /// </summary>
        private object ParseValue()
        {
            if (ValueType == Microsoft.Win32.RegistryValueKind.Binary)
            {
                string str = Value.ToString();
                str = str.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty).Replace(" ", "");
                str = str.Trim();
                string[] strs = str.Split(',');
                System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
                foreach (var item in strs)
                {
                    int b = System.Convert.ToInt32(item, 16);
                    bytes.Add(System.Convert.ToByte(b));
                }

                return bytes.ToArray();
            }

            return Value;
        }
    }

    public class PrinterPaperSizeRegistry:PrinterRegistryBase
    {
        public string FilePath { get; private set; }

        /// <summary>
        /// 指示是否在完成操作之后重新启动假脱机程序
        /// 删除【PaperSize】默认纸张规格的时候需要重新启动假脱机程序。
        /// </summary>
        public bool RestartSpooler { get; private set; }

        public PrinterPaperSizeRegistry(XmlElement xmlElement)
        {
            XmlElement nameElement = xmlElement["Name"];
            XmlElement filePathElement = xmlElement["FilePath"];
            XmlElement valueTypeElement = xmlElement["ValueType"];
            XmlElement subKeyElement = xmlElement["SubKey"];
            // RestartSpooler is read before the required children are checked, so it is set even
            // when parsing fails.
            ParseRestartSpooler(xmlElement);
            if (nameElement != null
                && filePathElement != null
                && valueTypeElement != null
                && subKeyElement != null)
            {
                RegistryKeyName = nameElement.InnerText;
                FilePath = filePathElement.InnerText;
                ValueType = ConvertStringToEnum(valueTypeElement.InnerText);
                SubKeyName = subKeyElement.InnerText;
                IsParsedFailed = false;
            }
            else
                IsParsedFailed = true;
        }

        /// <summary>
        /// A missing element, or text that bool.TryParse rejects, leaves RestartSpooler false.
        /// </summary>
        private void ParseRestartSpooler(XmlElement xmlElement)
        {
            XmlElement spoolerElment = xmlElement["RestartSpooler"];
            if (spoolerElment == null)
            {
                RestartSpooler = false;
            }
            else
            {
                bool b;
                bool.TryParse(spoolerElment.InnerText, out b);
                RestartSpooler = b;
            }
        }
    }
}
