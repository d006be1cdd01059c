/*
 * A placeholder process manager that answers every IProcessManager query with fixed defaults
 * without consulting anything. Parameter lookups return null, the string and double configuration
 * reads return an empty string or zero, and the list read returns the caller's default. The
 * window, probe-app string and viewport calls throw NotSupportedException. Activation and the
 * IProbe overload do nothing, and each transaction is a disposable with no effect, so callers can
 * still wrap work in a using block.
 */
using System;
using System.Collections.Generic;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.Infrastructure.Interfaces;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals
{
    public class LorvizoProcessManager : IProcessManager
    {

        public object Display { get; private set; }
        public object Id { get; private set; }
        public int ActiveCounter { get; private set; }
        public LayoutSections LayoutSection { get; private set; }

        public string ProcessUnitSection { get; set; }
        public bool ReadCineLoop { get; set; }
        public bool IsActive { get; private set; }
        public double ScanStartTime { get; set; }
        public int RecordHandle { get; set; }

        public LorvizoProcessManager()
        {
            // Display and Id start as an empty string and a boxed 0 rather than null.
            Display = String.Empty;
            Id = 0;
            LayoutSection = null;
            ProcessUnitSection = String.Empty;
            RecordHandle = 0;
        }

        /// <summary>
        /// Activation is ignored, so IsActive stays false and ActiveCounter stays 0.
        /// </summary>
        public void Activate(bool active) 
        {
        }
        public IDisposable CreateTransaction() => new DicomProcessManagerTransaction();

        public object GetParameter(int handle, RecordParams name) => null;

        public object ComputeParameter(RecordParams name, object placememt = null) => null;

        public void SetWindow(IntRect region) => throw new NotSupportedException();

        public string GetConfigValue(string section, string sectionSuffix, string paramName, string def) => String.Empty;

        public double GetConfigValue(string section, string sectionSuffix, string paramName, double def) => 0.0;

        /// <summary>
        /// Unlike the other configuration overloads, this one hands back the supplied default.
        /// </summary>
        public IList<double> GetConfigValue(string section, string paramName, IList<double> def) => def;

        public void SetProbeApp(string probeApp) => throw new NotSupportedException();

        public IntRect GetViewPort(string processUnitName) => throw new NotSupportedException();

        /// <summary>
        /// This property is never assigned in this class, so it stays null.
        /// </summary>
        public ICineController CineController { get; private set; }

        public void SetProbeApp(IProbe probe)
        {
        }

        /// <summary>
        /// Dispose is empty, so ending a transaction commits or rolls back nothing.
        /// </summary>
        public class DicomProcessManagerTransaction : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
