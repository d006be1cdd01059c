/*
 * Adapts the measure service for the display. The hooks for live-visual unfreezing, freezing,
 * showing the measure window and closing measurement are overridden with empty bodies. Loading the
 * measure application works from the scan image's active visual. RdMeasureModeTypes maps an IMode
 * to the mode-type string that this loading compares against the application's current mode.
 */
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.Applications;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Services
{

    public class LorvizoMeasureService : MeasureServiceImpl
    {
        protected override void SubscribeLiveVisualUnFreezing()
        {
        }

        /// <summary>
        /// Does nothing without an active visual that has a probe. The probe name is passed on only
        /// for a reserved or null application; for the others it is cleared first. After the
        /// working application is updated, the first working mode whose mapped type equals the
        /// current mode's type is made active. With no match, every mode is left unchanged.
        /// </summary>
        protected override void LoadMeasureApplication()
        {
            var currentVisual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.ActiveVisual;

            if (currentVisual != null && currentVisual.Probe != null)
            {
                var probeName = currentVisual.Probe.Name;
                var application = currentVisual.Probe.Application;
                if (application != null && !application.IsReserved)
                {
                    probeName = string.Empty;
                }
                var currentApplication = LoadApplicationMeta(application, probeName);
                UpdateWorkingApplication(currentApplication);

                if (currentVisual != null)
                {
                    var currentMode = currentVisual.WorkingModes.FirstOrDefault(x => x.ToMeasureModeType() == currentApplication.CurrentMode.ModeType);
                    if (currentMode != null)
                    {
                        currentMode.Active = true;
                    }
                }
            }
        }

        protected override void FreezeLiveVisual()
        {
        }

        protected override void ShowMeasureWindow()
        {
        }

        protected override void CloseMeasureWhenNotAllowMeasure()
        {
        }
    }

    internal static class RdMeasureModeTypes
    {
        public const string Undefined = "Undefined";

        public const string Tissue = "Tissue";

        public const string Flow = "Flow";

        public const string Doppler = "Doppler";

        public const string TissueTM = "TissueTM";

        public const string Tissue3D = "Tissue3D";

        public const string EI = "EI";

        /// <summary>
        /// Throws ArgumentNullException on null. The checks run in order, so a 3D mode that is also
        /// EI gives Tissue3D. IFlowM modes give null, and every other mode gives its ModeType's
        /// ToString().
        /// </summary>
        internal static string ToMeasureModeType(this IMode mode)
        {
            if (mode == null)
            {
                throw new System.ArgumentNullException("mode");
            }

            if (mode is IThreeD || mode.Meta.Is3D)
            {
                return Tissue3D;
            }

            if (mode is IEI)
            {
                return EI;
            }

            if (mode is IFlowM)
            {
                return null;
            }

            return mode.ModeType.ToString();
        }


    }
}
