/*
 * An annotation shape with an arrow; the base class supplies the feature, the adorner region and
 * the finished flag.
 */
using Alsaren.Modules.CommentModule;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes
{
    public class AnnotationIconViewModel : AnnotationShapeBaseViewModel
    {
        private Arrow _arrow;

        public Arrow Arrow
        {
            get => _arrow;
            set
            {
                // Announces Arrow only when a different value is assigned.
                if (_arrow != value)
                {
                    _arrow = value;
                    OnPropertyChanged(nameof(Arrow));
                }
            }
        }

        public AnnotationIconViewModel(Arrow arrow, CarotidAnnotationFeature textFeature) : base(textFeature)
        {
            Arrow = arrow;
        }
    }
}
