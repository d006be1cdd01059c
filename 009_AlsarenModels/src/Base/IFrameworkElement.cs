/*
 * Lets model code read a UI element's size, load state and data context without depending on the
 * UI type itself. It also maps points and rectangles between the element, the screen and other
 * elements.
 */
using Alsaren.DataTypes;

namespace Alsaren.Models.Base
{
    public interface IFrameworkElement
    {
        object Control { get; }

        double ActualWidth { get; }

        double ActualHeight { get; }

        bool IsLoaded { get; }

        /// <summary>
        /// 依附于的未被销毁的父对象
        /// </summary>
        bool IsValid { get; }

        object DataContext { get; }

        /// <summary>
        /// PointFromScreen below maps the other way, from screen coordinates back into this
        /// element.
        /// </summary>
        DPoint PointToScreen(DPoint center);

        DPoint PointFromScreen(DPoint point);

        void Focus();

        DPoint TranslatePoint(DPoint regionTopLeft, IFrameworkElement element);

        DRect TransformBoundsToAncestor(DRect rect, IFrameworkElement scanImage);
    }
}
