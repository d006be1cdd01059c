/*
 * Turns off touch panning on a ScrollViewer and switches an AlsarenScrollableScrollViewer to
 * ScrollType.Layout, then puts both back later. The first values seen are stored in attached
 * properties on each viewer. Break records the viewers and overrides their settings. Reset
 * restores the stored values and forgets the viewers, so Reset before any Break does nothing.
 */
using Alsaren.Infrastructure.Enums;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Alsaren.Presentation.Controls.Commons
{
    /// <summary>
    /// 利用Panning Actions破坏VinnoScrollableScrollViewer的手势滑动
    /// 当Panning Actions开始响应后，根本不会触发ScrollViewer的ScrollChanged，也不会Push来的Pop出去，就不会出现界面卡住的现象
    /// </summary>
    public class ScrollViewerScrollableBreaker
    {
        /// <summary>
        /// Both attached properties are registered with ScrollViewer as owner and default to null,
        /// meaning no value has been saved yet.
        /// </summary>
        public static readonly DependencyProperty OriginalPanningModeProperty =
            DependencyProperty.RegisterAttached("OriginalPanningMode", typeof(PanningMode?), typeof(ScrollViewer), new PropertyMetadata(null));

        public static readonly DependencyProperty OriginalScrollTypeProperty =
            DependencyProperty.RegisterAttached("OriginalScrollType", typeof(ScrollType?), typeof(ScrollViewer), new PropertyMetadata(null));

        public static ScrollType? GetOriginalScrollType(DependencyObject obj)
        {
            return (ScrollType?)obj.GetValue(OriginalScrollTypeProperty);
        }

        public static void SetOriginalScrollType(DependencyObject obj, ScrollType? value)
        {
            obj.SetValue(OriginalScrollTypeProperty, value);
        }

        public static PanningMode? GetOriginalPanningMode(DependencyObject obj)
        {
            return (PanningMode?)obj.GetValue(OriginalPanningModeProperty);
        }

        public static void SetOriginalPanningMode(DependencyObject obj, PanningMode? value)
        {
            obj.SetValue(OriginalPanningModeProperty, value);
        }

        private ScrollViewer _scrollViewer;
        private AlsarenScrollableScrollViewer _scrollableScrollViewer;

        public void Break(ScrollViewer scrollViewer, AlsarenScrollableScrollViewer scrollableScrollViewer)
        {
            _scrollViewer = scrollViewer;
            _scrollableScrollViewer = scrollableScrollViewer;

            // Either argument may be null; only the non-null viewer is changed.
            if (_scrollViewer != null)
            {
                // The mode is saved only when none is stored yet, so a second Break does not
                // overwrite the saved value with None.
                if (GetOriginalPanningMode(_scrollViewer) == null)
                {
                    SetOriginalPanningMode(_scrollViewer, _scrollViewer.PanningMode);
                }
                _scrollViewer.PanningMode = PanningMode.None;
            }

            if (_scrollableScrollViewer != null)
            {
                if (GetOriginalScrollType(_scrollableScrollViewer) == null)
                {
                    SetOriginalScrollType(_scrollableScrollViewer, _scrollableScrollViewer.ScrollType);
                }
                _scrollableScrollViewer.ScrollType = ScrollType.Layout;
            }
        }

        public void Reset()
        {
            if (_scrollViewer != null)
            {
                var originalPanningMode = GetOriginalPanningMode(_scrollViewer);
                if (originalPanningMode != null)
                {
                    _scrollViewer.PanningMode = originalPanningMode.Value;
                }
                // The saved attached value stays on the viewer after Reset, so a later Break keeps
                // the first saved mode instead of reading the current one.
                _scrollViewer = null;
            }

            if (_scrollableScrollViewer != null)
            {
                var originalScrollType = GetOriginalScrollType(_scrollableScrollViewer);
                if (originalScrollType != null)
                {
                    _scrollableScrollViewer.ScrollType = originalScrollType.Value;
                }
                _scrollableScrollViewer = null;
            }
        }
    }
}
