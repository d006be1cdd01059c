using System;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.DataTypes;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Models.FourDMode
{
    // Written from their callers (the 4D pages, the 4D modes container, the clipboard): the tissue 3D/4D
    // function a visual lists under "Tissue4DFunction", its render ROI function and its magic cut history. State holders: each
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

        /// <summary>
        /// The magic cut's history on the render: what can be undone, redone or reset.
        /// </summary>
        public MagicCutStatus MagicCutStatus { get; } = new MagicCutStatus();

        /// <summary>
        /// Tells the magic cut page the history again (it refreshes its Undo/Redo/Reset keys).
        /// </summary>
        public void UpdateMagicCutStatus()
        {
            MagicCutStatus.OnStatusChanged();
        }

        /// <summary>
        /// Undoes the last cut, or every cut back to the uncut volume when all is true.
        /// </summary>
        public void UndoMagicCutOperation(bool all)
        {
            MagicCutStatus.Undo(all);
        }

        public void RedoMagicCutOperation()
        {
            MagicCutStatus.Redo();
        }

        /// <summary>
        /// The point in the visual's own coordinates (not relative to the area's corner).
        /// </summary>
        public DPoint GetMousePointInVisual(PointInfo point)
        {
            return point.LogicPoint;
        }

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
    /// The magic cut history: cuts done (Undo takes them back) and cuts undone (Redo applies them again); each
    /// change raises StatusChanged. No code of the sources applies a cut (the render engine does): it starts empty.
    /// </summary>
    public class MagicCutStatus
    {
        public event EventHandler StatusChanged;

        public int Done { get; private set; }

        public int Undone { get; private set; }

        public bool CanUndo { get { return Done > 0; } }

        public bool CanRedo { get { return Undone > 0; } }

        public bool CanReset { get { return Done > 0; } }

        internal void Undo(bool all)
        {
            int count = all ? Done : Math.Min(1, Done);
            Done -= count;
            Undone += count;
            OnStatusChanged();
        }

        internal void Redo()
        {
            if (Undone > 0)
            {
                Undone--;
                Done++;
            }
            OnStatusChanged();
        }

        internal void OnStatusChanged()
        {
            StatusChanged?.Invoke(this, EventArgs.Empty);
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
