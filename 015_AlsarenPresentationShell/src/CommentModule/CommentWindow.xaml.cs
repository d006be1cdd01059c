/*
 * Comment window code-behind that sets up or refreshes its view model whenever a data context is
 * supplied. On the first call it creates a CommentWindowViewModel sized from the window. On later
 * calls it keeps that model and scrolls the preset comment list back to its start. Mouse-touch
 * cursor events may be registered from a debug setting in the constructor or from a runtime
 * resource on first model creation.
 */
namespace Alsaren.Presentation.Shell.CommentModule
{
    #region Using

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Alsaren.Infrastructure;
    using Alsaren.Modules.CommentModule.View;
    using Alsaren.Presentation.Controls.Commons;
    using Alsaren.Controls.Gestures;

    #endregion

    /// <summary>
    /// Interaction logic for CommentWindow.xaml
    /// </summary>
    public partial class CommentWindow : FunctionWindow
    {
        public CommentWindow()
        {
            InitializeComponent();
            // The debug flag is compared as the string "1", with "0" as the default, so any other
            // value leaves the cursor events off.
            if (ResourceManager.AppSettings("FactoryDebug", "debugShowCursor", "0") == "1")
                MouseTouchDevice.RegisterEvents(this);
        }
        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);

            // A view model already present means the window is being reused, so only the preset
            // list scroll position is reset.
            CommentWindowViewModel vm = base.DataContext as CommentWindowViewModel;
            if (vm != null)
            {
                TryScrollViewerScrolToHome();
            }
            else
            {
                // The view model gets 74% of the window width and the full height, e.g. a 1000×600
                // window yields a 740×600 size.
                vm = new CommentWindowViewModel(new Size(base.Width * 0.74, base.Height));
                base.DataContext = vm;

                if (ResourceManager.GetRuntimeResource("OpenCursorOnTouch", false))
                {
                    MouseTouchDevice.RegisterEvents(this);
                }
            }
        }

        /// <summary>
        /// Looks up the ScrollViewer by its template part name in the preset comment list; returns
        /// false without scrolling when the template has no such part.
        /// </summary>
        private bool TryScrollViewerScrolToHome()
        {
            var scrollViewer = this.presetComments.commentList.Template.FindName("Content_ScrollViewer", this.presetComments.commentList) as ScrollViewer;
            if (scrollViewer == null)
            {
                return false;
            }
            scrollViewer.ScrollToHome();
            return true;
        }
    }
}
