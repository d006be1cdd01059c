/*
 * Code-behind for a modal window that executes its view model's ShowMoreCommand whenever its list
 * is scrolled exactly to the bottom.
 */
using System;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using vCloud.Windows.Views.Controls;
using Command = Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.ButtonCommand;

namespace vCloud.Windows.Views.Teaching
{
    ///<summary>
    /// Interaction logic for ClassApplicationListView.xaml
    ///</summary>
    public partial class ClassApplicationListView : ModalWindow
    {
        public ClassApplicationListView() : base(true)
        {
            InitializeComponent();

            CaptionElements = new System.Windows.FrameworkElement[] { Header };
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Events from any nested ScrollViewer bubble here, and sources that are not a
            // ScrollViewer are ignored.
            ScrollViewer sv = e.OriginalSource as ScrollViewer;
            if (sv != null)
            {
                // Content that fits without scrolling has a ScrollableHeight of 0, and an offset
                // of 0 would then count as the bottom on every event.
                if (sv.ScrollableHeight > 0)
                {
                    // Exact equality: a height of 400 with an offset of 400 triggers, while 399.5
                    // does not.
                    bool isBottom = sv.ScrollableHeight.Equals(sv.VerticalOffset);
                    if (isBottom)
                    {
                        ClassApplicationListViewModel vm = this.DataContext as ClassApplicationListViewModel;
                        // Nothing happens if the DataContext is not this view model type.
                        if (vm != null) ((Command)vm.ShowMoreCommand).Execute(null);
                    }
                }
            }            
        }
    }
}
