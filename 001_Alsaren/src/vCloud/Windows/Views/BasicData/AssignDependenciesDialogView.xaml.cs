/*
 * Code-behind for a movable modal dialog that assigns dependencies. On DataContext change it takes
 * the translated title, subscribes to the close request, and makes the window taller for one
 * title. A select-all checkbox tells the view model to raise its select-all change notification.
 * The same text-box flag as the other dialogs keeps a pointer move over a text box from dragging
 * the window.
 */
using System.Windows;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.ViewModels;

namespace vCloud.Windows.Views.BasicData
{
    /// <summary>
    /// Interaction logic for AssignDependenciesDialogView.xaml
    /// </summary>
    public partial class AssignDependenciesDialogView: ModalWindow
    {
        #region Fields
    private AssignDependenciesDialogViewModel _dataContext;
        private bool _isTextBoxMouseMove;

        #endregion
        #region Constructors

        public AssignDependenciesDialogView() : base(true)
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _dataContext = ViewModel as AssignDependenciesDialogViewModel;
            Title = _dataContext?.DialogTitleTranslate;
            _dataContext.ClosedRequest += OnClosedRequest;

            // The check compares the translated title, so the window becomes 500 high only when
            // DialogTitleTranslate is exactly "AssignDevice".
            if (Title == "AssignDevice")
            {
                this.Height = 500;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Lets bindings on the select-all state refresh after a click.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            _dataContext.RaiseSelectedAllPropertyChanged();
        }

        private void ModalWindow_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var position = Mouse.GetPosition(this);
            // The flag is set by TextBox_MouseMove, which runs first because MouseMove bubbles.
            // Consuming it here skips a single drag attempt.
            if(_isTextBoxMouseMove)
            {
                _isTextBoxMouseMove = false;
                return;
            }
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
