/*
 * Loads the exam data of one exam record and shows it as a patient page: patient details from the
 * first exam data item, then the images laid out two per row. The constructor resolves the exam
 * data manager and starts the asynchronous load, and it returns before the data arrives. When the
 * load yields null or nothing, the page hides itself and sets IsNoPatientInfo. Otherwise
 * DatasViewModel is filled in order: patient info entries first, then image rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels
{
    /// <summary>
    /// 显示compare病例的ViewModel
    /// </summary>
    internal class PatientPageViewModel : BasePageViewModel, IPatientPageViewModel
    {
        #region Private Fields

        private Boolean _isNoPatientInfo;

        /// <summary>
        /// Resolved from AppManager in the constructor; InitializeDatas uses it to fetch the exam
        /// data.
        /// </summary>
        private IExamDataManager _dataManager;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Mixed list: string-typed PatientInfoViewModel entries come first, then
        /// ImageTwoColumnsViewModel rows.
        /// </summary>
        public ObservableCollection<IShowDataContainer> DatasViewModel { get; }

        public Boolean IsNoPatientInfo
        {
            get
            {
                return _isNoPatientInfo;
            }
            set
            {
                _isNoPatientInfo = value;
                // Notifies on every assignment, even when the value is unchanged.
                OnPropertyChanged("IsNoPatientInfo");
            }
        }

        #endregion Public Properties

        #region Public Constructors

        public PatientPageViewModel(String examRecordId)
        {
            // Created before InitializeDatas runs, so the conversion step always has a collection
            // to add to.
            DatasViewModel = new ObservableCollection<IShowDataContainer>();
            _dataManager = AppManager.Instance.GetManager<IExamDataManager>();
            IsVisible = true;
            // InitializeDatas is async void, so the constructor continues once the fetch first
            // awaits, and callers cannot await the load.
            InitializeDatas(examRecordId);
        }

        #endregion Public Constructors

        /// <summary>
        /// 初始化datas和IsNoPatientInfo属性
        /// </summary>
        /// <param name="examRecordId"></param>
        private async void InitializeDatas(String examRecordId)
        {
            try
            {
                IEnumerable<ExamData> compareExamDatas = await _dataManager.GetExamDatasByExamRecordIdAsync(examRecordId);
                // A null result is passed on as null, which ConvertExamDataToColumns treats the
                // same as an empty list.
                ConvertExamDataToColumns(compareExamDatas == null ? null : compareExamDatas.ToList());
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so DatasViewModel stays empty and neither
                // IsVisible nor IsNoPatientInfo is changed by the load.
                Logger.WriteLineError($"PatientPageViewModel InitializeDatas - {ex}");
            }
        }

        /// <summary>
        /// 将examData转化成为image+text的column的集合
        /// </summary>
        /// <param name="examDatas"></param>
        private void ConvertExamDataToColumns(IList<ExamData> examDatas)
        {
            // Null or empty data hides the page and flags the absence of patient info. It stops
            // before anything is added.
            if (examDatas == null || examDatas.Count <= 0)
            {
                IsVisible = false;
                IsNoPatientInfo = true;
                return;
            }
            IsVisible = true;
            IsNoPatientInfo = false;
            #region 处理病人信息
            // Only the first exam data item supplies the patient details.
            InitializePatient(examDatas[0]);

            #endregion Statements

            // Steps by two so each row holds items i and i+1. For example, 5 items give rows
            // (0,1), (2,3) and (4,null).
            for (Int32 i = 0; i <= examDatas.Count - 1; i = i + 2)
            {
                ExamDataViewModel examDataVm = new ExamDataViewModel(examDatas[i], true);
                // An odd item count leaves the last row with a null second column.
                ExamDataViewModel examData2 = i + 1 < examDatas.Count ? new ExamDataViewModel(examDatas[i + 1], true) : null;
                DatasViewModel.Add(new ImageTwoColumnsViewModel<ExamDataViewModel>(examDataVm, examData2));
            }
        }

        /// <summary>
        /// 初始化病人信息
        /// </summary>
        /// <param name="examData"></param>
        private void InitializePatient(ExamData examData)
        {
            // Builds an ExamDataViewModel only to read its PatienInfoProperties.
            IEnumerable<PatienInfoProperty> patienInfoProperties = new ExamDataViewModel(examData, true).PatienInfoProperties;
            // Guards against a null property list before adding entries.
            if (patienInfoProperties != null && patienInfoProperties.ToList().Count > 0)
            {
                foreach (PatienInfoProperty property in patienInfoProperties)
                {
                    AddPatientInfos(property.Name, property.Value);
                }
            }
        }

        /// <summary>
        /// 添加病人信息进Report
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        private void AddPatientInfos(String name, String value)
        {
            // Each property becomes a string-typed entry that is named by the property and holds
            // its value.
            DatasViewModel.Add(new PatientInfoViewModel<String>(name) { Value = value });
        }
    }
}
