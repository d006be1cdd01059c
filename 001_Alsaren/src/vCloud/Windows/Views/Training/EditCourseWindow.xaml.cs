/*
 * Code-behind for a modal window that edits a course through a UsCoursePageViewModel, aliased here
 * as EditCoursePageViewModel. The image button lets the user pick one PNG or JPEG within a size
 * limit of 2, as checked by FileHelper, and stores its path as the poster. Submit only checks that
 * the duration text is an integer and reports the outcome through SubmitResult. Both handlers do
 * nothing when ViewModel is not of that type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using EditCoursePageViewModel = Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels.UsCoursePageViewModel;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// Interaction logic for EditCourseWindow.xaml
    /// </summary>
    public partial class EditCourseWindow : ModalWindow
    {
        public EditCourseWindow()
            : base()
        {
            InitializeComponent();
            // Registers the header as the caption element of the ModalWindow base.
            this.CaptionElements = new FrameworkElement[]
            {
                this.Header,
            };
        }

        private void OnClickBrowseImage(object sender, RoutedEventArgs e)
        {
            var vm = this.ViewModel as EditCoursePageViewModel;
            if (vm != null)
            {
                // The filter uses the "label|patterns" form, with a translated label and three
                // image extensions.
                var dialog = new OpenFileDialog()
                {
                    Filter = TranslateHelper.Translate("ImageMessage") + "|*.png;*.jpg;*.jpeg",
                    Multiselect = false
                };

                // When the user cancels, the poster stays unchanged.
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // The same limit of 2 is formatted into the translated warning, so the check and
                // the message stay in step.
                if (FileHelper.HasExceededMaxFileSize(dialog.FileName, 2))
                {
                    var mangaer = AppManager.Instance.GetManager<IUIManager>();
                    mangaer?.ShowHintMessage(string.Format(TranslateHelper.Translate("ExceededMaxImageSize"), 2));
                    return;
                }

                vm.Poster = dialog.FileName;
            }
        }

        private void OnClickSubmit(object sender, RoutedEventArgs e)
        {
            var vm = this.ViewModel as EditCoursePageViewModel;
            if (vm != null)
            {
                // The parsed number is not kept; only whether the text parses decides the result.
                // For example, "90" gives Success, while "1.5" or empty text gives
                // ErrorWhenIsNotNumber.
                if (!int.TryParse(Duration.Text, out int duration))
                {
                    vm.SubmitResult = CourseResult.ErrorWhenIsNotNumber;
                    return;
                }

                vm.SubmitResult = CourseResult.Success;
            }
        }
    }
}
