/*
 * Lets the user drag an annotation out of a menu list. Pressing on an item picks a template and
 * model by the item's type, stores a matching annotation item as the measure manager's current
 * annotation, and attaches a dragged adorner held by the view model. Releasing detaches that
 * adorner and resets the current annotation to a new input item. The manager is fetched once, in
 * the constructor, from AppManager and is shared with other code through CurrentAnnotationItem.
 * Release acts only while the view model still holds an adorner, so a press must come first.
 */
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Comment;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.CommentModule.View;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Comment
{
    public partial class Carotid3DCommentMenuView : UserControl
    {
        private readonly ICarotidMeasureManager _carotidMeasureManager;
        private FrameworkElement _dragItem;

        /// <summary>
        /// Casts DataContext directly, so the press handler needs a Carotid3DCommentMenuViewModel
        /// as DataContext; any other type throws.
        /// </summary>
        private Carotid3DCommentMenuViewModel ViewModel => (Carotid3DCommentMenuViewModel)this.DataContext;

        public Carotid3DCommentMenuView()
        {
            InitializeComponent();
            _carotidMeasureManager = AppManager.Instance.GetManager<ICarotidMeasureManager>();
        }

        private void OnItemsControlPreviewMouseDown(object sender, MouseEventArgs e)
        {
            // Maps the clicked visual back to its item container; a press that lands outside every
            // container does nothing.
            if (((ItemsControl)sender).ContainerFromElement((System.Windows.DependencyObject)e.OriginalSource) is FrameworkElement panel)
            {
                var layer = AdornerLayer.GetAdornerLayer(this);
                DataTemplate template;
                object model = panel.DataContext;
                // A preset text item becomes a new TextAnnotation that copies the preset's Text.
                // Both the bubble and the stored item use that new object, not the preset. Every
                // other item keeps its own model and is shown with the icon template.
                if (model is PresetAnnotation text)
                {
                    // 采用文本内容气泡
                    template = (DataTemplate)Resources["TextAnnotationTemplate"];
                    model = new TextAnnotation() { Content = (model as PresetAnnotation).Text };
                    _carotidMeasureManager.CurrentAnnotationItem = new TextAnnotationItem(model);
                }
                else
                {
                    // 采用图片气泡
                    template = (DataTemplate)Resources["IconAnnotationTemplate"];
                    _carotidMeasureManager.CurrentAnnotationItem = new IconAnnotationItem(model);
                }

                // The adorner receives the model, the chosen template, the pressed container and
                // this view's adorner layer. It is stored on the view model so the release handler
                // can find it.
                ViewModel.DraggedAdorner = new DraggedAdorner(model, template, panel, layer);
                ViewModel.DraggedAdorner.Attach();
            }
        }

        private void OnItemsControlPreviewMouseUp(object sender, MouseEventArgs e)
        {
            _dragItem = null;
            // With no active drag a release changes nothing, and the current annotation item is
            // kept.
            if (ViewModel?.DraggedAdorner != null)
            {
                ViewModel.DraggedAdorner.Detach();
                ViewModel.DraggedAdorner = null;
                _carotidMeasureManager.CurrentAnnotationItem = new InputAnnotationItem();
            }
        }
    }
}
