/*
 * Code-behind for a list of preset comments. Each entry can be pressed to start a drag, edited in
 * place, or deleted from a context menu, and new entries are added from a text box. Pressing an
 * entry builds a DraggedAdorner from a text or icon template, stores it on the CommentViewModel
 * taken from DataContext, and sets the manipulating state to ItemPressed. Releasing the mouse
 * while that state still holds detaches the adorner and drops it. A text entry's context menu is
 * prepared on the same press and carries the entry in its Tag, which is how the Edit and Delete
 * handlers find it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.CommentModule.View;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Comment;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Comment
{
    /// <summary>
    /// PresetComments.xaml 的交互逻辑
    /// </summary>
    public partial class PresetComments
    {
        CommentViewModel ViewModel => (CommentViewModel) DataContext;
        internal static readonly DataFormat Format = DataFormats.GetDataFormat("DragDropAdorners");
        public Visual ImageHolder { get; set; }

        /// <summary>
        /// Item container under the latest press. It is cleared on mouse up and when a context menu
        /// is prepared.
        /// </summary>
        private FrameworkElement _dragItem;

        public PresetComments()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }
        void OnLoaded(object sender, RoutedEventArgs e)
        {

        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {

        }

        void OnItemsControlPreviewMouseDown(object sender, MouseEventArgs e)
        {
            var itemsControl = (ItemsControl) sender;
            // ContainerFromElement gives the container that holds the clicked element, or null
            // when the press falls outside every item, in which case nothing happens. ImageHolder
            // must also be set for the drag to start.
            _dragItem = itemsControl.ContainerFromElement((DependencyObject) e.OriginalSource) as FrameworkElement;
            if (_dragItem != null && ImageHolder != null)
            {
                var itemObject = _dragItem.DataContext;
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                DataTemplate dataTemplate;
                if (itemObject is PresetAnnotation)
                {
                    // An entry whose text is being edited is not dragged, so clicks inside its
                    // edit box don't start a drag.
                    if ((itemObject as PresetAnnotation).InEditing)
                    {
                        return;
                    }
                    dataTemplate = (DataTemplate) Resources["TextAnnotationTemplate"];
                    // A preset entry is replaced by a new TextAnnotation with the same Text, so
                    // the adorner and the view model work with an annotation object rather than
                    // the list entry.
                    itemObject = new TextAnnotation
                    {
                        Content = (itemObject as PresetAnnotation).Text,
                    };
                }
                else
                {
                    dataTemplate = (DataTemplate) Resources["IconAnnotationTemplate"];
                }
                ViewModel.DraggedAdorner = new DraggedAdorner(itemObject, dataTemplate, _dragItem, adornerLayer);
                ViewModel.DraggedAdorner.Attach();
                ViewModel.UpdateManiplatingState(ManipulatingState.ItemPressed, itemObject);

                if (ViewModel != null && ViewModel.ManipulatingObject.ManipulatingItem != itemObject)
                {
                    ViewModel.UpdateManiplatingState(ManipulatingState.ItemSelected, itemObject);
                }
                // Preset entries were turned into TextAnnotation above, so this branch covers text
                // entries and skips icons.
                if (itemObject is TextAnnotation)
                {
                    ShowPresetItemContextMenu(_dragItem, e.OriginalSource as DependencyObject);
                }
            }
        }

        void OnItemsControlPreviewMouseUp(object sender, MouseEventArgs e)
        {
            _dragItem = null;
            // Only a press that went no further ends here. If the state has moved past
            // ItemPressed, the adorner stays attached.
            if (ViewModel != null && ViewModel.DraggedAdorner != null && ViewModel.ManipulatingObject.ManipulatingState == ManipulatingState.ItemPressed)
            {
                ViewModel.DraggedAdorner.Detach();
                ViewModel.UpdateManiplatingState(ManipulatingState.None);
                ViewModel.DraggedAdorner = null;
            }
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element toward the item container, stopping
        /// before the container itself, and prepares the first context menu it finds. The menu's
        /// Tag gets the entry's data and the menu opens to the right. If the entry's text is in
        /// SystemComments, the menu is removed from that element for good, so built-in comments get
        /// no Edit or Delete menu.
        /// </summary>
        void ShowPresetItemContextMenu(FrameworkElement item, DependencyObject clickItem)
        {
            var clickedObject = clickItem as FrameworkElement;
            while (clickedObject != null && clickedObject != item)
            {
                if (clickedObject.ContextMenu != null)
                {
                    _dragItem = null;
                    clickedObject.ContextMenu.Tag = item.DataContext;
                    clickedObject.ContextMenu.PlacementTarget = clickedObject;
                    clickedObject.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;

                    // Without a SystemComments list the menu is kept for every entry.
                    if (ViewModel.SystemComments == null)
                    {
                        break;
                    }

                    var comment = item.DataContext as PresetAnnotation;
                    if (comment != null && 
                        ViewModel.SystemComments.Contains(comment.Text))
                    {
                        clickedObject.ContextMenu = null;
                        return;
                    }

                    break;
                }
                clickedObject = VisualTreeHelper.GetParent(clickedObject) as FrameworkElement;
            }
        }

        void EditMenuItemClicked(object sender, RoutedEventArgs e)
        {
            // The entry comes from the Tag set in ShowPresetItemContextMenu. A missing menu or tag
            // ends the handler.
            var comment = ((sender as MenuItem)?.Parent as ContextMenu)?.Tag as PresetAnnotation;

            if (comment == null)
            {
                return;
            }

            // Editing is switched on only when CheckIsDefault accepts the entry.
            if (ViewModel.CheckIsDefault(comment))
            {
                comment.InEditing = true;
            }
        }

        void DeleteMenuItemClicked(object sender, RoutedEventArgs e)
        {
            var comment = ((sender as MenuItem)?.Parent as ContextMenu)?.Tag as PresetAnnotation;

            if (comment == null)
            {
                return;
            }

            // CommentsChanged takes the result of Remove, so it is true only when the entry was
            // actually in the list.
            ViewModel.CommentsChanged = ViewModel.Comments.Remove(comment);

            ViewModel.UpdateComments();
        }

        void TextBoxInListLostFocus(object sender, RoutedEventArgs e)
        {
            var textbox = (TextBox) sender;

            var comment = textbox.DataContext as PresetAnnotation;
            if (comment == null)
            {
                return;
            }
            // Blank or whitespace-only text deletes the entry. Any other text is stored and marked
            // as a change.
            if (string.IsNullOrWhiteSpace(textbox.Text))
            {
                ViewModel.CommentsChanged = ViewModel.Comments.Remove(comment);
            }
            else
            {
                comment.Text = textbox.Text;
                ViewModel.CommentsChanged = true;
            }

            ViewModel.UpdateComments();


            // Clearing InEditing last makes the entry draggable again, because the mouse-down
            // handler skips entries that are being edited.
            comment.InEditing = false;
        }

        void OnTextBoxIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the edit box becomes visible it takes focus with the caret after the last
            // character, for example at index 5 for the text Hello.
            if ((bool)e.NewValue)
            {
                var textbox = (TextBox) sender;
                textbox.Focus();
                if (textbox.Text != null) textbox.CaretIndex = textbox.Text.Length;
            }
        }

        void UIElement_OnPreviewMouseDown(object sender, MouseEventArgs e)
        {
            if (ViewModel != null)
            {
                // Any press here resets the manipulating state to None.
                ViewModel.UpdateManiplatingState(ManipulatingState.None);
            }
        }

        private void PresetCommentsGeneratorKeyDown(object sender, KeyEventArgs e)
        {
            IUIManager uiManager = AppManager.Instance.GetManager<IUIManager>();
            var clientConfigMgr = AppManager.Instance.GetManager<IClientConfigurationManager>();
            // In the all-in-one version the box is capped at 50 characters. The hint appears when
            // a key is pressed while the text already holds 50 characters. The early return also
            // means Return does not move focus in this version.
            if (clientConfigMgr.IsAllInOneVersion)
            {
                CommentTextBox.MaxLength = 50;
                if (CommentTextBox.Text.Length >= 50)
                {
                    uiManager.ShowHintMessage(Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("MaxLength"));
                }
                return;
            }
            // Return sends focus to the next element in tab order.
            if (e.Key == Key.Return)
            {
                TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
                ((PlaceHolderTextBox)sender).MoveFocus(request); 
            }
        }
        private void OnIconButtonInCommentTextBoxClick(object sender, RoutedEventArgs e)
        {
            AddAnnotaionText(CommentTextBox);
        }
        /// <summary>
        /// Passes the text exactly as typed, empty included, to the view model, then clears the box
        /// for the next entry.
        /// </summary>
        private void AddAnnotaionText(PlaceHolderTextBox textBox)
        {
            ViewModel.AddPresetAnnotationText(textBox.Text);
            textBox.Text = string.Empty;
        }
    }
}
