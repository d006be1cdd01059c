/*
 * A text annotation drawn on an image, whose text box goes into and out of editing through the
 * CommentWindowViewModel held by the top UI element. Loading subscribes to the static CancelEdit
 * event and registers gesture support, and unloading reverses both. Editing starts automatically
 * on load for an empty annotation in the last-clicked visual area, or on a hold gesture. Losing
 * focus deletes an empty annotation or leaves edit mode. On the bottom display, IsHoldOnText is
 * set by a hold gesture and cleared on touch-up. Replayed annotations hide their caret and cursor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.Controls.Gestures;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.CommentModule.View;
using Alsaren.Modules.MeasureModule.View;
using Alsaren.Modules.RenderModule.View;
using Alsaren.Modules.RenderModule.View.Adorners;
using Alsaren.Modules.RenderModule.View.Adorners.Annotation;
using Alsaren.Modules.RenderModule.View.Containers.Common;

namespace Alsaren.Presentation.Shell.CommentModule
{
    /// <summary>
    /// Interaction logic for TextAnnotationUC.xaml
    /// </summary>
    public partial class TextAnnotationUC : AnnotationOnImage
    {
        /// <summary>
        /// A shared static value that TextBoxCaret returns, so the text box pointer is hidden.
        /// </summary>
        private static readonly Cursor Caret = Cursors.None;

        private bool _isHoldGesture = false;

        public Cursor TextBoxCaret
        {
            get
            {
                return Caret;
            }
        }

        public TextAnnotationUC()
        {
            InitializeComponent();

            this.DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
        }

        private void OnTextAnnotationUCLoaded(object sender, RoutedEventArgs e)
        {
            // CancelEdit is static, so the matching removal on unload is needed, or the event
            // would keep this control reachable.
            CommentWindowViewModel.CancelEdit += OnCommentWindowViewModelCancelEdit;

            var parent = Utility.GetParentObject<VisualAreaControlBase>(this);

            // Mouse-touch device events are registered only on the top display, when the
            // debugShowCursor setting is "1", or when the OpenCursorOnTouch runtime resource is
            // true. Gesture support is always registered.
            if ((parent != null && ScanImageControlBase.GetDisplayTarget(parent) == Infrastructure.Enums.DisplayTarget.Top) ||
                "1" == ResourceManager.AppSettings("FactoryDebug", "debugShowCursor", "0") ||
                ResourceManager.GetRuntimeResource<bool>("OpenCursorOnTouch", false))
                Alsaren.Controls.Gestures.MouseTouchDevice.RegisterEvents(this);
            Alsaren.Controls.Gestures.GestureEvents.RegisterGestureEventSupport(this);
        }

        private void OnTextAnnotationUCUnloaded(object sender, RoutedEventArgs e)
        {
            CommentWindowViewModel.CancelEdit -= OnCommentWindowViewModelCancelEdit;
            // Unregisters even if the conditional registration on load did not happen.
            Alsaren.Controls.Gestures.MouseTouchDevice.UnRegisterEvents(this);
            Alsaren.Controls.Gestures.GestureEvents.UnRegisterGestureEventSupport(this);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is TextAnnotationViewModel)
            {
                TextAnnotationViewModel ann = e.NewValue as TextAnnotationViewModel;
                IAdorner adorner = ann.Adorner;
                IAdornerEntry entry = adorner as IAdornerEntry;
                if (entry != null)
                {
                    // A replayed annotation shows no caret and no pointer, either on the text box
                    // or on the control.
                    if (entry.IsReplayed)
                    {
                        inputBox.CaretBrush = Brushes.Transparent;
                        inputBox.Cursor = Cursors.None;
                        this.Cursor = Cursors.None;
                    }
                }
            }
        }

        private void OnInputTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            IUiService ui = ServiceManager.Instance.GetService<IUiService>();

            FrameworkElement fe = ui.Top as FrameworkElement;

            // Reads the top element's view model only when that element runs on this control's
            // dispatcher.
            if (fe != null && fe.Dispatcher == this.Dispatcher)
            {
                VisualAreaControlBase owner = Utility.GetParentObject<VisualAreaControlBase>(this);
                CommentWindowViewModel vm = ui.Top.ViewModel as CommentWindowViewModel;

                bool focus = false;
                if (vm != null && owner != null)
                {
                    // Only the copy in the visual area that the view model last recorded as
                    // clicked may start editing on its own.
                    focus = owner == vm.LastClickedVisualArea;
                }
                
                if (focus)
                {
                    TextAnnotation ta = (TextAnnotation)((IAdornerViewModel)this.DataContext).Adorner;

                    // Only an annotation with no content yet opens for editing when it loads.
                    if (string.IsNullOrEmpty(ta.Content))
                    {
                        StartToEdit();
                    }
                }
            }
        }

        private void StartToEdit()
        {
            IUiService ui = ServiceManager.Instance.GetService<IUiService>();
            CommentWindowViewModel vm = ui.Top.ViewModel as CommentWindowViewModel;

            if (vm != null)
            {
                TextAnnotation ta = (TextAnnotation)((IAdornerViewModel)this.DataContext).Adorner;
                // Replayed annotations are never put into edit mode.
                if (!ta.IsReplayed)
                {
                    vm.StartToEdit(ta);
                    vm.UpdateManiplatingState(ManipulatingState.EditingAnnotation, ta);
                    // Focusable is set to true first, because WPF refuses focus to an element that
                    // cannot take it. The caret then moves to the end of the existing text.
                    inputBox.Focusable = true;
                    inputBox.Focus();
                    inputBox.CaretIndex = inputBox.Text.Length;
                }
            }
        }

        private void OnInputTextBoxLostKeyboardFocus(object sender, EventArgs e)
        {
            if (sender != null)
            {
                TextBox tb = sender as TextBox;
                IUiService ui = ServiceManager.Instance.GetService<IUiService>();
                CommentWindowViewModel vm = ui.Top.ViewModel as CommentWindowViewModel;
                VisualAreaControlBase parent = Utility.GetParentObject<VisualAreaControlBase>(this);

                // An empty box on focus loss deletes the annotation, passing the text box as the
                // command parameter, and clears the manipulating state.
                if (tb != null && string.IsNullOrEmpty(tb.Text))
                {
                    if (vm != null && vm.DeleteAnnotation != null)
                    {
                        vm.DeleteAnnotation.Execute(tb);
                        vm.UpdateManiplatingState(ManipulatingState.Null);
                    }
                }
                else
                {
                    // With text present, only the bottom display clears the manipulating state.
                    // The box becomes unfocusable until StartToEdit runs again.
                    if (parent != null && ScanImageControlBase.GetDisplayTarget(parent) == Infrastructure.Enums.DisplayTarget.Bottom && vm !=null)
                    {
                        vm.UpdateManiplatingState(ManipulatingState.Null);
                    }
                    inputBox.Focusable = false;
                }
            }
        }
        private void OnInputBoxHoldGesture(object sender, GestureEventArgs e)
        {
            VisualAreaControlBase owner = Utility.GetParentObject<VisualAreaControlBase>(this);
            IAdornerViewModel ta = this.DataContext as IAdornerViewModel;
            if (ta != null)
            {
                // A hold gesture enters editing through the same path as an automatic start,
                // including the replay check.
                StartToEdit();
                
                IUiService ui = ServiceManager.Instance.GetService<IUiService>();
                CommentWindowViewModel vm = ui.Top.ViewModel as CommentWindowViewModel;
                if (vm != null && owner !=null && ScanImageControlBase.GetDisplayTarget(owner) == Infrastructure.Enums.DisplayTarget.Bottom)
                {
                    // The bottom display marks a hold in progress, and OnInputBoxPreviewTouchUp
                    // clears it.
                    vm.IsHoldOnText = true;
                }
            }
        }
        
        private void OnCommentWindowViewModelCancelEdit(object sender, EventArgs e)
        {
            // Only the instance whose box currently has focus reacts to cancel, and it is made
            // unfocusable as after a normal exit.
            if (inputBox.IsFocused)
            {
                inputBox.Focusable = false;
            }
        }

        private void OnInputBoxPreviewTouchUp(object sender, TouchEventArgs e)
        {
            VisualAreaControlBase owner = Utility.GetParentObject<VisualAreaControlBase>(this);
            IUiService ui = ServiceManager.Instance.GetService<IUiService>();
            CommentWindowViewModel vm = ui.Top.ViewModel as CommentWindowViewModel;
            if (vm != null && owner != null && ScanImageControlBase.GetDisplayTarget(owner) == Infrastructure.Enums.DisplayTarget.Bottom)
            {
                // Lifting the touch ends the hold state that was set by OnInputBoxHoldGesture.
                vm.IsHoldOnText = false;
            }
        }
    }
}
