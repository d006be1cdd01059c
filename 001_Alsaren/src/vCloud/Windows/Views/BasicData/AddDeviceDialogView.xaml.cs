/*
 * Code-behind for a movable modal dialog that adds a device and lets the user pick a cover image.
 * When the DataContext changes, the view takes the view model's translated title and subscribes to
 * its close request. Browse opens a single-file image picker, rejects files over the size limit
 * with a hint, and passes the chosen path to the account manager for preview. Mouse-move handlers
 * on the window and on text boxes share one flag so that dragging the window does not start while
 * the pointer is moving over a text box.
 */
using System.Windows;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.ViewModels;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;

namespace vCloud.Windows.Views.BasicData
{
    /// <summary>
    /// Interaction logic for AddDeviceDialogView.xaml
    /// </summary>
    public partial class AddDeviceDialogView: ModalWindow
    {
        #region Fields
        /// <summary>
        /// Set on each DataContext change and used to subscribe to ClosedRequest.
        /// </summary>
        private AddDeviceDialogViewModel _dataContext;
        private bool _heightChanged;
        /// <summary>
        /// Set by TextBox_MouseMove and cleared by the window's MouseMove handler, so it suppresses
        /// exactly one window drag check.
        /// </summary>
        private bool _isTextBoxMouseMove;

        #endregion
        #region Constructors

        public AddDeviceDialogView() : base(true)
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Runs on every DataContext change, so each new view model also gets ClosedRequest wired
        /// to OnClosedRequest.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _dataContext = ViewModel as AddDeviceDialogViewModel;
            Title = _dataContext?.DialogTitleTranslate;
            _dataContext.ClosedRequest += OnClosedRequest;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Works only when the view model is an AddDeviceDialogViewModel; for any other view model
        /// the button does nothing.
        /// </summary>
        private void OnClickBrowseImage(object sender, RoutedEventArgs e)
        {
            if (ViewModel is AddDeviceDialogViewModel device)
            {
                // The WinForms filter takes the form "label|patterns", so the translated label is
                // shown beside the png, jpg and jpeg patterns, and only one file can be chosen.
                var openFileDialog = new System.Windows.Forms.OpenFileDialog
                {
                    Filter = TranslateHelper.Translate("ImageMessage") + "|*.png;*.jpg;*.jpeg",
                    Multiselect = false
                };

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The same limit value 2 is passed to the size check and formatted into the
                    // hint text. An oversized file is reported and never previewed.
                    if (FileHelper.HasExceededMaxFileSize(openFileDialog.FileName, 2))
                    {
                        AppManager.Instance.GetManager<IUIManager>()?.ShowHintMessage(string.Format(TranslateHelper.Translate("ExceededMaxImageSize"), 2));
                        return;
                    }

                    var file = openFileDialog.FileName;
                    ChangeCover(file);
                }
            }
        }

        /// <summary>
        /// Only forwards the path to the account manager's PreviewTermianlCover; the view keeps no
        /// copy of the image.
        /// </summary>
        private void ChangeCover(string file)
        {
            var accountManager = AppManager.Instance.GetManager<IAccountManager>();

            accountManager.PreviewTermianlCover(file);
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void ModalWindow_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var position = Mouse.GetPosition(this);
            // MouseMove bubbles from an inner element to the window, so a text box handler sets
            // the flag before this runs. Clearing it here skips one drag so the pointer can select
            // text.
            if (_isTextBoxMouseMove)
            {
                _isTextBoxMouseMove = false;
                return;
            }
            // DragMove only works while the left button is down. Any exception it throws is caught
            // and ignored, so a failed drag leaves the window where it is.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                try
                {
                    DragMove();
                }
                catch (System.Exception ex)
                {
                }
            }
        }

        private void TextBox_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _isTextBoxMouseMove = true;
        }

        #endregion
    }
}
