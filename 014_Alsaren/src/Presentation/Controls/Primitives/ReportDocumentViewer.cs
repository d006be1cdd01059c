/*
 * A DocumentViewer that, each time its document changes, can fit the view to a set number of pages
 * across.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class ReportDocumentViewer : DocumentViewer
    {
        public static readonly DependencyProperty AutoFitToTwoPagesCountProperty  = DependencyProperty.Register(
            "AutoFitToTwoPagesCount", typeof (int), typeof (ReportDocumentViewer),
            new FrameworkPropertyMetadata(0));

        public int AutoFitToTwoPagesCount
        {
            get { return (int) GetValue(AutoFitToTwoPagesCountProperty); }
            set { SetValue(AutoFitToTwoPagesCountProperty,value);}
        }

        protected override void OnDocumentChanged()
        {
            base.OnDocumentChanged();
            // Only counts from 1 to 32 trigger the fit, e.g. 2 puts two pages side by side; the
            // default 0 or an out-of-range value leaves the base viewer's layout.
            if (AutoFitToTwoPagesCount > 0 && AutoFitToTwoPagesCount <= 32)
            {
                FitToMaxPagesAcross(AutoFitToTwoPagesCount);
            }
        }
    }
}
