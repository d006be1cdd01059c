using System;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl.Modes;

namespace Alsaren.Modules.MAM
{
    /// <summary>
    /// Written from its callers (the touch panel's M page and its sample line switch): the multi-angle M mode,
    /// an M mode whose sample lines its MAM function draws. Its state is the function's; the active sample
    /// line is chosen here and a change raises ActiveSampleLineIndexChanged.
    /// </summary>
    public class MAMMode : MMode, IMultiAngleM
    {
        private int _activeSampleLineIndex;

        public MAMMode(string name, IVisual visual, IModeMeta meta, IMamFunction function)
            : base(name, visual, meta)
        {
            Function = function;
        }

        public event EventHandler ActiveSampleLineIndexChanged;

        public IMamFunction Function { get; private set; }

        public bool CanTurnOnMAM
        {
            get { return Function != null && Function.CanTurnOnMam; }
        }

        public bool MAMOn
        {
            get { return Function != null && Function.MamOn; }
        }

        public bool MultiLineSupports
        {
            get { return Function != null && Function.MultiLineSupports; }
        }

        public int ActiveSampleLineIndex
        {
            get { return _activeSampleLineIndex; }
            set
            {
                if (_activeSampleLineIndex == value) return;
                _activeSampleLineIndex = value;
                if (Function != null)
                {
                    Function.ActiveSampleLineIndex = value;
                }
                var handler = ActiveSampleLineIndexChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A MAM with no content keeps the sample line it had; nothing is persisted for it here.
        /// </summary>
        public void LoadFromPersistForEmptyMam()
        {
        }
    }
}
