/*
 * Code-behind for the measurement window. GenerateViewModel attaches a new MeasureWindowViewModel
 * and a new ClipboardViewModel only when the matching DataContext is not already set. When the
 * window already has its view model, it instead restores the menu tab strip's horizontal scroll so
 * that the selected tab is in view. The tab control and its scroll viewer are found by a
 * depth-first walk of the visual tree.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Alsaren.Modules.ClipboardModule.View;
using Alsaren.Modules.MeasureModule.View;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.Shell.ClipboardModule;
using Alsaren.Presentation.Shell.MeasureModule.Menus;

namespace Alsaren.Presentation.Shell.MeasureModule
{
    public partial class MeasureWindow : FunctionWindow
    {
        public MeasureWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The dataContext argument is not read; the decision rests only on the window's current
        /// DataContext.
        /// </summary>
        public override void GenerateViewModel(object dataContext)
        {
            var viewModel = DataContext as MeasureWindowViewModel;
            if (viewModel == null)
            {
                DataContext = new MeasureWindowViewModel();
            }
            else
            {
                UiElementStateUpdate();
            }
            // The clipboard panel gets its own view model, independent of the window's, and keeps
            // an existing one.
            var clipboardVm = clipboardOnTouchPanel.DataContext as ClipboardViewModel;
            if (clipboardVm == null)
            {
                clipboardOnTouchPanel.DataContext = new ClipboardViewModel();
            }
        }

        /// <summary>
        /// Each lookup may find nothing, because the template may not be applied yet; then the
        /// method quietly does nothing.
        /// </summary>
        private void UiElementStateUpdate()
        {
            var menuControl = FindChild<MeasureMenuControl>(this);
            
            if (menuControl != null)
            {
                var alsarenTabControl = FindChild<AlsarenTabControl>(menuControl);

                if (alsarenTabControl != null)
                {
                    // Force the tabControl to be recalculated its layout.
                    alsarenTabControl.UpdateLayout(); 

                    // The tab width is read from the Width setter of the item container style, and
                    // the cast below needs that setter's value to be a boxed double.
                    var setter = alsarenTabControl.ItemContainerStyle.Setters.FirstOrDefault(x => (x is Setter) && ((Setter)x).Property.Name == "Width");
                    var alsarenScrollViewer = FindChild<AlsarenScrollViewer>(alsarenTabControl);
                    if (alsarenScrollViewer != null && setter != null)
                    {
                        // when switch between diff presets. the offset of scrollviewer will reset to 0.
                        AdjustHorizontalScrollDistance(alsarenScrollViewer, setter is Setter ? (double)(setter as Setter).Value : 0, alsarenTabControl);
                    }
                }
            }
        }

        /// <summary>
        /// The offset assumes that every tab has the same width and that the tabs start at offset
        /// 0.
        /// </summary>
        private void AdjustHorizontalScrollDistance(AlsarenScrollViewer alsarenScrollViewer, double itemWidth, AlsarenTabControl alsarenTabControl)
        {
            if (alsarenScrollViewer != null && itemWidth != 0 && alsarenTabControl != null)
            {
                // SelectedIndex 3 with an item width of 120 scrolls to offset 360; SelectedIndex
                // -1, when no tab is selected, would give a negative offset.
                alsarenScrollViewer.ScrollToHorizontalOffset(alsarenTabControl.SelectedIndex * itemWidth);
            }  
        }

        /// <summary>
        /// Depth-first and pre-order: each child is tested, then searched, before its next sibling,
        /// so the first match in that order is returned. The parent itself is never tested, and the
        /// result is null when nothing matches.
        /// </summary>
        private static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;

            T retFrameworkElement = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (!(child is T))
                {
                    retFrameworkElement = FindChild<T>(child);
                    if (retFrameworkElement != null)
                        break;
                }
                else
                {
                    retFrameworkElement = (T)child;
                    break;
                }
            }
            return retFrameworkElement;
        }
    }
}
