// Written for the build: declared nowhere in the sources. A visual's zoom, listed among its functions under the name
// "ZoomFunction" (the scan image view model asks whether it runs, the measure module and the visual size trigger
// read it as IZoomFunction): it runs from the pre-write zoom on, and a change of its status raises StateChanged.
// No zoom here links two areas: the area asked about is both the slave and the master.
// The touch panel's zoom page pinches the zoom through ZoomStep (the index into the zoom factors) and follows
// EnabledChanged; nothing here disables the zoom, so it is never raised.
using System;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Zoom
{
    public class ZoomFunction : FunctionBase, IZoomFunction
    {
        private ZoomStatus _zoomStatus;

        private static readonly float[] ZoomFactors = { 1f, 1.2f, 1.4f, 1.6f, 1.8f, 2f, 2.5f, 3f, 3.5f, 4f };

        public ZoomFunction()
        {
            Name = FunctionIds.ZoomFunction;
            ZoomStep = RuntimeParameters.CreateFloatParameter("ZoomStep", ZoomFactors[0], new ArrayMeta("ZoomStep", ZoomFactors));
        }

        public event EventHandler EnabledChanged;

        public FloatParameter ZoomStep { get; private set; }

        public ZoomStatus ZoomStatus
        {
            get { return _zoomStatus; }
            set
            {
                if (_zoomStatus == value) return;
                _zoomStatus = value;
                OnStateChanged();
            }
        }

        public bool Running
        {
            get { return ZoomStatus != ZoomStatus.None; }
        }

        public void GetVisualAreas(IVisualArea currentVisualArea, out IVisualArea slaveArea, out IVisualArea masterArea)
        {
            slaveArea = currentVisualArea;
            masterArea = currentVisualArea;
        }
    }
}
