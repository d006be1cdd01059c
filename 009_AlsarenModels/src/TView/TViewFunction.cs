using System;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.TView
{
    /// <summary>
    /// Written from its callers (the touch panel's TView switches, PW steer and image angle): the trapezoid
    /// view (TView) of a visual, on or off for the tissue and for the flow image; a change raises
    /// TViewStateChanged with the mode type it concerns. A visual lists it under the name "TViewFunction".
    /// </summary>
    public class TViewFunction : FunctionBase, ITViewFunction
    {
        private bool _tissueTViewOn;
        private bool _flowTViewOn;

        public TViewFunction(IVisual visual)
        {
            Name = FunctionIds.TViewFunction;
            Visual = visual;
        }

        public event EventHandler<TViewStateChangeEventArgs> TViewStateChanged;

        public IVisual Visual { get; private set; }

        public bool TissueTViewOn
        {
            get { return _tissueTViewOn; }
            set
            {
                if (_tissueTViewOn == value) return;
                _tissueTViewOn = value;
                OnTViewStateChanged(ModeTypeEnum.Tissue);
            }
        }

        public bool FlowTViewOn
        {
            get { return _flowTViewOn; }
            set
            {
                if (_flowTViewOn == value) return;
                _flowTViewOn = value;
                OnTViewStateChanged(ModeTypeEnum.Flow);
            }
        }

        private void OnTViewStateChanged(ModeTypeEnum modeType)
        {
            var handler = TViewStateChanged;
            if (handler != null) handler(this, new TViewStateChangeEventArgs(modeType));
            OnStateChanged();
        }
    }
}

namespace Alsaren.Models.TView
{
    /// <summary>
    /// The TView state of one mode (tissue or flow) changed.
    /// </summary>
    public class TViewStateChangeEventArgs : EventArgs
    {
        public TViewStateChangeEventArgs(Alsaren.Models.Base.Modes.ModeTypeEnum modeType)
        {
            ModeType = modeType;
        }

        public Alsaren.Models.Base.Modes.ModeTypeEnum ModeType { get; private set; }
    }
}
