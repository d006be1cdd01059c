/*
 * Handles touch input on a list of preset comments and drives the view model's manipulation state
 * and drag adorner. A touch down finds the item container under the finger and marks its data as
 * being updated. A hold gesture by the same touch turns that item into a dragged adorner and
 * switches the state to moving. A touch up detaches the adorner and clears the tracked touch. A
 * double tap opens the nearest context menu, whose edit and delete items act on the annotation
 * stored in the menu's Tag, and text boxes commit their text when they lose focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.Controls.Gestures;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.CommentModule.View;
using Alsaren.Modules.SoftKeyboardModule;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.CommentModule
{
    public partial class PresetComments
    {
        internal static readonly DataFormat Format = DataFormats.GetDataFormat("DragDropAdorners");

        /// <summary>
        /// Item container picked by the last touch down or double tap. It is cleared when a menu
        /// opens, after a hold and on touch up, so a hold only starts a drag right after a touch
        /// down on an item.
        /// </summary>
        private FrameworkElement _dragItem;

        private CommentWindowViewModel ViewModel
        {
            get { return (CommentWindowViewModel)DataContext; }
        }

        /// <summary>
        /// -1 means no touch is tracked, and the next touch down claims its id.
        /// </summary>
        private int _currentTouchId = -1;
        public PresetComments()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Undone in OnUnloaded.
            GestureEvents.RegisterGestureEventSupport(this, TimeSpan.FromMilliseconds(50), 30);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            GestureEvents.UnRegisterGestureEventSupport(this);
        }

        /// <summary>
        /// Walks up the visual tree from the tapped element towards the item container, opening the
        /// first context menu found. The container itself is never checked, so if nothing below it
        /// has a menu, nothing opens.
        /// </summary>
        private void ShowPresetItemContextMenu(FrameworkElement item, DependencyObject clickItem)
        {
            var param = clickItem as FrameworkElement;

            while (param != null && param != item)
            {
                if (param.ContextMenu != null)
                {
                    // Stops a following hold gesture from starting a drag.
                    _dragItem = null;
                    // The Edit and Delete handlers read the item's data back from this Tag.
                    param.ContextMenu.Tag = item.DataContext;
                    param.ContextMenu.PlacementTarget = param;
                    param.ContextMenu.Placement = PlacementMode.Right;                
                    param.ContextMenu.IsOpen = true;
                    return;
                }

                param = VisualTreeHelper.GetParent(param) as FrameworkElement;
            }
        }

        private void CommentList_OnDoubleTapGesture(object sender, GestureEventArgs e)
        {
            var itemsControl = (ItemsControl) sender;
            // Null when the tap is outside every item container, in which case no menu is shown.
            _dragItem = itemsControl.ContainerFromElement((DependencyObject) e.OriginalSource) as FrameworkElement;
            if (_dragItem != null)
                ShowPresetItemContextMenu(_dragItem, (DependencyObject) e.OriginalSource);
        }
        
        private void PresetCommentsGeneratorLostFocus(object sender, RoutedEventArgs e)
        {
            var generator = (System.Windows.Controls.TextBox) sender;
            // Any handling of empty text is left to AddPresetAnnotationText, and the box is then
            // cleared for the next entry.
            ViewModel.AddPresetAnnotationText(generator.Text);
            generator.Text = string.Empty;
        }

        private void OnItemsControlPreviewTouchDown(object sender, TouchEventArgs e)
        {
            if (_currentTouchId == -1)
                _currentTouchId = e.TouchDevice.Id;
            var itemsControl = (ItemsControl) sender;
            // A second finger still replaces _dragItem but fails the id check below, so it changes
            // no state.
            _dragItem = itemsControl.ContainerFromElement((DependencyObject) e.OriginalSource) as FrameworkElement;
            if (_dragItem != null && _currentTouchId == e.TouchDevice.Id)
            {
                var dataContext = _dragItem.DataContext;
                if (dataContext is Arrow)
                    SoftKeyboard.HideCommand.Execute(true);
                // The state is only set to Updatting when a different item is touched than the one
                // already being manipulated.
                if (ViewModel != null && ViewModel.ManipulatingObject.ManipulatingItem != dataContext)
                {
                    ViewModel.UpdateManiplatingState(ManipulatingState.Updatting, dataContext);
                }
            }
        }

        private void CommentList_OnHoldGesture(object sender, GestureEventArgs e)
        {
            // Acts only for the tracked touch and only if its touch down landed on an item.
            if(_dragItem!=null && e.TouchDevice.Id == _currentTouchId)
            {
                var rootItem = GetRootParent(_dragItem) as FrameworkElement ;
                if (rootItem != null)
                {
                    var layer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(this);

                    DataTemplate template;
                    var data = _dragItem.DataContext;
                    // A preset is dragged as a new TextAnnotation that copies its Text and uses
                    // the text template. Any other data is dragged as itself with the icon
                    // template.
                    if (data is PresetAnnotation)
                    {
                        template = (DataTemplate) Resources["TextAnnotationTemplate"];
                        data = new TextAnnotation { Content = (data as PresetAnnotation).Text };
                    }
                    else
                    {
                        template = (DataTemplate) Resources["IconAnnotationTemplate"];
                      }

                    ViewModel.DraggedAdorner = new DraggedAdorner(data, template, _dragItem, layer);
                    ViewModel.DraggedAdorner.Attach();
                   
                    ViewModel.UpdateManiplatingState(ManipulatingState.Moving,data);
                }
                // Cleared so that another hold before touch up cannot attach a second adorner.
                _dragItem = null;
            }
        }

        private void OnItemsControlPreviewTouchUp(object sender, TouchEventArgs e)
        {
            _dragItem = null;
            // A drag is only ended when an adorner exists and the state is Moving. Otherwise touch
            // up just clears the tracking.
            if (ViewModel!=null && ViewModel.DraggedAdorner != null && ViewModel.ManipulatingObject.ManipulatingState == ManipulatingState.Moving)
            {
                ViewModel.DraggedAdorner.Detach();
                ViewModel.UpdateManiplatingState(ManipulatingState.None);
                ViewModel.DraggedAdorner = null;
            }
            _currentTouchId = -1;
        }

        /// <summary>
        /// Follows logical parents recursively and returns the first element whose parent is null
        /// or a Window.
        /// </summary>
        private  DependencyObject GetRootParent(FrameworkElement ui)
        {
            if (ui.Parent != null && !(ui.Parent is Window))
            {
               return GetRootParent(ui.Parent as FrameworkElement);
            }

            return ui;
        }

       private  void EditMenuItemClicked(object sender, RoutedEventArgs e)
       {
           // The menu item's logical parent is the context menu whose Tag was set in
           // ShowPresetItemContextMenu.
           var param = (sender as MenuItem).Parent as ContextMenu;
           var item = param.Tag as PresetAnnotation;
           if (item != null)
           {
               item.InEditing = true;
           }
       }

       private  void DeleteMenuItemClicked(object sender, RoutedEventArgs e)
       {
           var param = (sender as MenuItem).Parent as ContextMenu;
           var item = param.Tag as PresetAnnotation;
           if (item != null)
           {
               // CommentsChanged takes the result of Remove, so it becomes false if the item was
               // not in the collection.
               bool comments_changed = ViewModel.Comments.Remove(item);
               ViewModel.CommentsChanged = comments_changed;

           }
       }

       private  void TextBoxInListLostFocus(object sender, RoutedEventArgs e)
       {
           var generator = (System.Windows.Controls.TextBox)sender;
           var item = generator.DataContext as PresetAnnotation;

           if(item == null)
               return;

           // Whitespace-only text such as "  " deletes the item. Any other text is stored and
           // flagged as a change.
           if (string.IsNullOrWhiteSpace(generator.Text))
           {
               bool comments_changed = ViewModel.Comments.Remove(item);
               ViewModel.CommentsChanged = comments_changed;
               
           }
           else
           {
               item.Text = generator.Text;
               ViewModel.CommentsChanged = true;
               
           }
           // Editing ends in both branches.
           item.InEditing = false;
       }

       private  void OnTextBoxIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
       {
           // On becoming visible, the box takes focus with the caret after its last character, for
           // example index 3 for "abc".
           if ((bool) e.NewValue)
           {
               var item = (System.Windows.Controls.TextBox) sender;
               item.Focus();

               if (item.Text != null)
               {
                   item.CaretIndex = item.Text.Length;
               }

           }
       }

       private void UIElement_OnPreviewTouchDown(object sender, TouchEventArgs e)
       {
           if (ViewModel != null)
           {
               // A touch down on this element resets the manipulation state to None.
               ViewModel.UpdateManiplatingState(ManipulatingState.None);
           }
       }
    }
}
