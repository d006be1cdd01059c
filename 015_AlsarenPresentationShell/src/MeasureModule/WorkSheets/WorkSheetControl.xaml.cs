/*
 * Code-behind for the worksheet view, which stacks four tree-list sections inside one
 * ListScrollViewer. On scroll it decides which section's pinned header row to show, picking the
 * first visible section that has scrolled under the top edge. It shows a placeholder header when
 * none qualifies. The file also holds a multi-value converter that turns three node flags into a
 * Visibility. The converter is exposed as a markup extension backed by one static instance.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.Modules.MeasureModule.View.WorkSheets;
using System.Windows.Input;
using Alsaren.Models.Base.Utilities;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.ViewModels.Measurement;

#endregion

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    /// <summary>
    /// Interaction logic for WorkSheetControl.xaml
    /// </summary>
    public partial class WorkSheetControl : WorkSheetControlBase
    {
        #region Fields

        /// <summary>
        /// Created before InitializeComponent so that scroll events raised while the XAML loads
        /// find it ready.
        /// </summary>
        private readonly ProcessingBreaker _breaker;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="WorkSheetControl" /> class.
        /// </summary>
        public WorkSheetControl()
        {
            _breaker = new ProcessingBreaker();
            InitializeComponent();
        }

        #endregion

        #region Methods
        // ReSharper disable RedundantAssignment
        private void ScrollViewer_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Skipped while the breaker reports Paused. UpdateVisibility opens a PauseProcessing
            // scope around its work, so scroll changes that happen during that scope do not start
            // another update.
            if (!_breaker.Paused)
            {
                UpdateVisibility();
            }
        }

        /// <summary>
        /// Recomputes which of the four section headers is shown. It starts with all four
        /// collapsed, then marks as visible only the first visible section whose edges straddle the
        /// top of the scroll viewer. Each header is set from that result, and the placeholder
        /// appears only if no header was made visible.
        /// </summary>
        protected override void UpdateVisibility()
        {
            using (_breaker.PauseProcessing())
            {
                try
                {


                    // Every section starts Collapsed, so at most one entry is switched to Visible
                    // by the loop below.
                    var showMap = new Dictionary<TreeListView, System.Windows.Visibility>()
                        {
                            {OBStatisticsItems, System.Windows.Visibility.Collapsed},
                            {BPSItems, System.Windows.Visibility.Collapsed},
                            {OBItems, System.Windows.Visibility.Collapsed},
                            {NormalItems, System.Windows.Visibility.Collapsed}
                        };

                    // Pairs each header presenter with the tree list whose visibility decides it.
                    var headerMap = new Dictionary<GridViewHeaderRowPresenter, TreeListView>()
                        {
                            {OBStatisticsHeader, OBStatisticsItems},
                            {BPSHeader, BPSItems},
                            {OBItemsHeader, OBItems},
                            {NormalItemsHeader, NormalItems}

                        };

                    // The loop walks a separate list of the keys so that showMap's values can be
                    // changed inside it. The first qualifying section in this order wins.
                    var keys = new List<TreeListView>(showMap.Keys);

                    foreach (TreeListView item in keys)
                    {
                        if (item.Visibility == Visibility.Visible)
                        {
                            // TransformToAncestor throws InvalidOperationException if the list is
                            // not inside ListScrollViewer. The catch below then ends the update.
                            var trans = (item.TransformToAncestor(ListScrollViewer) as GeneralTransform);
                            // topPoint is the list's bottom edge and coordinate is its top edge,
                            // both in scroll-viewer coordinates, where negative Y is above the
                            // visible area.
                            var topPoint = trans.Transform(new Point(0, item.ActualHeight));
                            var coordinate = trans.Transform(new Point(0, 0));

                            // Uses the headerRow element's height H. The bottom edge must lie
                            // below -H/2, and the top edge must be above -H/3 unless this is
                            // OBStatisticsItems. For example, with H = 30, a list spanning -200 to
                            // 50 qualifies, while a list whose top is at +5 qualifies only if it
                            // is OBStatisticsItems.
                            if (topPoint.Y > -headerRow.ActualHeight / 2
                                && (item == OBStatisticsItems
                                    || coordinate.Y < -headerRow.ActualHeight / 3))
                            {
                                showMap[item] = System.Windows.Visibility.Visible;
                                // Stops at the first match, so only one header can be shown.
                                break;
                            }
                        }
                    }

                    var anyHeaderShowing = false;

                    foreach (var pair in headerMap)
                    {
                        var headerRow = pair.Key;
                        var key = headerMap[headerRow];
                        // Each header takes the visibility just computed for its paired list.
                        headerRow.Visibility = showMap[key];
                        if (headerRow.Visibility == Visibility.Visible)
                        {
                            anyHeaderShowing = true;
                        }
                    }

                    // The placeholder fills the header area only when none of the four headers is
                    // visible.
                    HeaderPlaceholder.Visibility = anyHeaderShowing
                                                       ? System.Windows.Visibility.Collapsed
                                                       : System.Windows.Visibility.Visible;
                }
                catch (Exception)
                {

                }
            }
        }

        private void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the event handled stops it from reaching the ScrollViewer, which would
            // otherwise scroll to bring the requesting element into view.
            e.Handled = true;
        }

        #endregion
    }

    /// <summary>
    /// Multi-value converter, usable directly as a markup extension. It expects three booleans in
    /// order: visible to the view model, copying, and fetus element. It returns a Visibility.
    /// </summary>
    public class WorkSheetNodeIsVisibleConverterExtension : MarkupExtension, IMultiValueConverter
    {
        public WorkSheetNodeIsVisibleConverterExtension()
        {
        }

        #region Static Fields

        /// <summary>
        /// Set once by the static constructor and returned by every ProvideValue call.
        /// </summary>
        public static WorkSheetNodeIsVisibleConverterExtension Converter { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes static members of the <see cref="WorkSheetNodeIsVisibleConverterExtension" /> class.
        /// </summary>
        static WorkSheetNodeIsVisibleConverterExtension()
        {
            Converter = new WorkSheetNodeIsVisibleConverterExtension();
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     When implemented in a derived class, returns an object that is provided as the
        ///     value of the target property for this markup extension.
        /// </summary>
        /// <param name="serviceProvider">A service provider helper that can provide services for the markup extension.</param>
        /// <returns>
        ///     The object value to set on the property where the extension is applied.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Every XAML use of the extension receives this same static converter rather than the
            // instance XAML created.
            return Converter ?? (Converter = new WorkSheetNodeIsVisibleConverterExtension());
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A value that is not a bool, such as DependencyProperty.UnsetValue, makes the
                // cast throw. Fewer than three values throws an index error. Both end in the
                // Collapsed result below.
                var isVisibleToVm = (bool) values[0];
                var isCopying = (bool) values[1];
                var isFetusElement = (bool) values[2];


                // Visible to the view model: shown unless copying. Not visible: shown only for
                // fetus elements. So the inputs (true, false, any) give Visible, (true, true, any)
                // give Collapsed, and (false, any, true) give Visible.
                if (isVisibleToVm)
                {
                    return isCopying ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                }
                else
                {
                    return isFetusElement ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception)
            {
                // Any failure in reading the inputs hides the node.
                return System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Always throws, so the converter works only in bindings that never write back to their
        /// sources.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
