/*
 * Mirrors a RayFeature's Angle into a notifying Angle property while the view model is active. It
 * hooks the feature's AngleChanged event on activation and unhooks it on deactivation.
 */
using System;
using Alsaren.Modules.MeasureModule.Primitives;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class RayViewModel : MeasureAdornerVMBase<RayFeature>
    {
        private int _angle;

        #region Properties
        /// <summary>
        /// 角度
        /// </summary>
        public int Angle
        {
            get { return _angle; }
            set
            {
                // Notifies only on a real change, so the sync on activation raises nothing when
                // the feature's angle equals the stored one, such as 0 the first time.
                if (_angle != value)
                {
                    _angle = value;
                    RaisePropertyChanged(() => Angle);
                }
            }
        }

        #endregion

        #region Constructors

        public RayViewModel(RayFeature adorner)
            : base(adorner)
        {

        }
        #endregion

        #region Methods
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (Adorner != null)
            {
                if (IsActive)
                {
                    Adorner.AngleChanged += OnAngleChanged;
                    // Pulls the current angle at once instead of waiting for the next AngleChanged
                    // event.
                    OnAngleChanged(null, null);
                }
                else
                {
                    Adorner.AngleChanged -= OnAngleChanged;
                }
            }
        }

        private void OnAngleChanged(object sender, EventArgs args)
        {
            if (Adorner != null)
            {
                Angle = Adorner.Angle;
            }
        }
        #endregion
    }
}
