/*
 * Code-behind for a comment text box that works with a term selector panel in the enclosing
 * ReportEditorWindow. ShowTerm toggles the panel's visibility. When it opens the panel, it marks
 * the section's text as focused and sets TermDiagnose.SelectIndex: 0 for a
 * DescriptionSectionViewModel, 1 for a SummarySectionViewModel. OnTermTextBoxGotFocus repeats that
 * marking only while the panel is already visible. Both methods find the window by walking up the
 * visual tree and do nothing when none is found.
 */
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section;
using vCloud.Windows.Helpers;
using vCloud.Windows.Utilities;
using vCloud.Windows.Views.Lorvizo.Report;

namespace vCloud.Windows.Views.Term
{
    /// <summary>
    /// Comment textbox view.
    /// </summary>
    public partial class CommentTextBoxView : UserControl
    {
	    /// <summary>
	    /// Initializes a new instance of the <see cref="CommentTextBoxView"/> class.
	    /// </summary>
	    public CommentTextBoxView()
        {
            InitializeComponent();
        }

		#region public method
	    /// <summary>
	    /// Shows the term.
	    /// </summary>
	    /// <param name="sender">Sender.</param>
	    /// <param name="e">Event.</param>
	    private void ShowTerm(object sender, RoutedEventArgs e)
		{
			// Without a ReportEditorWindow ancestor, for example before the control is placed in
			// that window's visual tree, the click has no effect.
			var reportWindow = this.FindVisualParent<ReportEditorWindow>();
			if (reportWindow != null)
			{
				// Acts as a toggle: a Visible panel becomes Hidden, and any other state, Hidden or
				// Collapsed, becomes Visible.
				if(reportWindow.TermViewSelector.Visibility != Visibility.Visible)
				{
					reportWindow.TermViewSelector.Visibility = Visibility.Visible;
					var reportEditor = reportWindow.DataContext as ReportEditorPageViewModel;
					if(reportEditor != null)
					{
						var diagnoseSectionViewModel = this.DataContext as DescriptionSectionViewModel;
						if (diagnoseSectionViewModel != null)
						{
							diagnoseSectionViewModel.IsTextFocused = true;
							reportEditor.TermDiagnose.SelectIndex = 0;
						}

						// If DataContext is neither section type, the panel still opens but
						// SelectIndex keeps its previous value.
						var summarySectionViewModel = this.DataContext as SummarySectionViewModel;
						if (summarySectionViewModel != null)
						{
							summarySectionViewModel.IsTextFocused = true;
							reportEditor.TermDiagnose.SelectIndex = 1;
						}
					}
				}
				else
				{
	                reportWindow.TermViewSelector.Visibility = Visibility.Hidden;
                }
			}
		}

		/// <summary>
		/// Raises the term textbox got focus event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event.</param>
		public void OnTermTextBoxGotFocus(object sender, RoutedEventArgs e)
		{
			var reportWindow = this.FindVisualParent<ReportEditorWindow>();
			if(reportWindow!=null)
			{
				// This return means focus alone never opens the panel; it only retargets a panel
				// that is already open.
				if(reportWindow.TermViewSelector.Visibility != Visibility.Visible)
				{
					return;
				}
				var reportEditorPageViewModel = reportWindow.DataContext as ReportEditorPageViewModel;
				if(reportEditorPageViewModel!=null)
				{
					var diagnoseSectionViewModel = this.DataContext as DescriptionSectionViewModel;
					if (diagnoseSectionViewModel != null)
					{
						diagnoseSectionViewModel.IsTextFocused = true;
						reportEditorPageViewModel.TermDiagnose.SelectIndex = 0;
					}

					var summarySectionViewModel = this.DataContext as SummarySectionViewModel;
					if (summarySectionViewModel != null)
					{
						summarySectionViewModel.IsTextFocused = true;
						reportEditorPageViewModel.TermDiagnose.SelectIndex = 1;
					}
				} 
			}
		}
		#endregion
	}
}
