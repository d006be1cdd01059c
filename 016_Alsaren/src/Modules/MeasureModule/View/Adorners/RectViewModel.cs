/*
 * Binds a rectangle feature whose visibility is tied to the feature's ShowRootFeature flag.
 */
using System.Windows;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Primitives;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class RectViewModel : MeasureAdornerVMBase<RectFeature>
    {
        public RectViewModel(RectFeature adorner)
            : base(adorner)
        {
            this.IsVisible = adorner.ShowRootFeature;
        }

        protected override bool OnIsVisibleChanging(bool isVisible)
        {
            // A request to show succeeds only when the base allows it and ShowRootFeature is true;
            // a request to hide is left to the base alone.
            if (isVisible)
                return base.OnIsVisibleChanging(isVisible) && Adorner.ShowRootFeature;

            return base.OnIsVisibleChanging(isVisible);
        }
    }
}
