/*
 * Binds a straight-line feature, choosing its calliper from the measure type on every update and
 * reporting whether the line is being edited. The base already raises ActivePointIndex when the
 * active point changes. This class adds its own handler on the same event to raise InEditing, and
 * attaches and removes it with the active state.
 */
using System;
using System.Windows;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class StraightLineViewModel : MeasureAdornerVMBase<StraightLineFeature>
    {
        private bool _isTissueDistance;
        public StraightLineViewModel(StraightLineFeature adorner)
            : base(adorner)
        { }
        public bool IsTissueDistance
        {
            get { return _isTissueDistance; }
            private set
            {
                if (_isTissueDistance != value)
                {
                    _isTissueDistance = value;
                    RaisePropertyChanged(() => IsTissueDistance);
                }
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // The starting calliper comes from the measure type: VerticalDistance gives HoriIBeam,
            // TimeSpan gives IBeam and any other type gives the shared setting. ParseCalliper then
            // combines it with the line's CustomizeCalliper, so a customised calliper can replace
            // that choice.
            if (GetAdorner() is StraightLineFeature line)
            {
                if (line.BaseType == MeasureTypes.VerticalDistance)
                {
                    this.Calliper = Callipers.HoriIBeam;
                }
                else if (line.BaseType == MeasureTypes.TimeSpan)
                {
                    this.Calliper = Callipers.IBeam;
                }
                else
                {
                    this.Calliper = MeasureSettingVM.Instance.Calliper;
                }

                this.Calliper = Callipers.ParseCalliper(line.CustomizeCalliper, this.Calliper);
            }
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                //Add an EventHandler to the stretching event of the ruler
                Adorner.ActivePointChanged += AdornerOnActivePointChanged;
            }
            else
            {
                //Remove the EventHandler for the stretching event of the ruler
                Adorner.ActivePointChanged -= AdornerOnActivePointChanged;
            }
        }

        private void AdornerOnActivePointChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => InEditing);
        }

        public bool InEditing
        {
            get
            {
                // Only the plain StraightLine shape can report editing; it is true when
                // ActivePointIndex is anything but -1.
                if (this.Adorner.ShapeType == StraightLineShapeEnum.StraightLine)
                {
                    var result = ActivePointIndex != -1;
                    return result;
                }

                return false;
            }
        }
    }
}
