/*
 * A canvas that registers itself as the Element of a CarotidAreaViewModel data context and
 * switches between a hand cursor and no cursor. The view model link is set each time a non-null
 * data context arrives, and again each time ShowSystemCursor turns false. Turning the property
 * back to true only restores the hand cursor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels;

namespace vCloud.Windows.Views.Display.CarotidDisplay
{
    public class MeasureCanvas : Canvas
    {
        public static readonly DependencyProperty ShowSystemCursorProperty =
            DependencyProperty.Register("ShowSystemCursor", typeof(bool), typeof(MeasureCanvas),
                new FrameworkPropertyMetadata(true, OnShowSystemCursorChanged));

        public bool ShowSystemCursor
        {
            get { return (bool) GetValue(ShowSystemCursorProperty); }
            set { SetValue(ShowSystemCursorProperty, value); }
        }

        public MeasureCanvas()
        {
            // An alpha of 1 makes the background nearly invisible but still non-null, so WPF
            // hit-tests the empty areas and the canvas receives mouse input across its whole
            // surface.
            Background = new SolidColorBrush(Color.FromArgb(1, 255, 255, 255));
            Cursor = Cursors.Hand;
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null)
            {
                SetElement();
            }
        }

        private static void OnShowSystemCursorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as MeasureCanvas;
            if (panel == null)
            {
                return;
            }
            // The true branch returns before SetElement, so re-linking the view model happens only
            // when the cursor is hidden.
            if ((bool) e.NewValue)
            {
                panel.Cursor = Cursors.Hand;
                return;
            }
            panel.Cursor = Cursors.None;
            panel.SetElement();
        }

        private void SetElement()
        {
            // A data context of any other type is ignored and no Element is set.
            var carotidAreaViewModel = DataContext as CarotidAreaViewModel;
            if (carotidAreaViewModel != null)
            {
                carotidAreaViewModel.Element = this;
            }
        }
    }
}
