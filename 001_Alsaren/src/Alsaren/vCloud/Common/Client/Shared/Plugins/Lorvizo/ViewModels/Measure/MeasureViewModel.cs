/*
 * Runs the measure tool bar. Each command tells the draw manager which shape to start, undo, clear
 * or drop, and keeps two flags for which tool, line or area, is highlighted. Save and exit are not
 * handled here but raised as SaveSelected and ExitMeasure for the owning FeaturesViewModel.
 * OnMeasure is the entry point: it turns on IsMeasuring and starts with a straight line.
 */
using System;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Measure
{
  public class MeasureViewModel : ViewModel
  {
    #region Events

    public event EventHandler ExitMeasure;
    public event EventHandler SaveSelected;

    #endregion

    #region Fields

    private readonly IDrawManager _drawManager;
    private bool _isLineSelected;
    private bool _isAreaSelected;
    private bool _isMeasuring;

    #endregion

    #region Properties

    public bool IsLineSelected
    {
      get { return _isLineSelected; }
      set
      {
        if (_isLineSelected == value) return;
        _isLineSelected = value;
        OnPropertyChanged(nameof(IsLineSelected));
      }
    }

    public bool IsAreaSelected
    {
      get { return _isAreaSelected; }
      set
      {
        if (_isAreaSelected == value) return;
        _isAreaSelected = value;
        OnPropertyChanged(nameof(IsAreaSelected));
      }
    }

    public bool IsMeasuring
    {
      get { return _isMeasuring; }
      set
      {
        if (_isMeasuring == value) return;
        _isMeasuring = value;
        OnPropertyChanged(nameof(IsMeasuring));
      }
    }

    public ICommand DrawLineCommand { get; }
    public ICommand DrawAreaCommand { get; }
    public ICommand UndoCommand { get; }
    public ICommand ClearCommand { get; }
    public ICommand SaveCommand { get; }
    public ICommand ExitCommand { get; }

    /// <summary>
    /// Child view model that mirrors the drawn shapes; it subscribes to the draw manager when
    /// constructed.
    /// </summary>
    public ImageDrawingViewModel DrawingViewModel { get; }

    #endregion

    #region Ctor

    public MeasureViewModel()
    {
      _drawManager = AppManager.Instance.GetManager<IDrawManager>();
      DrawLineCommand = new RelayCommand(OnExecuteDrawLine);
      DrawAreaCommand = new RelayCommand(OnExecuteDrawArea);
      UndoCommand = new RelayCommand(OnExecuteUndo);
      ClearCommand = new RelayCommand(OnExecuteClear);
      SaveCommand = new RelayCommand(OnExecuteSaveImage);
      ExitCommand = new RelayCommand(OnExecuteExit);
      DrawingViewModel = new ImageDrawingViewModel();
    }

    #endregion

    #region Public Members

    public void OnMeasure()
    {
      IsMeasuring = true;
      OnExecuteDrawLine();
    }

    #endregion

    #region Private Members

    private void OnExecuteDrawLine()
    {
      _drawManager.StartNewShape(typeof (StraightLine));
      SetLineAndAreaState(true, false);
    }

    private void OnExecuteDrawArea()
    {
      _drawManager.StartNewShape(typeof (TraceArea));
      SetLineAndAreaState(false, true);
    }

    private void OnExecuteUndo()
    {
      // Undo and clear first unhighlight both tools, then call the draw manager's Undo or UndoAll
      // for drawing shapes.
      SetLineAndAreaState(false,false);
      _drawManager.Undo<IDrawingShape>();
    }

    private void OnExecuteClear()
    {
      SetLineAndAreaState(false, false);
      _drawManager.UndoAll<IDrawingShape>();
    }

    private void OnExecuteSaveImage()
    {
      SetLineAndAreaState(false, false);
      // Nothing happens here when nobody subscribes; FeaturesViewModel listens and runs its own
      // save path.
      SaveSelected?.Invoke(this,EventArgs.Empty);
    }

    private void OnExecuteExit()
    {
      IsMeasuring = false;
      SetLineAndAreaState(false, false);
      // Exit resets the flags and drops any unfinished shape before raising ExitMeasure, so the
      // handler sees the tool already closed.
      _drawManager.ClearCurrentShape<IDrawingShape>();
      ExitMeasure?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Callers pass at most one true value, so line and area are never highlighted together; undo,
    /// clear, save and exit pass false for both.
    /// </summary>
    private void SetLineAndAreaState(bool lineState,bool areaState)
    {
      IsLineSelected = lineState;
      IsAreaSelected = areaState;
    }

    #endregion
  }
}
