/*
 * Keeps the results list scrolled to its end as results arrive. When the DataContext changes, the
 * FeatureResults subscription moves from the old view model to the new one. An addition to
 * FeatureResults scrolls to the end. If the last node is then an IMT node, the control also
 * listens to that node's Results, scrolls again when a result is added there, and unsubscribes on
 * that collection's first change of any kind.
 */
using Alsaren.vCloud.Common.Client;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Results;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Results
{
    public partial class CarotidResultsControl : UserControl
    {
        public CarotidResultsControl()
        {
            InitializeComponent();
            DataContextChanged += OnResultsControlDataContextChanged;
        }

        /// <summary>
        /// Unsubscribing the old view model stops a replaced DataContext from still driving scrolls
        /// in this control.
        /// </summary>
        private void OnResultsControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is CarotidResultsControlViewModel oldViewModel)
            {
                oldViewModel.FeatureResults.CollectionChanged -= OnFeatureResultsCollectionChanged;
            }

            if (e.NewValue is CarotidResultsControlViewModel newViewModel)
            {
                newViewModel.FeatureResults.CollectionChanged += OnFeatureResultsCollectionChanged;
            }
        }

        private void OnFeatureResultsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                ScrollToEnd();
            }

            if (sender is ObservableCollection<CarotidBaseNodeViewModel> nodes)
            {
                // Only the last node is watched, because a newly added IMT node is expected at the
                // end of the list.
                if (nodes.LastOrDefault() is CarotidIMTNodeViewModel lastOrDefault)
                {
                    lastOrDefault.Results.CollectionChanged += OnResultsCollectionChanged;
                }
            }
        }

        /// <summary>
        /// Each subscription lasts for one change: the handler removes itself whatever the action,
        /// so only an Add scrolls and later changes are ignored.
        /// </summary>
        private void OnResultsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                ScrollToEnd();
            }

            var observableCollection = (ObservableCollection<CarotidFeatureNodeViewModel>)sender;
            observableCollection.CollectionChanged -= OnResultsCollectionChanged;
        }

        private void ScrollToEnd()
        {
            // Looks the scroll viewer up by its template part name; if the template has no
            // PART_ScrollViewer, nothing scrolls.
            if (ResultItems.Template.FindName("PART_ScrollViewer", ResultItems) is ScrollViewer scrollViewer)
            {
                scrollViewer.ScrollToEnd();
            }
        }
    }
}
