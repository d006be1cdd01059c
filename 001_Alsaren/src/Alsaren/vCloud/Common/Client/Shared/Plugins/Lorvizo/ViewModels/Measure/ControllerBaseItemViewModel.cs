/*
 * Drives one selectable item of the cross-guider controller for whichever drawing shape the draw
 * manager added last. The constructor subscribes to the draw manager's collection changes: each
 * Add rebinds the item to the new shape and lets the subclass reset itself, while Remove or Reset
 * hides the item. Executing SelectedCommand marks the item selected and asks the subclass to act
 * on the shape. The shape's end-guider event is routed to an overridable hook, and Dispose
 * detaches both subscriptions.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Input;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Measure
{
  public abstract class ControllerBaseItemViewModel : ViewModel
  {
    #region Fields

    private IPlatformManager _platformManager;
    private bool _isSelected;

    /// <summary>
    /// Null until the draw manager reports its first added drawing shape; subclasses dereference
    /// it, so they rely on an Add having happened first.
    /// </summary>
    protected IDrawingShape Shape;
    protected IDrawManager DrawManager;

    public ICommand SelectedCommand { get; set; }

    #endregion

    #region Properties

    public string Name { get; }

    public bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        if (_isSelected == value) return;
        _isSelected = value;
        OnPropertyChanged(nameof(IsSelected));
      }
    }

    #endregion

    #region Ctor

    protected ControllerBaseItemViewModel(string name)
    {
      _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
      DrawManager = AppManager.Instance.GetManager<IDrawManager>();
      DrawManager.CollectionChanged += OnCollectionChanged;
      Name = name;
      SelectedCommand = new RelayCommand(OnExecuteSelected);
    }

    #endregion

    #region Private Members

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.Action == NotifyCollectionChangedAction.Add)
      {
        // Only the first new item of the change is considered.
        IDrawingShape shape = e.NewItems[0] as IDrawingShape;
        if (Shape != null) Shape.EndCrossGuiderChanged -= OnEndCrossGuiderChanged;
        if (shape != null)
        {
          Shape = shape;
          // Lets the subclass reset its state for the fresh shape before that shape's end-guider
          // event is subscribed.
          OnNewShapeAssigned();
          Shape.EndCrossGuiderChanged += OnEndCrossGuiderChanged;
        }
      }
      else if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset)
      {
        IsVisible = false;
      }
    }

    protected abstract void ChangeSelectedCrossGuider();

    protected virtual void OnEndCrossGuiderActive()
    {
    }

    protected virtual void OnNewShapeAssigned()
    {
    }

    private void OnEndCrossGuiderChanged(object sender, EventArgs e)
    {
      OnEndCrossGuiderActive();
    }

    private void OnExecuteSelected()
    {
      IsSelected = true;
      ChangeSelectedCrossGuider();
      // On iOS the draw manager is asked to redraw explicitly after the guider change; other
      // platforms skip this call.
      if (_platformManager.OSType == OSType.IOS)
      {
        DrawManager.OnRefresh();
      }
    }

    #endregion

    #region Override Members

    public override void Dispose()
    {
      DrawManager.CollectionChanged -= OnCollectionChanged;
      if (Shape != null) Shape.EndCrossGuiderChanged -= OnEndCrossGuiderChanged;
      base.Dispose();
    }

    #endregion
  }
}
