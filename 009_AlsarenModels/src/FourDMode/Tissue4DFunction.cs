using System;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.FourDMode
{
    // Written from their callers (the 4D pages, the 4D modes container, the clipboard): the tissue 3D/4D
    // function a visual lists under "Tissue4DFunction", and its render ROI function. State holders: each
    // change raises its event; no volume is rendered here.

    /// <summary>
    /// Whether the 3D panel is shown and the trackball drives the volume; gives the render ROI function.
    /// Each change of Show3DPanel raises StateChanged.
    /// </summary>
    public class Tissue4DFunction : FunctionBase, ITissue4DFunction
    {
        public Tissue4DFunction(IVisual visual)
        {
            Name = FunctionIds.Tissue4DFunction;
            Visual = visual;
            RenderRoiFunction = new Tissue3DRenderRoiFunction();
        }

        public IVisual Visual { get; private set; }

        private bool _show3DPanel;

        public bool Show3DPanel
        {
            get { return _show3DPanel; }
            set
            {
                if (_show3DPanel == value) return;
                _show3DPanel = value;
                OnStateChanged();
            }
        }

        public bool EnableTrackballOperation { get; set; }

        public Tissue3DRenderRoiFunction RenderRoiFunction { get; private set; }

        IRenderRoiFunction ITissue4DFunction.RenderRoiFunction
        {
            get { return RenderRoiFunction; }
        }

        /// <summary>
        /// No pre-3D ROI tool is in the sources: none is active.
        /// </summary>
        public IPre3DRoiFunction GetActivePre3DRoiFunction()
        {
            return null;
        }
    }

    /// <summary>
    /// The render ROI's interaction state (RenderRoiStateChanged on each change) and the HQ light switch.
    /// </summary>
    public class Tissue3DRenderRoiFunction : IRenderRoiFunction
    {
        public event EventHandler RenderRoiStateChanged;

        private RenderRoiStates _renderRoiState;

        public RenderRoiStates RenderRoiState
        {
            get { return _renderRoiState; }
            set
            {
                if (_renderRoiState == value) return;
                _renderRoiState = value;
                var handler = RenderRoiStateChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        public bool HQLightOn { get; set; }
    }
}
