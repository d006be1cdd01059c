/*
 * Reads the processor name through WMI, from one shared instance that Instance creates on first
 * call and then reuses.
 */
using System.Management;

namespace vCloud.Windows.Helpers
{
    public class ComputerHelper
    {
        private static ComputerHelper _instance;

        public static ComputerHelper Instance()
        {
            if (_instance == null)
            {
                _instance = new ComputerHelper();
            }
            return _instance;
        }

        /// <summary>
        /// Returns the Name of the first Win32_Processor instance that has a non-empty one, or an
        /// empty string when none has.
        /// </summary>
        public string GetCPUName()
        {
            var processorClass = new ManagementClass("Win32_Processor");
            foreach (ManagementObject processor in processorClass.GetInstances())
            {
                foreach (PropertyData property in processor.Properties)
                {
                    if (processor[property.Name] != null && processor[property.Name].ToString() != "" && property.Name == "Name")
                    {
                        return processor[property.Name].ToString();
                    }
                }
            }
            return "";
        }
    }
}
