/*
 * Backs the measurement display page for one exam record. It loads the record by id, builds
 * patient info rows and creates the playback, features, grading and cross-guider child view
 * models. The features view model shares the page's PlayImageViewModel, so its commands can pause
 * and resume playback. Closing the grade view ends evaluate mode, and a change of display channel
 * clears all measures. Dispose stops playback, closes the current channel, then disposes the
 * children.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Measure
{
  public class MeasureDisplayPageViewModel : AlsarenDisplayPageViewModel
  {
    #region Fields

    private string _title;
    private bool _isMovie;
    private bool _saveSuccess;

    #endregion

    #region Properties

    public string Title
    {
      get { return _title; }
      set
      {
      if(_title==value)return;
        _title = value;
        OnPropertyChanged(nameof(Title));
      }
    }

    public bool IsMovie
    {
      get { return _isMovie; }
      set
      {
        if (_isMovie == value) return;
        _isMovie = value;
       OnPropertyChanged(nameof(IsMovie));
      }
    }

    public bool SaveSuccess
    {
      get { return _saveSuccess; }
      set
      {
        if(_saveSuccess==value)return;
        _saveSuccess = value;
        OnPropertyChanged(nameof(SaveSuccess));
      }
    }

    public ExamRecordViewModel RecordViewModel { get; }

    public FeaturesViewModel FeaturesViewModel { get; }

    public ImageGradePageViewModel GradeViewModel { get; }

    public PlayImageViewModel PlayViewModel { get; }

    public ObservableCollection<PatientInfoViewModel<string>> PatientInfos { get; private set; }

    public CrossGuiderControllerViewModel CrossGuiderViewModel { get; }

    #endregion

    #region Ctor
    
    public MeasureDisplayPageViewModel(ExamDataViewModel dataViewModel) : base(null)
    {
      var record = AppManager.Instance.GetManager<IExamRecordManager>().GetExamRecordById(dataViewModel.Model.ExamRecordId);
      InitializePatientInfos(dataViewModel.PatienInfoProperties);
      CrossGuiderViewModel= new CrossGuiderControllerViewModel();
      RecordViewModel = new ExamRecordViewModel(record);
      PlayViewModel= new PlayImageViewModel();
      FeaturesViewModel= new FeaturesViewModel(PlayViewModel);
      GradeViewModel= new ImageGradePageViewModel(dataViewModel.Model);
      GradeViewModel.ClosedRequest += OnClosedRequest;
      IsMovie = dataViewModel.IsCine;
      // Title and IsMovie both come from IsCine: a cine exam shows the translated "Video" title,
      // otherwise "Images".
      Title = dataViewModel.IsCine ? TranslateHelper.Translate("Video") : TranslateHelper.Translate("Images");
      ChannelManager.CurrentDisplayChannelChanged += OnCurrentDisplayChannelChanged;
    }

    #endregion

    #region Private Members

    private void OnClosedRequest(object sender, EventArgs e)
    {
      // Grading runs in evaluate mode, so a close request from the grade view clears that flag.
      FeaturesViewModel.IsInEvaluate = false;
    }

    private void OnCurrentDisplayChannelChanged(object sender, EventArgs e)
    {
      FeaturesViewModel.ClearMeasures();
    }

    /// <summary>
    /// Replaces PatientInfos with one row per property, in input order, using the property's Name
    /// for the row and its Value as the row value.
    /// </summary>
    private void InitializePatientInfos(IEnumerable<PatienInfoProperty> patientPropertys)
    {
      PatientInfos = new ObservableCollection<PatientInfoViewModel<string>>();
      foreach (var patientProperty in patientPropertys)
      {
        PatientInfos.Add(new PatientInfoViewModel<string>(patientProperty.Name) { Value = patientProperty.Value });
      }
    }


    #endregion

    #region Override Members

    public override async void Dispose()
    {
      PlayViewModel.StopPlaying();
      // The channel handler is removed before the close, so any channel change raised while
      // closing does not reach it; measures are cleared explicitly afterwards.
      ChannelManager.CurrentDisplayChannelChanged -= OnCurrentDisplayChannelChanged;
      // Everything below runs only after the channel close has completed.
      await ChannelManager.CloseCurrentDisplayChannelAsync();
      GradeViewModel.ClosedRequest -= OnClosedRequest;
      FeaturesViewModel.ClearMeasures();
      PlayViewModel.Dispose();
      FeaturesViewModel.Dispose();
      GradeViewModel.Dispose();
      RecordViewModel.Dispose();
      base.Dispose();
    }

    #endregion
  }
}
