/*
 * Coordinates the comment, measure and evaluate modes of the image feature bar around a shared
 * playback view model. Commands pause playback, ask through ImageCanDrawChecked whether the image
 * may be drawn on, and switch mode flags so that turning one mode on turns the others off;
 * IsShowProgress is kept opposite to comment and measure mode. Save and exit events from the child
 * MeasureViewModel route back here.
 */
using System;
using System.Windows.Input;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Measure
{
  public class FeaturesViewModel : ViewModel
  {
    #region Events

    public event EventHandler<DrawableEventArgs> ImageCanDrawChecked;

    #endregion

    #region Fields

    private readonly IDrawManager _drawManager;
    private readonly IUIManager _uiManager;
    private PlayImageViewModel _playImageViewModel;
    private bool _isInComment;
    private bool _isInMeasure;
    private bool _isInEvaluate;
    private bool _isShowProgress;

    #endregion

    #region Properties

    public bool IsInComment
    {
      get { return _isInComment; }
      set
      {
        if (_isInComment == value) return;
        _isInComment = value;
        OnPropertyChanged(nameof(IsInComment));
      }
    }

    public bool IsInMeasure
    {
      get { return _isInMeasure; }
      set
      {
        if (_isInMeasure == value) return;
        _isInMeasure = value;
        OnPropertyChanged(nameof(IsInMeasure));
      }
    }

    public bool IsInEvaluate
    {
      get { return _isInEvaluate; }
      set
      {
        if (_isInEvaluate == value) return;
        _isInEvaluate = value;
        OnPropertyChanged(nameof(IsInEvaluate));
      }
    }

    public bool IsShowProgress
    {
      get { return _isShowProgress; }
      set
      {
        if (_isShowProgress == value) return;
        _isShowProgress = value;
        OnPropertyChanged(nameof(IsShowProgress));
      }
    }

    public ICommand MeasureCommand { get; }
    public ICommand SaveCommand { get; }
    public ICommand EvaluateCommand { get; }
    public ICommand WriteCommentCommand { get; }

    public MeasureViewModel MeasureViewModel { get; }

    public CommentsViewModel CommentsViewModel { get; }

    #endregion

    #region Constructor

    public FeaturesViewModel(PlayImageViewModel playViewModel)
    {
      _drawManager = AppManager.Instance.GetManager<IDrawManager>();
      _uiManager = AppManager.Instance.GetManager<IUIManager>();
      WriteCommentCommand = new RelayCommand(OnExecuteComment);
      MeasureCommand = new RelayCommand(OnExecuteMeasure);
      SaveCommand = new RelayCommand(OnExecuteSave);
      EvaluateCommand = new RelayCommand(OnExecuteEvaluate);
      MeasureViewModel = new MeasureViewModel();
      MeasureViewModel.ExitMeasure += OnExitMeasure;
      MeasureViewModel.SaveSelected += OnSaveSelected;
      CommentsViewModel = new CommentsViewModel();
      _playImageViewModel = playViewModel;

      // Starts with no mode active, so the progress display is shown.
      IsShowProgress = true;
    }

    #endregion

    #region Private Members

    private void OnSaveSelected(object sender, EventArgs e)
    {
      OnExecuteSave();
    }

    /// <summary>
    /// The owning page calls this on a display channel change and on disposal to drop the drawn
    /// shapes.
    /// </summary>
    public void ClearMeasures()
    {
      _drawManager.Clear();
    }

    private void OnExitMeasure(object sender, EventArgs e)
    {
      IsInMeasure = false;
      IsShowProgress = true;
    }

    private void OnExecuteSave()
    {
      // Saving needs a frame index of zero or more; with a negative PlayIndex the command does
      // nothing.
      if (_playImageViewModel.PlayIndex < 0) return;
      // The unfinished current shape is dropped before saving; playback is paused around the save
      // and resumed through PlayCommand only if it was playing before.
      _drawManager.ClearCurrentShape<IDrawingShape>();
      var isPlaying = false;
      if (_playImageViewModel.IsPlaying)
      {
        isPlaying = true;
        Pause();
      }
      _drawManager.SaveDrawedImage();
      if (isPlaying)
      {
        _playImageViewModel.PlayCommand.Execute(null);
      }
    }

    private void OnExecuteComment()
    {
      try
      {
        Pause();
        // A second press while commenting closes the comment and shows progress again, without
        // checking whether the image is drawable.
        if (IsInComment)
        {
          IsInComment = false;
          CommentsViewModel.CompleteComment();
          IsShowProgress = true;
          return;
        }
        if (GetDrawableStatus() == false)
        {
          _uiManager.ShowHintMessage("DoNotSupportCommentKind");
          return;
        }
        CommentsViewModel.RefreshText();
        // IsInComment is false at this point, so SetCommentState turns comment mode on and hides
        // progress.
        SetCommentState();
      }
      catch
      {

      }
    }

    private void OnExecuteMeasure()
    {
      Pause();
      if (IsInComment)
      {
        IsInComment = false;
        // An open comment is completed before the drawable check, so it is closed even when
        // measuring is then refused.
        CommentsViewModel.CompleteComment();
      }
      if (GetDrawableStatus() == false)
      {
        _uiManager.ShowHintMessage("DoNotSupportMeasureKind");
        return;
      }
      SetMeasureState(true);
      MeasureViewModel.OnMeasure();
    }

    /// <summary>
    /// Raises ImageCanDrawChecked with a null sender and a fresh argument for handlers to fill in;
    /// the result is whatever CanDrawable holds after the handlers ran.
    /// </summary>
    private bool GetDrawableStatus()
    {
      var arg = new DrawableEventArgs();
      ImageCanDrawChecked?.Invoke(null,arg);
      if (arg.CanDrawable == false)
      {
        return false;
      }
      return true;
    }

    private void OnExecuteEvaluate()
    {
      SetEvaluateState(true);
    }

    /// <summary>
    /// Toggles comment mode: from false it becomes true, IsShowProgress becomes false and measure
    /// and evaluate are cleared; toggling off changes only IsInComment and IsShowProgress.
    /// </summary>
    private void SetCommentState()
    {
      IsInComment = !IsInComment;
      IsShowProgress = !IsInComment;
      if (IsInComment)
      {
        IsInMeasure = false;
        IsInEvaluate = false;
      }
    }

    private void SetMeasureState(bool state)
    {
      IsInMeasure = state;
      IsShowProgress = !state;
      if (state)
      {
        IsInComment = false;
        IsInEvaluate = false;
      }
    }

    private void SetEvaluateState(bool state)
    {
      IsInEvaluate = state;
      if (state)
      {
        IsInComment = false;
        IsInMeasure = false;
      }
    }

    private void Pause()
    {
      _playImageViewModel.PauseCommand.Execute(null);
    }

    #endregion

    public override void Dispose()
    {
      MeasureViewModel.ExitMeasure -= OnExitMeasure;
      MeasureViewModel.SaveSelected -= OnSaveSelected;
      CommentsViewModel.Dispose();
      MeasureViewModel.Dispose();
      base.Dispose();
    }
  }
}
