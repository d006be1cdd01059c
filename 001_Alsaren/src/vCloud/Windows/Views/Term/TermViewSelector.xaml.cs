/*
 * Turns clicks in the term lists into text inside a report editor. Each click handler walks up the
 * visual tree to find the hosting editor window, either a new-report editor or a
 * consultation-report editor. It then takes the clicked item from its ListBoxItem's DataContext
 * and writes the item's text into the editor's current TermTextViewModel. A term click can also
 * add the term's summary to the report summary view, through UpdateSummaryByDescription. The close
 * button hides the selector.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using Alsaren.vCloud.Report.Interfaces;
using Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels;
using vCloud.Windows.Helpers;
using vCloud.Windows.Views.Lorvizo.Report;
using vCloud.Windows.Views.ReportTemplate;

namespace vCloud.Windows.Views.Term
{
    public partial class TermViewSelector : UserControl
    {
        public TermViewSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is a preview (tunnelling) handler, so it runs before the ListBox handles the click,
        /// and clicking an already selected term inserts its text again.
        /// </summary>
        private void LstItems_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The two window lookups are independent blocks with the same steps. Whichever window
            // encloses this control supplies the view model and the summary views.
            var newReport = UIHelper.FindVisualParent<NewReportEditorWindow>(this);

            if (newReport != null)
            {
                var viewModel = newReport.DataContext as NewReportEditorPageViewModel;
                var summaryViews = UIHelper.FindVisualChildren<ReportSummartyTextView>(newReport).ToList();

                // OriginalSource is the innermost element hit, such as text inside the item
                // template, so the code walks up to the ListBoxItem to reach the bound term.
                if (e.OriginalSource is DependencyObject source)
                {
                    var parent = UIHelper.FindVisualParent<ListBoxItem>(source);

                    if (parent != null)
                    {
                        var item = parent.DataContext as TermItemViewModel;

                        if (item != null)
                        {
                            // Report Summary  TextView
                            var summTermTextViewModel = (summaryViews.FirstOrDefault(t => t.DataContext is TermTextViewModel summCtrl &&
                             ElementTag.ReportSummary.Equals(summCtrl.Tag))?.DataContext as TermTextViewModel);


                            // The summary lookup above takes the first summary view whose
                            // TermTextViewModel is tagged ReportSummary, or null if there is none.
                            var termTextViewModel = viewModel?.CurrentElement as TermTextViewModel;


                            // The term's description goes to the current element whenever that
                            // element is a TermTextViewModel, whatever its tag.
                            termTextViewModel?.UpdateDiagnoseTerm(item.ItemDescription);

                            // The summary is updated only while the current element is the focused
                            // report description. For example, clicking a term while typing the
                            // description inserts its description there and appends its summary to
                            // the summary box.
                            if (termTextViewModel != null && (ElementTag.ReportDescription.Equals
                                (termTextViewModel.Tag) && termTextViewModel.IsTextFocused))
                            {
                                UpdateSummaryByDescription(summTermTextViewModel, item.ItemSummary);
                            }
                        }
                    }
                }
            }

            // Same steps for the consultation report editor, which uses its own view model type.
            var report = UIHelper.FindVisualParent<ConsultationReportEditorWindow>(this);

            if (report != null)
            {
                var viewModel = report.DataContext as ConsultationReportEditorPageViewModel;
                var summaryViews = UIHelper.FindVisualChildren<ReportSummartyTextView>(report).ToList();

                if (e.OriginalSource is DependencyObject source)
                {
                    var parent = UIHelper.FindVisualParent<ListBoxItem>(source);

                    if (parent != null)
                    {
                        var item = parent.DataContext as TermItemViewModel;

                        if (item != null)
                        {
                            // Report Summary  TextView
                            var summTermTextViewModel = (summaryViews.FirstOrDefault(t => t.DataContext is TermTextViewModel summCtrl &&
                             ElementTag.ReportSummary.Equals(summCtrl.Tag))?.DataContext as TermTextViewModel);


                            var termTextViewModel = viewModel?.CurrentElement as TermTextViewModel;


                            termTextViewModel?.UpdateDiagnoseTerm(item.ItemDescription);

                            if (termTextViewModel != null && (ElementTag.ReportDescription.Equals
                                (termTextViewModel.Tag) && termTextViewModel.IsTextFocused))
                            {
                                UpdateSummaryByDescription(summTermTextViewModel, item.ItemSummary);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For a click in the summary list, the clicked TermItemSummaryViewModel's Summary text
        /// goes into the current text element. No second view is updated.
        /// </summary>
        private void LstSummaryItems_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var newReport = UIHelper.FindVisualParent<NewReportEditorWindow>(this);

            if (newReport != null)
            {
                var viewModel = newReport.DataContext as NewReportEditorPageViewModel;
                var summaryViews = UIHelper.FindVisualChildren<ReportSummartyTextView>(newReport).ToList();

                if (e.OriginalSource is DependencyObject source)
                {
                    var parent = UIHelper.FindVisualParent<ListBoxItem>(source);

                    if (parent != null)
                    {
                        var item = parent.DataContext as TermItemSummaryViewModel;

                        if (item != null)
                        {
                            var termTextViewModel = viewModel?.CurrentElement as TermTextViewModel;
                            termTextViewModel?.UpdateDiagnoseTerm(item.Summary);
                        }
                    }
                }
            }


            var report = UIHelper.FindVisualParent<ConsultationReportEditorWindow>(this);

            if (report != null)
            {
                var viewModel = report.DataContext as ConsultationReportEditorPageViewModel;
                var summaryViews = UIHelper.FindVisualChildren<ReportSummartyTextView>(report).ToList();

                if (e.OriginalSource is DependencyObject source)
                {
                    var parent = UIHelper.FindVisualParent<ListBoxItem>(source);

                    if (parent != null)
                    {
                        var item = parent.DataContext as TermItemSummaryViewModel;

                        if (item != null)
                        {
                            var termTextViewModel = viewModel?.CurrentElement as TermTextViewModel;
                            termTextViewModel?.UpdateDiagnoseTerm(item.Summary);
                        }
                    }
                }
            }
        }


        // update summary textbox by description selected item
        private void UpdateSummaryByDescription(TermTextViewModel termTextViewModel, string summary)
        {
            // A missing summary view is ignored, so the description update still stands on its
            // own.
            if (termTextViewModel == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(termTextViewModel.Value))
            {
                termTextViewModel.Value = summary;
            }
            else
            {
                // The duplicate check is a substring test. With Value "Fever" + NewLine + "Cough",
                // the summary "Cough" leaves Value unchanged, while "Rash" produces "Fever" +
                // NewLine + "Cough" + NewLine + "Rash".
                if (!termTextViewModel.Value.Contains(summary))
                {
                    termTextViewModel.Value = termTextViewModel.Value + System.Environment.NewLine + summary;
                }
            }
            // Moves the caret to the end of the text, so further typing continues after the added
            // summary.
            termTextViewModel.SelectionStart = termTextViewModel.Value.Length;
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            // Collapsed also frees the selector's layout space, unlike Hidden.
            Visibility = Visibility.Collapsed;
        }
    }
}
