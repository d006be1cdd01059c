/*
 * Code-behind for the control that shows and edits one text annotation; its DataContext is an
 * IAdornerViewModel holding a TextAnnotation. The comment menu view model is looked up on each use
 * through the nearest AlsarenMultiDisplayPanel ancestor and its MultiDisplayPanelViewModel. A new
 * annotation with empty content starts editing as soon as its input box loads. When the box later
 * loses keyboard focus, the annotation is deleted if it is still empty; otherwise the manipulation
 * ends and the box becomes unfocusable. Replayed annotations hide the caret and pointer and never
 * enter editing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.CommentModule.View;
using Alsaren.Modules.RenderModule.View.Adorners;
using Alsaren.Modules.RenderModule.View.Adorners.Annotation;
using Alsaren.Modules.RenderModule.View.Containers;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Comment;
using Key = System.Windows.Input.Key;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using VisualAreaControlBase = Alsaren.Modules.RenderModule.View.Containers.Common.VisualAreaControlBase;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Comment
{
    /// <summary>
    /// RdTextAnnotationUC.xaml 的交互逻辑
    /// </summary>
    public partial class RdTextAnnotationUC
    {
        /// <summary>
        /// Shared Cursors.None value returned by TextBoxCaret, so any element using it shows no
        /// mouse pointer.
        /// </summary>
        private static readonly Cursor Caret = Cursors.None;
        public Cursor TextBoxCaret => Caret;

        /// <summary>
        /// Read from the app settings on every access, with 23.333 as the default. Parsing with the
        /// invariant culture keeps "23.333" meaning 23.333 even where the decimal separator is a
        /// comma, and a non-numeric setting makes Parse throw.
        /// </summary>
        public double TextFontSize => double.Parse(Alsaren.Infrastructure.ResourceManager
                            .AppSettings("PanelResources", "CommentFontSize", "23.333"), System.Globalization.CultureInfo.InvariantCulture);
        
        public RdTextAnnotationUC()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnTextAnnotationUcLoaded(object sender, RoutedEventArgs e)
        {
            // CancelEdit is a static event, so every loaded instance hears it. Unsubscribing on
            // unload keeps the static event from holding removed controls.
            CommentViewModel.CancelEdit += OnCommentWindowViewModelCancelEdit;
        }


        private void OnTextAnnotationUcUnloaded(object sender, RoutedEventArgs e)
        {
            CommentViewModel.CancelEdit -= OnCommentWindowViewModelCancelEdit;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a TextAnnotationViewModel is handled. If its adorner is a replayed
            // IAdornerEntry, the caret brush, box pointer and control pointer are all hidden.
            var itemContext = e.NewValue as TextAnnotationViewModel;
            if (itemContext != null)
            {
                var entry = itemContext.Adorner as Alsaren.Models.Base.Visuals.IAdornerEntry;
                if (entry != null && entry.IsReplayed)
                {
                    InputBox.CaretBrush = Brushes.Transparent;
                    InputBox.Cursor = Cursors.None;
                    this.Cursor = Cursors.None;
                }
            }
        }
        private void OnInputTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            var container = Utility.GetParentObject<VisualAreaControlBase>(this);

            // The casts throw if the DataContext is not an IAdornerViewModel holding a
            // TextAnnotation. Only an annotation with empty content, which is a freshly placed
            // one, enters editing on load.
            if (container != null && string.IsNullOrEmpty(((TextAnnotation)((IAdornerViewModel)DataContext).Adorner).Content))
            {
                StartToEdit();
            }
        }

        /// <summary>
        /// Replayed annotations never enter editing. Focusable is set before Focus because WPF does
        /// not focus a non-focusable element, and the caret is then moved past the existing text.
        /// </summary>
        private void StartToEdit()
        {
            var layoutPanel = Utility.GetParentObject<AlsarenMultiDisplayPanel>(this);
            if (layoutPanel != null)
            {
                var examInfo = layoutPanel.DataContext as MultiDisplayPanelViewModel;
                if ((examInfo != null))
                {
                    var commentVM = examInfo.Menus.CommentMenu;
                    if (commentVM != null)
                    {
                        var ta = (TextAnnotation)((IAdornerViewModel)DataContext).Adorner;
                        if (!ta.IsReplayed)
                        {
                            commentVM.StartToEdit(ta);
                            commentVM.UpdateManiplatingState(ManipulatingState.AdornerPressed, ta);
                            InputBox.Focusable = true;
                            InputBox.Focus();
                            InputBox.CaretIndex = InputBox.Text.Length;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// An empty box leads to DeleteAnnotation being run with the text box as its parameter, and
        /// the state is then reset. If that command is null, nothing happens. Text that remains
        /// ends the manipulation and makes the box unfocusable until StartToEdit enables it again.
        /// </summary>
        private void OnInputTextBoxLostKeyboardFocus(object sender, System.EventArgs e)
        {
            if (sender != null)
            {
                var textBox = sender as TextBox;
                var layoutPanel = Utility.GetParentObject<AlsarenMultiDisplayPanel>(this);
                if (layoutPanel != null)
                {
                    var examInfo = layoutPanel.DataContext as MultiDisplayPanelViewModel;
                    if ((examInfo != null))
                    {
                        if (examInfo.Menus.CommentMenu != null)
                        {
                            if (textBox != null && string.IsNullOrEmpty(textBox.Text))
                            {
                                if (examInfo.Menus.CommentMenu.DeleteAnnotation != null)
                                {
                                    examInfo.Menus.CommentMenu.DeleteAnnotation.Execute(textBox);
                                    examInfo.Menus.CommentMenu.UpdateManiplatingState(ManipulatingState.None);
                                }
                            }
                            else
                            {
                                examInfo.Menus.CommentMenu.UpdateManiplatingState(ManipulatingState.None);
                                InputBox.Focusable = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the box that currently holds focus is made unfocusable, so other loaded annotations
        /// ignore the cancel.
        /// </summary>
        private void OnCommentWindowViewModelCancelEdit(object sender, System.EventArgs e)
        {
            if (InputBox.IsFocused)
            {
                InputBox.Focusable = false;
            }
        }

        /// <summary>
        /// Releasing the mouse over the input box clears IsHoldOnText on the comment menu view
        /// model.
        /// </summary>
        private void OnInputBoxPreviewMouseUp(object sender, MouseEventArgs e)
        {
            var layoutPanel = Utility.GetParentObject<AlsarenMultiDisplayPanel>(this);
            if (layoutPanel != null)
            {
                var examInfo = layoutPanel.DataContext as MultiDisplayPanelViewModel;
                if ((examInfo != null))
                {
                    if (examInfo.Menus.CommentMenu != null)
                    {
                        examInfo.Menus.CommentMenu.IsHoldOnText = false;
                    }
                }
            }
        }
    }
}
