/*
 * Abstracts a scroll viewer: the scroll type and bar visibility can be set, the current offsets
 * are read-only, and the viewer moves only through the two ScrollTo methods.
 */
using System.Windows.Controls;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Controls.Interfaces
{
    public interface IScrollViewer
    {
        ScrollType ScrollType { get; set; }

        ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }

        ScrollBarVisibility VerticalScrollBarVisibility { get; set; }

        double HorizontalOffset { get; }

        double VerticalOffset { get; }

        void ScrollToHorizontalOffset(double offset);

        void ScrollToVerticalOffset(double offset);
    }
}
