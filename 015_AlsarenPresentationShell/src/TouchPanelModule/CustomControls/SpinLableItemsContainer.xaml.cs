/*
 * Hides this container when the theme resource ModePanel.BottomKeysCanvas.Visibility holds a value
 * other than Collapsed. Otherwise the container keeps its default visibility.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CustomControls
{
    /// <summary>
    /// SpinLableItemsContainer.xaml 的交互逻辑
    /// </summary>
    public partial class SpinLableItemsContainer : UserControl
    {
        public SpinLableItemsContainer()
        {
            InitializeComponent();
            Visibility visibility;
            try
            {
                // A missing resource returns null, and unboxing null to Visibility throws. The
                // catch then treats the value as Collapsed.
                visibility = (Visibility)this.TryFindResource("ModePanel.BottomKeysCanvas.Visibility");
            }
            catch(Exception)
            {
                visibility = Visibility.Collapsed;
            }

            
            // Inverse mapping: a Visible or Hidden resource value collapses this container, while
            // Collapsed or a missing resource leaves it shown.
            if (visibility != Visibility.Collapsed)
            {
                this.Visibility = Visibility.Collapsed;
            }
        }
    }
}
