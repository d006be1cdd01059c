/*
 * Wraps one comment string as a selectable entry whose SelectCommand notifies listeners through
 * Clicked and then marks the entry selected.
 */
using System;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Measure
{
  public class CustomCommentViewModel : ViewModel
  {
    #region Events

    public event EventHandler Clicked;

    #endregion

    #region Fields

    private bool _isSelect;

    #endregion

    #region Properties

    public bool IsSelect
    {
      get { return _isSelect; }
      set
      {
        if(_isSelect== value) return;
        _isSelect = value;
        OnPropertyChanged(nameof(IsSelect));
      }
    }

    public string Comment { get; }

    public ICommand SelectCommand { get; }

    #endregion

    #region Ctor

    public CustomCommentViewModel(string comment)
    {
      Comment = comment;
      SelectCommand = new RelayCommand(OnExecuteSelect);
    }

    #endregion

    #region Private Members

    private void OnExecuteSelect()
    {
      // Clicked is raised before IsSelect changes, so handlers still see the previous state;
      // nothing in this class sets IsSelect back to false.
      Clicked?.Invoke(this,EventArgs.Empty);
      IsSelect = true;
    }

    #endregion

  }
}
