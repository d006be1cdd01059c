/*
 * Gives ShadowBase its own default style key and fills OnUpdateCornerRadius. Each top corner of
 * the templated border becomes the parent radius minus a quarter of its two adjoining thicknesses,
 * clamped at zero, and the bottom corners stay square. For example, TopRight 6 with Top 8 and
 * Right 8 gives 6 - 4 = 2.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Controls.CustomControls
{
    public class RoundedRectangleShadow : ShadowBase
    {
        static RoundedRectangleShadow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RoundedRectangleShadow),
                                                  new FrameworkPropertyMetadata(typeof(RoundedRectangleShadow)));
        }

        protected override void OnUpdateCornerRadius()
        {
            base.OnUpdateCornerRadius();
            var reducedTop = (ParentBorderThickness.Top + ParentBorderThickness.Left)/4;
            var reducedTopRight = (ParentBorderThickness.Top + ParentBorderThickness.Right)/4;
            var cornerRadiusTopLeft = ParentBorderCornerRadius.TopLeft - reducedTop;
            var cornerRadiusTopRight = ParentBorderCornerRadius.TopRight - reducedTopRight;
            if (cornerRadiusTopLeft < 0)
            {
                cornerRadiusTopLeft = 0;
            }
            if (cornerRadiusTopRight < 0)
            {
                cornerRadiusTopRight = 0;
            }
            // Border is the PART_Border found by ShadowBase.OnApplyTemplate, which calls this
            // method only after the lookup.
            Border.CornerRadius = new CornerRadius(cornerRadiusTopLeft, cornerRadiusTopRight, 0, 0);
        }
    }
}
