/*
 * Code-behind for a terminal list that follows its page view model. When the model raises
 * TerminalRefresh, the list's inner ScrollViewer is scrolled back to the top. When the user
 * scrolls to the bottom, SearchMoreCommand runs to fetch further results. The handler is attached
 * in OnViewModelChanged and detached in OnClosedRequest through the stored _viewModel.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;
using vCloud.Windows.Utilities;
using System;
using System.Windows.Controls;

namespace vCloud.Windows.Views.AfterSales
{
  public partial class AfterSalesTerminalsView : ClientContentView
  {
    /// <summary>
    /// Kept so OnClosedRequest unsubscribes from the same instance OnViewModelChanged subscribed
    /// to.
    /// </summary>
    private AfterSalesPageViewModel _viewModel;

    public AfterSalesTerminalsView() => this.InitializeComponent();

    protected override void OnViewModelChanged()
    {
      this._viewModel = this.ViewModel as AfterSalesPageViewModel;
      if (this._viewModel != null)
        this._viewModel.TerminalRefresh += new EventHandler(this.OnTerminalRefresh);
      base.OnViewModelChanged();
    }

    /// <summary>
    /// Goes through MainDispatcher so the ScrollViewer is touched on the dispatcher thread; if
    /// TerminalList has no ScrollViewer child, the null-conditional call does nothing.
    /// </summary>
    private void OnTerminalRefresh(object sender, EventArgs e) => AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke((Action) (() => FindVisualChildHelper.FindVisualChild<ScrollViewer>(this.TerminalList)?.ScrollToTop()));

    private void ListBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      // Loads more only when the list can scroll (ScrollableHeight above 0) and VerticalOffset
      // equals ScrollableHeight, so a list shorter than its viewport never triggers a search.
      if (!(e.OriginalSource is ScrollViewer originalSource) || originalSource.ScrollableHeight <= 0.0 || !originalSource.ScrollableHeight.Equals(originalSource.VerticalOffset) || !(this.DataContext is AfterSalesPageViewModel dataContext))
        return;
      dataContext.SearchMoreCommand.Execute(null);
    }

    protected override void OnClosedRequest(object sender, EventArgs eventArgs)
    {
      if (this._viewModel != null)
        this._viewModel.TerminalRefresh -= new EventHandler(this.OnTerminalRefresh);
      base.OnClosedRequest(sender, eventArgs);
    }
  }
}
