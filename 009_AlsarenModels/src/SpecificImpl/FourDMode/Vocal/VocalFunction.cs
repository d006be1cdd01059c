// Written for the build: declared nowhere in the sources. The VOCAL (volume calculation) workflow of a 4D mode,
// from its callers (the 4D pages' VocalView/CancelVocal keys, the VOCAL page's Done/Next/Previous/ReEdit/Redo/Clear
// keys): Vocaling takes the mode into its Vocal state and starts defining the contour, Normal leaves it back to the
// state it came from; the contour is traced slice by slice (Layers slices) in Region, and Done shows the results.
using System;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.FourDMode;

namespace Alsaren.Models.SpecificImpl.FourDMode.Vocal
{
    public class VocalFunction
    {
        private readonly Tissue4DModeBase _mode;
        private VocalStatus _current = VocalStatus.None;
        private BaseState _stateBeforeVocal;

        public VocalFunction(Tissue4DModeBase mode)
        {
            _mode = mode;
            Region = new VocalRegion();
            Results = new VocalResults();
            Layers = 6;
        }

        public event EventHandler StateChanged;

        public VocalStatus Current
        {
            get { return _current; }
            private set
            {
                if (_current == value) return;
                _current = value;
                var handler = StateChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The contour traced on the slice being edited.
        /// </summary>
        public VocalRegion Region { get; private set; }

        public VocalResults Results { get; private set; }

        /// <summary>
        /// How many slices the contour is traced on (no parameter of the sources carries it: 6, one each 30°).
        /// </summary>
        public int Layers { get; set; }

        public int CurrentSlice { get; private set; }

        public bool IsLastSlice()
        {
            return CurrentSlice >= Layers - 1;
        }

        public void EditNext()
        {
            if (IsLastSlice()) return;
            CurrentSlice++;
            Region.Clear();
        }

        public void EditPrevious()
        {
            if (CurrentSlice == 0) return;
            CurrentSlice--;
            Region.Clear();
        }

        public void GoToNext(VocalStatus next)
        {
            switch (next)
            {
                case VocalStatus.Vocaling:
                    if (_mode.FourDState != ThreeDModeStates.Vocal)
                    {
                        _stateBeforeVocal = _mode.FourDState;
                        _mode.FourDState = ThreeDModeStates.Vocal;
                    }
                    Restart();
                    break;
                case VocalStatus.Normal:
                    Region.Clear();
                    Results.IsVisible = false;
                    Current = VocalStatus.None;
                    if (_mode.FourDState == ThreeDModeStates.Vocal)
                    {
                        _mode.FourDState = _stateBeforeVocal ?? ThreeDModeStates.Render3D;
                    }
                    break;
                case VocalStatus.Define:
                case VocalStatus.ReDo:
                    Restart();
                    break;
                case VocalStatus.Edit:
                case VocalStatus.ReEdit:
                    Results.IsVisible = false;
                    Region.EnableDrawCurve = true;
                    Current = VocalStatus.Edit;
                    break;
                case VocalStatus.Done:
                    Region.EnableDrawCurve = false;
                    Results.IsVisible = true;
                    Current = VocalStatus.Done;
                    break;
            }
        }

        private void Restart()
        {
            CurrentSlice = 0;
            Region.Clear();
            Results.IsVisible = false;
            Region.EnableDrawCurve = true;
            Current = VocalStatus.Define;
        }
    }
}
