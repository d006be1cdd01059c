// Written for the build: declared nowhere in the sources. A visual's zoom, listed among its functions under the name
// "ZoomFunction" (the scan image view model asks whether it runs, the measure module and the visual size trigger
// read it as IZoomFunction): it runs from the pre-write zoom on, and a change of its status raises StateChanged.
// No zoom here links two areas: the area asked about is both the slave and the master.
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Zoom
{
    public class ZoomFunction : FunctionBase, IZoomFunction
    {
        private ZoomStatus _zoomStatus;

        public ZoomFunction()
        {
            Name = FunctionIds.ZoomFunction;
        }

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
