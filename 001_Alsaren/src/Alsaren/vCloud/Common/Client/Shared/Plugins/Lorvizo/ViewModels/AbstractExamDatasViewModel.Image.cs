/*
 * Base view model for tabs that list exam images, gather them into groups and open one on
 * double-click. The constructor fetches the UI, platform and exam data managers and reads the
 * PreviewImagesAutoGrouping parameter. If that parameter exists, its value seeds IsGrouping and
 * the subclass's change handler is subscribed; OnDispose removes the handler later. Subclasses
 * feed data through AddItems, which either groups items by application name or puts them all in
 * one hidden group, and makes its collection changes on the main dispatcher.
 * DoubleClickImageCommand passes an ExamDataViewModel to ShowDisplayPage, which picks the carotid
 * display or builds a display page and requests a display channel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public abstract class AbstractExamDatasViewModel : TabItemViewModel
    {
        /// <summary>
        /// Null when the system manager has no PreviewImagesAutoGrouping parameter, and every use
        /// checks for that. AddItems reads this parameter's live Value, not IsGrouping.
        /// </summary>
        protected BoolParameter IssGroupbyApplication { get; }

        protected IExamDataManager ExamDataManager { get; }

        protected IPlatformManager PlatformManager { get; }

        protected IUIManager UiManager { get; }

        public ObservableCollection<ExamDataGroupViewModel> Groups { get; }

        public ICommand DoubleClickImageCommand { get; }

        private bool _isGrouping;

        /// <summary>
        /// Raises a change notification only when the value actually differs. The grouping decision
        /// in AddItems does not read this property.
        /// </summary>
        public bool IsGrouping
        {
            get { return _isGrouping; }
            set
            {
                if (_isGrouping != value)
                {
                    _isGrouping = value;
                    OnPropertyChanged(() => IsGrouping);
                }
            }
        }

        protected AbstractExamDatasViewModel() : base("LoadingExamDatas")
        {
            Groups = new ObservableCollection<ExamDataGroupViewModel>();
            UiManager = AppManager.Instance.GetManager<IUIManager>();
            PlatformManager = AppManager.Instance.GetManager<IPlatformManager>();
            ExamDataManager = AppManager.Instance.GetManager<IExamDataManager>();

            var systemManager = AppManager.Instance.GetManager<ISystemManager>();
            IssGroupbyApplication = systemManager.GetParameter<BoolParameter>("PreviewImagesAutoGrouping");
            if (IssGroupbyApplication != null)
            {
                IsGrouping = IssGroupbyApplication.Value;
                IssGroupbyApplication.ValueChanged += OnIsGroupbyApplicationValueChanged;
            }

            DoubleClickImageCommand = new RelayCommand(OnExecuteDoubleClickImage);
        }

        /// <summary>
        /// Called whenever the grouping parameter's value changes, and each subclass decides how to
        /// rebuild Groups. It is subscribed only when the parameter exists.
        /// </summary>
        protected abstract void OnIsGroupbyApplicationValueChanged(object sender, EventArgs eventArgs);

        /// <summary>
        /// Any argument that is not an ExamDataViewModel, including null, is ignored.
        /// </summary>
        protected void OnExecuteDoubleClickImage(object o)
        {
            var examData = o as ExamDataViewModel;
            if (examData != null)
            {
                ShowDisplayPage(examData.Model);
            }
        }

        /// <summary>
        /// Because this is async void, exceptions cannot reach the caller, so all of them are
        /// caught and logged here. On the carotid platform the data type is not checked at all.
        /// Otherwise only the four video types open a page, and any other type does nothing.
        /// </summary>
        private async void ShowDisplayPage(ExamData examData)
        {
            try
            {
                // The carotid build's exams are carotid 3D scans: they open in the carotid display.
                if (AppManager.Instance.GetManager<IPlatformManager>().IsCarotidOem)
                {
                    await AppManager.Instance.GetManager<ICarotidManager>().ShowExamDataAsync(examData);
                }
                else if (examData.DataType == VidType.AlsarenVidMovie || examData.DataType == VidType.AlsarenVidSingle ||
                    examData.DataType == VidType.ThirdVidMovie || examData.DataType == VidType.ThirdVidSingle)
                {
                    // A new ExamDatasViewModel is initialised before the clicked item is selected
                    // in it, and the display page wraps that view model.
                    var viewModel = new ExamDatasViewModel();
                    viewModel.InitializeDatas();
                    viewModel.SetSelectedExamData(examData);

                    var page = new AlsarenDisplayPageViewModel(viewModel);
                    // ConfigureAwait(false) means the steps after this await may run off the UI
                    // thread.
                    await
                        UiManager.ShowPageAsync<IAlsarenDisplayPageViewModel>(page, false, false).ConfigureAwait(false);

                    var systemManager = AppManager.Instance.GetManager<ISystemManager>();
                    var parameter =
                        systemManager.GetParameter<EnumStringParameter>("ImageProcessingPriorType");
                    // Only the exact string "Quality" gives enum value 0. Any other value,
                    // including one that differs only in case, gives 1.
                    var quality = (ImageQuality)
                                (parameter.Value == "Quality" ? 0 : 1);
                    var dataManager = AppManager.Instance.GetManager<IDisplayChannelManager>();
                    await dataManager.RequestCreateDisplayChannelAsync(examData, quality);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("ShowDisplayPage {0}", ex));
            }
        }


        public override void Dispose()
        {
            OnDispose();
        }

        /// <summary>
        /// Merges exam data into Groups without duplicating an Id inside the group each item
        /// targets. With grouping on, an item goes to the group whose Description matches its
        /// Application ignoring case, and a group is created when none matches; a new group is
        /// filled before it is added on the dispatcher. With grouping off, every item goes to the
        /// first group. Example: applications "A", "a" and "B" give two groups when grouping is on.
        /// </summary>
        protected void AddItems(IEnumerable<ExamData> examDatas)
        {
            // Compares the exact runtime type, so a subclass of ExamDatasViewModel counts as not
            // lorvizo.
            var hostIsLorvizo = GetType() == typeof(ExamDatasViewModel);
            foreach (var item in examDatas)
            {
                if (IssGroupbyApplication != null && IssGroupbyApplication.Value)
                {
                    var group = Groups.FirstOrDefault(x => string.Compare(x.Description, item.Application, StringComparison.OrdinalIgnoreCase) == 0);
                    if (group != null)
                    {
                        if (group.ExamDatas.FirstOrDefault(x => x.Id == item.Id) == null)
                        {
                            PlatformManager.MainDispatcher.Invoke(() =>
                            {
                                group.ExamDatas.Add(new ExamDataViewModel(item, hostIsLorvizo));
                            });
                        }
                    }
                    else
                    {
                        group = new ExamDataGroupViewModel() { Description = item.Application };
                        group.ExamDatas.Add(new ExamDataViewModel(item, hostIsLorvizo));
                        PlatformManager.MainDispatcher.Invoke(() =>
                        {
                            Groups.Add(group);
                        });
                    }
                }
                else
                {
                    if (Groups.Count == 0)
                    {
                        PlatformManager.MainDispatcher.Invoke(() =>
                        {
                            // The first item creates the single hidden group (IsVisible false),
                            // and no duplicate check is needed because the group is new.
                            var group = new ExamDataGroupViewModel() { IsVisible = false };
                            group.ExamDatas.Add(new ExamDataViewModel(item, hostIsLorvizo));
                            Groups.Add(group);
                        });
                    }
                    else
                    {
                        PlatformManager.MainDispatcher.Invoke(() =>
                        {
                            var group = Groups.FirstOrDefault();
                            if (group != null)
                            {
                                if (group.ExamDatas.FirstOrDefault(x => x.Id == item.Id) == null)
                                {
                                    group.ExamDatas.Add(new ExamDataViewModel(item, hostIsLorvizo));
                                }
                            }
                        });
                    }
                }
            }

            // Raised once for Groups after the whole batch, on the caller's thread.
            OnPropertyChanged(() => Groups);
        }

        /// <summary>
        /// Unhooks the parameter handler so that the parameter no longer references this view
        /// model, then disposes every item in every group. Dispose does nothing but call this
        /// method.
        /// </summary>
        protected virtual void OnDispose()
        {
            if (IssGroupbyApplication != null)
            {
                IssGroupbyApplication.ValueChanged -= OnIsGroupbyApplicationValueChanged;
            }

            // ToList takes a snapshot of the items before they are disposed. Groups itself is not
            // cleared.
            Groups.SelectMany(g => g.ExamDatas).ToList().ForEach(d => d.Dispose());
        }
    }
}
