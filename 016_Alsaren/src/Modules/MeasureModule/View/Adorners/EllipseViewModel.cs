/*
 * Exposes an EllipseFeature's ReEditing flag as InEditing, and listens to the feature's
 * ReEditingChanged event only while the view model is active.
 */
using System;
using Alsaren.Modules.MeasureModule.Primitives;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    /// <summary>
    /// Ellipse ViewModel.
    /// </summary>
    public class EllipseViewModel : MeasureAdornerVMBase<EllipseFeature>
    {
        #region Constructors

        public EllipseViewModel(EllipseFeature adorner)
            : base(adorner)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Subscribes on activation and unsubscribes on deactivation, so an inactive view model
        /// stops receiving the feature's events.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (IsActive)
            {
                Adorner.ReEditingChanged += AdornerOnReEditingChanged;
            }
            else
            {
                Adorner.ReEditingChanged -= AdornerOnReEditingChanged;
            }
        }

        private void AdornerOnReEditingChanged(object sender, EventArgs e)
        {
            // InEditing has no backing field; this notification makes bindings read
            // Adorner.ReEditing again.
            RaisePropertyChanged(() => InEditing);
        }

        #endregion

        public bool InEditing
        {
            get { return Adorner.ReEditing; }
        }
    }
}
