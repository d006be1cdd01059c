/*
 * Displays drag data through a data template as an adorner floating over the adorned element. A
 * single ContentPresenter is its only visual child and is measured to its own desired size.
 * SetPosition stores an offset that GetDesiredTransform appends after the base transform. Attach
 * adds it to the layer at most once, and Detach removes it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Modules.CommentModule.View
{
    /// <summary>
    ///     拖动的适配器
    /// </summary>
    public class DraggedAdorner : Adorner
    {
        private readonly ContentPresenter _contentPresenter;
        private double _left;
        private double _top;
        private readonly AdornerLayer _adornerLayer;

        protected override int VisualChildrenCount
        {
            // The ContentPresenter is the only child; GetVisualChild returns it for any index.
            get { return 1; }
        }

        public DraggedAdorner(object dragDropData, DataTemplate dragDropTemplate, UIElement adornedElement, AdornerLayer adornerLayer)
            : base(adornedElement)
        {
            _adornerLayer = adornerLayer;
            _contentPresenter = new ContentPresenter()
            {
                Content = dragDropData,
                ContentTemplate = dragDropTemplate
            };
        }

        //位置
        public void SetPosition(double left, double top)
        {
            _left = left;

            // Shifts up by the measured height so the content's bottom edge sits at the given
            // point. Example: top 300 and height 40 give 260. Before the first measure the height
            // is 0.
            _top = top - this.DesiredSize.Height;

            var adoners = _adornerLayer.GetAdorners(AdornedElement);
            // The layer is only asked to update while this adorner is attached to it.
            if (adoners != null && _adornerLayer != null && adoners.Contains(this))
            {
                _adornerLayer.Update(AdornedElement);
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _contentPresenter.Measure(constraint);
            return _contentPresenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return _contentPresenter;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = base.GetDesiredTransform(transform);

            var transformGroup = new GeneralTransformGroup();
            if (result != null)
            {
                transformGroup.Children.Add(result);
            }

            // The translation is added last, so it is applied after whatever transform the base
            // adorner returns.
            transformGroup.Children.Add(new TranslateTransform(_left, _top));
            return transformGroup;
        }

        public void Attach()
        {
            var adorners = _adornerLayer.GetAdorners(AdornedElement);
            // Prevents adding the same adorner twice when Attach is called repeatedly.
            if (adorners == null || !adorners.Contains(this))
            {
                _adornerLayer.Add(this);
            }
        }

        public void Detach()
        {
            _adornerLayer.Remove(this);
        }
    }
}
