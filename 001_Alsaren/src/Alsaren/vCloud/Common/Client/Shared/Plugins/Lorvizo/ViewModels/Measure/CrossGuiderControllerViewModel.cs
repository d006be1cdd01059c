/*
 * Holds the three cross-guider controller items (start, end and complete, in that order) and keeps
 * the selection exclusive among them. Each item is created through a helper that subscribes to its
 * property changes. When one item turns selected, every item of a different runtime type is
 * deselected. Dispose detaches from each item and disposes it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Measure
{
  public class CrossGuiderControllerViewModel : ViewModel
  {
    #region Properties

    public ObservableCollection<ControllerBaseItemViewModel> ControllerItems { get; }

    #endregion

    #region Ctor

    public CrossGuiderControllerViewModel()
    {
      ControllerItems = new ObservableCollection<ControllerBaseItemViewModel>();
      var startItem = CreateControllerItem<StartItemControllerViewModel>();
      var endItem = CreateControllerItem<EndItemControllerViewModel>();
      var completeItem = CreateControllerItem<CompleteItemControllerViewModel>();
      ControllerItems.Add(startItem);
      ControllerItems.Add(endItem);
      ControllerItems.Add(completeItem);
    }

    #endregion

    #region Private Members

    private T CreateControllerItem<T>() where T : ControllerBaseItemViewModel, new()
    {
      var item = new T();
      item.PropertyChanged += OnIsSelectedChanged;
      return item;
    }

    private void OnIsSelectedChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(ControllerBaseItemViewModel.IsSelected))
      {
        var controllerItem = sender as ControllerBaseItemViewModel;
        if (controllerItem != null && controllerItem.IsSelected)
        {
          // Deselecting raises further IsSelected changes, but those arrive with IsSelected false
          // and are ignored, so nothing recurses; items that are already false raise nothing
          // because of the setter's equality check.
          foreach (
            var item in ControllerItems.Where(m => m.GetType() != sender.GetType()))
            item.IsSelected = false;
        }
      }
    }

    #endregion

    #region Override Members

    public override void Dispose()
    {
      foreach (var item in ControllerItems)
      {
        item.PropertyChanged -= OnIsSelectedChanged;
        item.Dispose();
      }
      base.Dispose();
    }

    #endregion
  }
}
