/*
 * Drives the quality-control scoring page for one exam image. It lists the QC records the server
 * holds for the image and lets the current account enter five item scores and an opinion. It
 * submits them either as a new record or as an edit of the account's existing one. Each score
 * setter checks and formats its input, then recomputes the summed total in ComprehensiveScoreEdit.
 * Initialize must run first, because refreshing and submitting use the image id and display
 * channel it stores. The Lorvizo part of the client manager is shared state: its IfShowTextBox
 * value controls the input area, its LoadOpinionIntoTextbox flag chooses edit over add, and its
 * events trigger reloads or load-for-edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization.Json;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using System.Collections.ObjectModel;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels; // was vCloud.Video.Management.ViewModels, which no version holds
using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDatas;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo;
using Alsaren.Infrastructure.Utilities;
using System.Text.RegularExpressions;
using Alsaren.IUS.Common.Utilities;
using TranslateHelper = Alsaren.IUS.Common.Utilities.TranslateHelper;
using Newtonsoft.Json;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels
{
    public class QCScrorePageViewModel : BasePageViewModel, IQCScrorePageViewModel
    {
        ObservableCollection<QCRecord> _qcRecords;
        IPlatformManager _platFormManager;
        private readonly IvCloudClientManager _vCloudClientManager;

        private ILocalDataManager localDataManager;
        /// <summary>
        /// Id of the image whose QC records are shown and submitted; only Initialize sets it.
        /// </summary>
        string SelectedImgId;
        string AccountId;
        /// <summary>
        /// Result of the latest refreshQCList fetch. The edit path of submitting checks it to see
        /// whether this account already had a record.
        /// </summary>
        GetQCDataByIdResult GetQCDataByIdResult;
        private string _qcOpnion;
        /// <summary>
        /// Holds the visibility text copied from the Lorvizo client, "Visible" or "Collapsed" as
        /// set in this class.
        /// </summary>
        private string _ifShowTextBox;
        IExamDataManager examDataManager;

        public bool IsBusy
        {
            get; set;
        }

        public string Description
        {
            get;set;
        }

        public event EventHandler ClosedRequest;

        public ButtonCommand CloseQCCommand { get; }

        public ButtonCommand SubmitCommand { get; set; }

        public IUIManager uIManager { get; }

        /// <summary>
        /// The setter raises no PropertyChanged, so bindings only follow changes inside the
        /// collection, not a replacement of it.
        /// </summary>
        public ObservableCollection<QCRecord> QCRecords
        {
            get { return _qcRecords; }
            set
            {
                if (_qcRecords != value)
                {
                    _qcRecords = value;
                }
            }
        }

        public string QCOpinion
        {
            get { return this._qcOpnion; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                if (this._qcOpnion != value)
                {
                    this._qcOpnion = value;
                }
                this.OnPropertyChanged(() => this.QCOpinion);
            }
        }

        public string IfShowTextBox
        {
            get { return this._ifShowTextBox; }
            set
            {
                if (this._ifShowTextBox != value)
                {
                    this._ifShowTextBox = value;
                }
                this.OnPropertyChanged(() => this.IfShowTextBox);
            }
        }

        private IDisplayChannel _displayChannel { get; set; }

        /// <summary>
        /// Each of the five score setters raises this after storing a new value. The constructor
        /// wires it to the handler that recomputes ComprehensiveScoreEdit.
        /// </summary>
        private event EventHandler OnScoreCHangedHandler;
        private string _imageSharpnessScore;
        private string _imageMarkerScore;
        private string _imageBodyMarkScore;
        private string _centerImageScore;
        private string _positiveLesionMeasurementScore;
        private string _comprehensiveScore;
        /// <summary>
        /// Total of the five item scores computed here. Submitting reports this value, not
        /// ComprehensiveScore, as the exam's current QC score.
        /// </summary>
        private string _comprehensiveScoreEdit;

        public string ImageSharpnessScore
        {
            get { return this._imageSharpnessScore; }
            set
            {
                // Only a changed value is processed. Valid input is stored with one decimal, so
                // "8" becomes "8.0", and entering "8" again still differs from the stored "8.0"
                // and is reformatted. Input such as "-1" or "abc" is stored as an empty string.
                // The total is recomputed before this property notifies.
                if (this._imageSharpnessScore != value)
                {
                    if (IsNumber(value))
                    {
                        this._imageSharpnessScore = this.FormatString(value);
                    }
                    else
                    {
                        this._imageSharpnessScore = "";
                    }
                    this.OnScoreCHangedHandler?.Invoke(this, null);
                    this.OnPropertyChanged(() => this.ImageSharpnessScore);
                }
            }
        }

        public string ImageMarkerScore
        {
            get { return this._imageMarkerScore; }
            set
            {
                // Same rule as ImageSharpnessScore: validate, store formatted or blank, recompute
                // the total, then notify.
                if (this._imageMarkerScore != value)
                {
                    if (IsNumber(value))
                    {
                        this._imageMarkerScore = this.FormatString(value);
                    }
                    else
                    {
                        this._imageMarkerScore = "";
                    }

                    this.OnScoreCHangedHandler?.Invoke(this, null);
                    this.OnPropertyChanged(() => this.ImageMarkerScore);
                }
            }
        }

        public string ImageBodyMarkScore
        {
            get { return this._imageBodyMarkScore; }
            set
            {
                // Same validate, format, recompute and notify sequence as the other item scores.
                if (this._imageBodyMarkScore != value)
                {
                    if (IsNumber(value))
                    {
                        this._imageBodyMarkScore = this.FormatString(value);
                    }
                    else
                    {
                        this._imageBodyMarkScore = "";
                    }
                    this.OnScoreCHangedHandler?.Invoke(this, null);
                    this.OnPropertyChanged(() => this.ImageBodyMarkScore);
                }
            }
        }

        public string CenterImageScore
        {
            get { return this._centerImageScore; }
            set
            {
                // Same validate, format, recompute and notify sequence as the other item scores.
                if (this._centerImageScore != value)
                {
                    if (IsNumber(value))
                    {
                        this._centerImageScore = this.FormatString(value);
                    }
                    else
                    {
                        this._centerImageScore = "";
                    }
                    this.OnScoreCHangedHandler?.Invoke(this, null);
                    this.OnPropertyChanged(() => this.CenterImageScore);
                }
            }
        }

        public string PositiveLesionMeasurementScore
        {
            get { return this._positiveLesionMeasurementScore; }
            set
            {
                // Same validate, format, recompute and notify sequence as the other item scores.
                if (this._positiveLesionMeasurementScore != value)
                {
                    if (IsNumber(value))
                    {
                        this._positiveLesionMeasurementScore = this.FormatString(value);
                    }
                    else
                    {
                        this._positiveLesionMeasurementScore = "";
                    }
                    this.OnScoreCHangedHandler?.Invoke(this, null);
                    this.OnPropertyChanged(() => this.PositiveLesionMeasurementScore);
                }
            }
        }

        public string ComprehensiveScore
        {
            get { return this._comprehensiveScore; }
            set
            {
                    // Holds the total loaded from an existing record. Unlike the item scores, it
                    // is stored as given, with no check, no formatting and no change test.
                    this._comprehensiveScore = value;
                this.OnPropertyChanged(() => this.ComprehensiveScore);
            }
        }

        public string ComprehensiveScoreEdit
        {
            get { return this._comprehensiveScoreEdit; }
            set
            {
                    this._comprehensiveScoreEdit = value;
                this.OnPropertyChanged(() => this.ComprehensiveScoreEdit);
            }
        }
        /// <summary>
        /// Rebuilt on each submit as five items. Their Sort values 0 to 4 match the positions
        /// refreshQCList reads ScoreItems back from.
        /// </summary>
        public List<QualityControlScoreItemClientMessage> ScoreItems { get; set; }

        public QCScrorePageViewModel()
        {
            // Managers come from the shared AppManager. The handlers subscribed below tie this
            // page to Lorvizo's show-textbox, load-for-edit and delete events, and the input area
            // starts as "Visible".
            examDataManager = AppManager.Instance.GetManager<IExamDataManager>();
            this._vCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            this._vCloudClientManager.Lorvizo.IfShowTextBoxHandler += QCScrorePageViewModel_IfShowCheckBox;
            this._vCloudClientManager.Lorvizo.IfShowTextBox = "Visible";
            this.SubmitCommand = new ButtonCommand(OnClickSubmitQC, "Commit");
            this.AccountId = localDataManager.AccountId;
            this.uIManager = AppManager.Instance.GetManager<IUIManager>();
            this._vCloudClientManager.Lorvizo.LoadOpinionIntoTextboxHandler += Lorvizo_LoadOpinionIntoTextboxHandler;
            this._vCloudClientManager.Lorvizo.OnDeleteQC += Lorvizo_OnDeleteQC;
            this.QCRecords = new ObservableCollection<QCRecord>();
            this._platFormManager = AppManager.Instance.GetManager<IPlatformManager>();
            this.CloseQCCommand = new ButtonCommand(OnCloseQCCommand, "Close");
            this.ScoreItems = new List<QualityControlScoreItemClientMessage>();
            this.OnScoreCHangedHandler += QCScrorePageViewModel_OnScoreCHangedHandler;
        }

        /// <summary>
        /// 输入数字的格式化
        /// </summary>
        private string FormatString(string str)
        {
            // Parsing and the N1 format both use the current culture, and N1 rounds to one
            // decimal, so "7.26" becomes "7.3". The setters call this only for strings that
            // IsNumber accepted.
            return string.Format("{0:N1}", Convert.ToDouble(str));
        }

        /// <summary>
        /// 数字的String转double
        /// </summary>
        private double StringToDouble(string str)
        {
            // Blank scores count as 0, so a partly filled form still has a total: 8.0 plus four
            // blanks sums to 8.0.
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }

            return Convert.ToDouble(str);
        }
        
        /// <summary>
        /// 验证输入格式，非负整数或小数
        /// </summary>
        public bool IsNumber(string number)
        {
            if (string.IsNullOrEmpty(number))
            {
                return false;
            }

            // The first pattern accepts zeros with an optional fraction, such as "0", "00", "0.5"
            // or ".5". The second accepts numbers starting with 1-9, such as "12" or "12.5".
            // Signs, exponents and a trailing dot, as in "-1", "1e3" or "5.", match neither.
            string checkZeroFloat = "^[0]*([.]\\d+)?$";
            string checkNotZeroFloat = "^[1-9][0-9]*([.]\\d+)?$";
            Regex checkZeroFloatRegex = new Regex(checkZeroFloat);
            Regex checkNotZeroFloatRegex = new Regex(checkNotZeroFloat);

            return checkZeroFloatRegex.IsMatch(number) || checkNotZeroFloatRegex.IsMatch(number);
        }

        private void QCScrorePageViewModel_OnScoreCHangedHandler(Object sender, EventArgs e)
        {
            // Example: scores 8.0, 7.5, 9.0, 6.0 and 10.0 give "40.5"; any blank item adds 0.
            this.ComprehensiveScoreEdit = String.Format("{0:N1}", (StringToDouble(this.ImageSharpnessScore)
                                                                   + StringToDouble(this.ImageMarkerScore)
                                                                   + StringToDouble(this.ImageBodyMarkScore)
                                                                   + StringToDouble(this.CenterImageScore)
                                                                   + StringToDouble(this.PositiveLesionMeasurementScore)));
        }

        private void OnCloseQCCommand(Object obj)
        {
            // Closing only hides the page; records and scores are left as they are.
            this.IsVisible = false;
        }

        public void Initialize(IDisplayChannel DisplayChannel)
        {
            _displayChannel = DisplayChannel;
            // A null channel leaves the image id null, because the null-conditional stops the
            // whole chain.
            SelectedImgId = DisplayChannel?.ExamData.Id;
        }

        public void ClearData()
        {
            // Runs on the main dispatcher so the bound list and opinion change on the UI thread.
            // The five score fields are not cleared here.
            this._platFormManager.MainDispatcher.Invoke(() =>
            {
                QCRecords.Clear();
                QCOpinion = "";
            });
        }

        private void Lorvizo_OnDeleteQC(object sender, EventArgs e)
        {
            // A deletion changes the server list, so the whole list is fetched again.
            refreshQCList();
        }
        private void Lorvizo_LoadOpinionIntoTextboxHandler(object sender, EventArgs e)
        {
            // The sender carries a bool rather than the raising object. Only when it is true is
            // the current account's record copied into the input fields.
            bool canEdit = (bool)sender;
            if (canEdit)
            {
                foreach (var item in this.QCRecords)
                {
                    if (item.Id == this.AccountId)
                    {
                        QCOpinion = item.QCOpinions;
                        ComprehensiveScore = item.QCScore.ToString();
                        ImageSharpnessScore = item.ImageSharpnessScore.ToString();
                        ImageMarkerScore = item.ImageMarkerScore.ToString();
                        ImageBodyMarkScore = item.ImageBodyMarkScore.ToString();
                        CenterImageScore = item.CenterImageScore.ToString();
                        PositiveLesionMeasurementScore = item.PositiveLesionMeasurementScore.ToString();
                        // The record is taken out of the list while it is being edited. The break
                        // right after is required, because changing the collection inside the
                        // foreach would make the next step throw.
                        QCRecords.Remove(item);
                        break;
                    }
                }
            }
        }

        private void QCScrorePageViewModel_IfShowCheckBox(object sender, EventArgs e)
        {
            // Copies the shared Lorvizo value so this page's binding follows it.
            this.IfShowTextBox = this._vCloudClientManager.Lorvizo.IfShowTextBox;
        }

        public GetQCDataByIdResult getQCDataByImgId(string selectedQCImgId)
        {
            // Synchronous call into the Lorvizo client. refreshQCList makes this call outside the
            // dispatcher.
            return _vCloudClientManager.Lorvizo.GetQualityControlDatasById(selectedQCImgId);
        }

        public void refreshQCList()
        {
            this._platFormManager.MainDispatcher.Invoke(() =>
            {
                // Setting a non-empty score to "" recomputes the total. After this step
                // ComprehensiveScoreEdit reads "0.0", unless every score was already empty.
                QCRecords.Clear();
                QCOpinion = "";
                ImageSharpnessScore = "";
                ImageMarkerScore = "";
                ImageBodyMarkScore = "";
                CenterImageScore = "";
                PositiveLesionMeasurementScore = "";
            });
            // The fetch runs on the calling thread, between the two dispatcher calls. If it
            // returns null, the list stays empty and IfShowTextBox keeps its current value.
            GetQCDataByIdResult = getQCDataByImgId(SelectedImgId);
            if (GetQCDataByIdResult != null)
            {
                List<QCRecord> listTemp = new List<QCRecord>();
                // Each server record must carry at least five score items. They are read by
                // position 0 to 4, the order in which submitting writes them.
                foreach (QualityControlMessage2 qualityControlData in GetQCDataByIdResult?.QualityControlDatas)
                {
                    QCRecord item = new QCRecord(qualityControlData.ControlPersonId);
                    item.SelectedImgId = SelectedImgId;
                    item.QCOpinions = qualityControlData.Opinion;
                    item.QCScore = qualityControlData.Score;
                    item.QCPersonnel = qualityControlData.ControlPersonName;
                    // Control time is converted to local time and stored as display text.
                    item.QCTime = qualityControlData.ControlTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
                    item.ComprehensiveScore = qualityControlData.Score;
                    item.ImageSharpnessScore = qualityControlData.ScoreItems[0].Score;
                    item.ImageMarkerScore = qualityControlData.ScoreItems[1].Score;
                    item.ImageBodyMarkScore = qualityControlData.ScoreItems[2].Score;
                    item.CenterImageScore = qualityControlData.ScoreItems[3].Score;
                    item.PositiveLesionMeasurementScore = qualityControlData.ScoreItems[4].Score;
                    listTemp.Add(item);
                }
                this._platFormManager.MainDispatcher.Invoke(() =>
                {
                    this.QCRecords.AddRange(listTemp);
                    int num = 0;
                    // num counts the records ahead of the current account's own record. If that
                    // record is found, it moves to the top and the input area collapses, because
                    // the account already has a record; the break is needed since the collection
                    // was just modified. With no match, num ends equal to Count, so 3 records give
                    // 3 == 3 and the input is shown; an empty list gives 0 == 0 and also shows it.
                    foreach (var item in this.QCRecords)
                    {
                        if (item.Id == AccountId)
                        {
                            this._vCloudClientManager.Lorvizo.IfShowTextBox = "Collapsed";
                            this.QCRecords.Remove(item);
                            this.QCRecords.Insert(0,item);
                            break;
                        }
                        num++;
                    }
                    if (num == this.QCRecords.Count())
                    {
                        this._vCloudClientManager.Lorvizo.IfShowTextBox = "Visible";
                    }
                });
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. The checks run in order: all five
        /// scores filled (invalid entries were already blanked), each at most 10, then a non-empty
        /// opinion. The first failing check shows a hint and stops.
        /// </summary>
        public async void OnClickSubmitQC(Object obj)
        {
            if (string.IsNullOrEmpty(this.ImageSharpnessScore) || string.IsNullOrEmpty(this.ImageMarkerScore) || string.IsNullOrEmpty(this.ImageBodyMarkScore) || string.IsNullOrEmpty(this.CenterImageScore) || string.IsNullOrEmpty(this.PositiveLesionMeasurementScore))
            {
                this.uIManager.ShowHintMessage(TranslateHelper.Translate("AllScoringItemsCannotBeEmpty"));
                return;
            }

            ScoreItems.Clear();

            // Sort 0 to 4 fixes the item order that refreshQCList relies on when it reads scores
            // back by position.
            QualityControlScoreItemClientMessage item0 = new QualityControlScoreItemClientMessage();
            QualityControlScoreItemClientMessage item1 = new QualityControlScoreItemClientMessage();
            QualityControlScoreItemClientMessage item2 = new QualityControlScoreItemClientMessage();
            QualityControlScoreItemClientMessage item3 = new QualityControlScoreItemClientMessage();
            QualityControlScoreItemClientMessage item4 = new QualityControlScoreItemClientMessage();

            item0.Sort = 0;
            item0.Score = this.StringToDouble(this.ImageSharpnessScore);
            item1.Sort = 1;
            item1.Score = this.StringToDouble(this.ImageMarkerScore);
            item2.Sort = 2;
            item2.Score = this.StringToDouble(this.ImageBodyMarkScore);
            item3.Sort = 3;
            item3.Score = this.StringToDouble(this.CenterImageScore);
            item4.Sort = 4;
            item4.Score = this.StringToDouble(this.PositiveLesionMeasurementScore);

            ScoreItems.Add(item0);
            ScoreItems.Add(item1);
            ScoreItems.Add(item2);
            ScoreItems.Add(item3);
            ScoreItems.Add(item4);

            // A score of 10.5 is rejected here, while 10.0 passes. ScoreItems is already filled at
            // this point, and the next submit clears it first.
            if ((item0.Score > 10) || (item1.Score > 10) || (item2.Score > 10) || (item3.Score > 10) || (item4.Score > 10))
            {
                this.uIManager.ShowHintMessage(TranslateHelper.Translate("OutOfRange"));
                return;
            }

            bool Finished = false;
            if (this.QCOpinion == "")
            {
                this.uIManager.ShowHintMessage(TranslateHelper.Translate("QCOpinionNull"));
                return;
            }
            else if (!this._vCloudClientManager.Lorvizo.LoadOpinionIntoTextbox)
            {
                // LoadOpinionIntoTextbox false means no existing record was loaded for editing, so
                // a new record is added.
                Finished = await this._vCloudClientManager.Lorvizo.AddQC(this.SelectedImgId, this.AccountId, this.QCOpinion, this.ScoreItems);
                if (Finished)
                {
                    // Exam data is updated before refreshQCList, because the refresh blanks the
                    // scores and resets the ComprehensiveScoreEdit value read here.
                    this._displayChannel.ExamData.IfShowQCLogo = true;
                    this._displayChannel.ExamData.CurrentQCScore = StringToDouble(this.ComprehensiveScoreEdit);
                    // The count rises only for this account's first record. QCRecords is checked
                    // before the refresh replaces its contents.
                    if (this.QCRecords.FirstOrDefault(x => x.Id == this.AccountId) == null)
                    {
                        this._displayChannel.ExamData.QualityControlCount++;
                    }
                    this.uIManager.ShowHintMessage(TranslateHelper.Translate("QCSuccess"));
                    this._vCloudClientManager.Lorvizo.IfShowTextBox = "Collapsed";
                    // After the list reloads, the image id goes back to the Lorvizo client and the
                    // exam data is fetched before the submit handler runs.
                    this.refreshQCList();
                    this._vCloudClientManager.Lorvizo.SelectedImgId = this.SelectedImgId;

                    await examDataManager.GetSelectedExamDatasAsync(); 
                    await examDataManager.ExamDataManager_OnSubmitQCHandler(this, null);
                }
                else
                {
                    this.uIManager.ShowHintMessage(TranslateHelper.Translate("QCFailed"));
                }
                
            }
            else
            {
                // The edited record was removed from QCRecords when it was loaded, so the count
                // check below uses the last fetched server result instead.
                Finished = await this._vCloudClientManager.Lorvizo.EditQC(this.SelectedImgId, this.AccountId, this.QCOpinion, this.ScoreItems);
                if (Finished)
                {
                    this._displayChannel.ExamData.IfShowQCLogo = true;
                    this._displayChannel.ExamData.CurrentQCScore = StringToDouble(this.ComprehensiveScoreEdit);

                    // A null fetch result also counts as no earlier record, and the count goes up.
                    if (this.GetQCDataByIdResult?.QualityControlDatas?.FirstOrDefault(x => x.ControlPersonId == this.AccountId) == null)
                    {
                        this._displayChannel.ExamData.QualityControlCount++;
                    }
                    this.uIManager.ShowHintMessage(TranslateHelper.Translate("QCSuccess"));
                    this._vCloudClientManager.Lorvizo.IfShowTextBox = "Collapsed";
                    this.refreshQCList();
                    this._vCloudClientManager.Lorvizo.SelectedImgId = this.SelectedImgId;

                    await examDataManager.GetSelectedExamDatasAsync();
                    await examDataManager.ExamDataManager_OnSubmitQCHandler(this, null);

                    // Cleared last, so the next submit adds a record unless the account's record
                    // is loaded for editing again.
                    this._vCloudClientManager.Lorvizo.LoadOpinionIntoTextbox = false;
                }
                else
                {
                    this.uIManager.ShowHintMessage(TranslateHelper.Translate("QCFailed"));
                }
            }
        }

        public bool CanLeave()
        {
            // Leaving the page is never blocked.
            return true;
        }

        public void Dispose()
        {
            return;
        }

        /// <summary>
        /// Explicit IViewModel members that forward to the base class's IsVisible and IsEnabled.
        /// </summary>
        bool IViewModel.IsVisible
        {
            get
            {
                return base.IsVisible;
            }
            set
            {
                base.IsVisible = value;
            }
        }

        bool IViewModel.IsEnabled
        {
            get
            {
                return base.IsEnabled;
            }
            set
            {
                base.IsEnabled = value;
            }
        }
    }
}
