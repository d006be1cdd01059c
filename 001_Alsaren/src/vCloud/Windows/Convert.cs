/*
 * Plain structs for INF parsing: INFCONTEXT mirrors the four-field SetupAPI context, and
 * ParseInfContext gathers the manufacturer, driver details, path and signature flag read through
 * it.
 */
using System;
using System.Runtime.ConstrainedExecution;

namespace vCloud.Windows
{
    public struct INFCONTEXT
    {
        public IntPtr Inf;
        public IntPtr CurrentInf;
        public uint Section;
        public uint Line;
    }
    internal struct ParseInfContext
    {
        public string Manufacturer;
        public INFCONTEXT Line;
        public IntPtr InfHandle;
        public string DriverClass;
        public string DriverVersion;
        public string Path;
        public bool HasDigitalSignature;
    }
}
