/*
 * Gives ShadowBase its own default style key and fills OnUpdateCornerRadius. Each of the four
 * corners grows by a quarter of its two adjoining parent thicknesses. For example, a radius of 10
 * with all thicknesses at 4 gives 12. Only the two top values are clamped at zero.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Controls.CustomControls
{
    public class TangentShadow : ShadowBase
    {
        static TangentShadow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TangentShadow),
                                                  new FrameworkPropertyMetadata(typeof(TangentShadow)));
        }
        protected override void OnUpdateCornerRadius()
        {
            base.OnUpdateCornerRadius();
            var reducedTopLeft = ParentBorderCornerRadius.TopLeft + (ParentBorderThickness.Top + ParentBorderThickness.Left) / 4;
            var reducedTopRight = ParentBorderCornerRadius.TopRight + (ParentBorderThickness.Top + ParentBorderThickness.Right) / 4;
            var reducedBottomLeft = ParentBorderCornerRadius.BottomLeft + (ParentBorderThickness.Bottom + ParentBorderThickness.Left) / 4;
            var reducedBottomRight = ParentBorderCornerRadius.BottomRight + (ParentBorderThickness.Bottom + ParentBorderThickness.Right) / 4;

            if (reducedTopLeft < 0)
            {
                reducedTopLeft = 0;
            }
            if (reducedTopRight < 0)
            {
                reducedTopRight = 0;
            }
            // CornerRadius takes its arguments in the order top-left, top-right, bottom-right,
            // bottom-left.
            Border.CornerRadius = new CornerRadius(reducedTopLeft, reducedTopRight,
                                                                                   reducedBottomRight, reducedBottomLeft);
        }
    }
}
