/*
 * Mirrors a LocationFeature's MeasureDepthOnMove flag into IsMeasureDepthOnMove while the view
 * model is active. It subscribes to the feature's change event on activation and detaches on
 * deactivation.
 */
using System;
using Alsaren.Modules.MeasureModule.Primitives;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class LocationViewModel : MeasureAdornerVMBase<LocationFeature>
    {
        #region Properties
        public bool IsMeasureDepthOnMove { get; set; }
        #endregion

        #region Constructors

        public LocationViewModel(LocationFeature adorner)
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
                    Adorner.IsMeasureDepthOnMoveChanged += OnIsMeasureDepthOnMoveChanged;
                    // Copies the current value at once, since subscribing alone copies nothing;
                    // the handler ignores its null sender and args.
                    OnIsMeasureDepthOnMoveChanged(null, null);
                }
                else
                {
                    Adorner.IsMeasureDepthOnMoveChanged -= OnIsMeasureDepthOnMoveChanged;
                }
            }
        }

        private void OnIsMeasureDepthOnMoveChanged(object sender, EventArgs args)
        {
            // IsMeasureDepthOnMove is an auto-property, so the notification is raised here
            // explicitly, even when the value is unchanged.
            IsMeasureDepthOnMove = Adorner.MeasureDepthOnMove;
            RaisePropertyChanged(()=>IsMeasureDepthOnMove);
        }
        #endregion
    }
}
