/*
 * Draggable user detail dialog. It takes its title from the view model and closes when the view
 * model raises ClosedRequest. A left-button drag anywhere moves the window, except for mouse moves
 * that a text box has flagged.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.ViewModels;

namespace vCloud.Windows.Views.BasicData
{
    /// <summary>
    /// Interaction logic for UserDetailDialogView.xaml
    /// </summary>
    public partial class UserDetailDialogView : ModalWindow
    {
        private UserDetailDialogViewModel _dataContext;
        /// <summary>
        /// Set by TextBox_MouseMove and consumed by the next window MouseMove, which then skips one
        /// drag.
        /// </summary>
        private bool _isTextBoxMouseMove = false;

        public UserDetailDialogView()
            : base(true)
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Title is set with a null check, but the ClosedRequest subscription on the next line
            // assumes the cast succeeded.
            _dataContext = ViewModel as UserDetailDialogViewModel;
            Title = _dataContext?.DialogTitleTranslate;
            _dataContext.ClosedRequest += OnClosedRequest;
        }

        private void ModalWindow_MouseMove(object sender, MouseEventArgs e)
        {
            var point = Mouse.GetPosition(this);

            // When the text box handler has flagged this move, the flag is cleared and the window
            // does not move, so dragging to select text does not drag the dialog.
            if (_isTextBoxMouseMove)
            {
                _isTextBoxMouseMove = false;
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                try
                {
                    // Any exception from DragMove is swallowed, so a drag that cannot start is
                    // silently ignored.
                    DragMove();
                }
                catch (Exception)
                {
                }
            }
        }

        private void TextBox_MouseMove(object sender, MouseEventArgs e)
        {
            _isTextBoxMouseMove = true;
        }
    }
}
