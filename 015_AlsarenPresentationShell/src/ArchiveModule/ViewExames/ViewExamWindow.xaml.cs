/*
 * Code-behind for the exam viewing window. It binds a view model to the active archive panel of an
 * ArchiveWindowHost, and turns selection in the clip image list into a request to the clipboard
 * service to display that image. Unselecting only clears the image's IsSelected flag, and only in
 * multiple selection mode. Selecting and reselecting both go through one shared method, whatever
 * the selection mode.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ArchiveModule.View.ViewExames;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Modules.ClipboardModule.Models;
using Primitives = Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.ArchiveModule.ViewExames
{
    /// <summary>
    /// Interaction logic for ViewExamWindow.xaml
    /// </summary>
    public partial class ViewExamWindow : FunctionWindow, IWindow
    {
        public ViewExamWindow()
        {
            InitializeComponent();

            SetSlideRoot(root);

            // Registered with handledEventsToo so the handlers run even when the event was already
            // marked handled.
            ClipImagesListBox.AddHandler(ListBoxItem.UnselectedEvent, new RoutedEventHandler(OnClipImagesListBoxItemUnselected), true);
            ClipImagesListBox.AddHandler(ListBoxItem.SelectedEvent, new RoutedEventHandler(OnClipImagesListBoxItemSelected), true);
            ClipImagesListBox.AddHandler(Primitives.AlsarenListBoxItem.ReselectedEvent, new RoutedEventHandler(OnClipImagesListBoxItemReselected), true);
        }

        private void OnClipImagesListBoxItemUnselected(object sender, RoutedEventArgs e)
        {
            if (ClipImagesListBox.SelectionMode == SelectionMode.Multiple)
            {
                var item = e.OriginalSource as FrameworkElement;
                var image = item.DataContext as ViewModeImage;
                if (image != null)
                {
                    image.IsSelected = false;
                }
            }
        }

        private void OnClipImagesListBoxItemReselected(object sender, RoutedEventArgs e)
        {
            SelectClipImage(e, true);
        }

        private void OnClipImagesListBoxItemSelected(object sender, RoutedEventArgs e)
        {
            SelectClipImage(e, false);
        }

        /// <summary>
        /// A plain selection displays the image only if it is not already flagged IsSelected, while
        /// a reselection always displays it; so with IsSelected true, Selected does nothing and
        /// Reselected still shows the image.
        /// </summary>
        private void SelectClipImage(RoutedEventArgs e, bool reselect)
        {
            var vm = DataContext as ViewExamWindowViewModel;
            var item = e.OriginalSource as FrameworkElement;
            var image = item.DataContext as ViewModeImage;
            if (vm != null && image != null && (!image.IsSelected || reselect))
            {
                var service = ServiceManager.Instance.GetService<IClipboardService>();
                // The display call runs inside a disposable AuditTrial scope labelled with the
                // image's text form.
                using (new AuditTrial("Select image {0} on ViewExam", image.Image.ToString()))
                {
                    service.DisplayClipImage(image.Image);
                }
            }

        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);

            var host = dataContext as ArchiveWindowHost;

            // A data context that is not an ArchiveWindowHost leaves the view model untouched.
            if (host != null)
            {
                var vm = DataContext as ViewExamWindowViewModel;
                // An existing view model is updated in place with the host's active panel instead
                // of being replaced.
                if (vm != null)
                {
                    vm.Update(host.ActiveArchivePanel);
                }
                else
                {
                    var viewmodel = new ViewExamWindowViewModel(host.ActiveArchivePanel);
                    DataContext = viewmodel;
                }
            }
        }
    }
}
