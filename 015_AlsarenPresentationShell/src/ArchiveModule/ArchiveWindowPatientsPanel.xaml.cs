/*
 * Code-behind for a patient list panel that keeps a view model's patient wrapper in step with its
 * patient collection, links the ListBox selection to the view model, and draws a sort-direction
 * arrow in the column headers. Change events from the data context's Patients list go to the
 * wrapper, and scrolling feeds lazy loading for PatientsPanelViewModel. Clicking a header changes
 * the patient manager's shared SortCriterion and runs the reload as a modal action. During that
 * click the breaker is paused, so the SortCriterionChanged handler does not redraw the arrow.
 * SetPathData redraws it and is also the breaker's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Services.MessageService;

namespace Alsaren.Presentation.Shell.ArchiveModule {
    /// <summary>
    /// Archive文件的Archive窗体下的病患面板。
    /// </summary>
    public partial class ArchiveWindowPatientsPanel:UserControl{
        #region Fields

        /// <summary>
        /// Built in the constructor with SetPathData as its callback, and paused only inside
        /// TextBlockMouseUp.
        /// </summary>
        private readonly ProcessingBreaker _sortIndicatorUpdateBreaker;

        /// <summary>
        /// 场景条件 0：B超 1：心电图
        /// </summary>
        private readonly int _sceneMode = 0;

        #endregion

        #region DependencyProperty

        public static readonly DependencyProperty ItemsActionProperty;
        public static readonly DependencyProperty SelectedPatientProperty;
        public static readonly DependencyProperty ParentWindowProperty;

        #endregion

        #region Ctor.

        /// <summary>
        /// Registers the three dependency properties. ItemsAction and SelectedPatient send their
        /// changes to instance handlers, and ParentWindow has no metadata or change callback.
        /// </summary>
        static ArchiveWindowPatientsPanel() {
            ItemsActionProperty = DependencyProperty.Register("ItemsAction",
                typeof(ItemSelectActionEnum), typeof(ArchiveWindowPatientsPanel),
                new PropertyMetadata(default(ItemSelectActionEnum),OnItemsActionPropertyChanged));
            SelectedPatientProperty = DependencyProperty.Register("SelectedPatient",
                typeof(PatientInfoProxy), typeof(ArchiveWindowPatientsPanel),
                new PropertyMetadata(null,OnSelectedPatientPropertyChanged));
            ParentWindowProperty = DependencyProperty.Register("ParentWindow",typeof(string),typeof(ArchiveWindowPatientsPanel),null);

        }

        public ArchiveWindowPatientsPanel() {
            InitializeComponent();

            // Scene mode 1 makes the BirthDay header sort by SpeciesDb instead, and 0 is passed as
            // the default value.
            _sceneMode = ResourceManager.GetValue("Product-GeneralSpecification","ApplicableSceneMode",0);

            // If a view model is already set, subscribe to its Patients changes and force a Reset
            // so the wrapper starts in step. Patients must implement INotifyCollectionChanged or
            // the cast throws. Later data-context changes are handled in
            // LstPatientsDataContextChanged.
            var vm = DataContext as IPatientsViewModel;
            if (vm!=null){
                ((INotifyCollectionChanged)vm.Patients).CollectionChanged+=OnPatientsCollectionChanged;
                OnPatientsCollectionChanged(null,new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            _sortIndicatorUpdateBreaker=new ProcessingBreaker(SetPathData);

            // The sort-event subscription follows Loaded and Unloaded, so a panel taken out of the
            // visual tree stops receiving it.
            Loaded+=OnLoaded;
            Unloaded+=OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e) {
            var pm = ServiceManager.Instance.GetService<IPatientManager>();
            pm.SortCriterionChanged-=OnPatientManagerSortCriterionChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            var pm = ServiceManager.Instance.GetService<IPatientManager>();
            pm.SortCriterionChanged+=OnPatientManagerSortCriterionChanged;
            // Called once directly so the arrow matches the current criterion as soon as the panel
            // loads.
            OnPatientManagerSortCriterionChanged(null,null);

        }

        private void OnPatientManagerSortCriterionChanged(object sender, EventArgs e) {
            // Skipped while a header click holds the breaker paused.
            if (!_sortIndicatorUpdateBreaker.Paused){
                SetPathData();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        ///     检查列表或者检查流程列表 
        /// </summary>
        private IList<PatientInfoProxy> Patients {
            get { return ViewModel==null ? null : ViewModel.Patients; }
        }

        #endregion

        /// <summary>
        /// 是否加载病人详情数据
        /// </summary>
        public bool LoadExternalData { get; set; }

        /// <summary>
        /// Gets or sets the action of items, All, None.
        /// </summary>
        /// <value>
        /// The action of items.
        /// </value>
        public ItemSelectActionEnum ItemsAction{
            get { return (ItemSelectActionEnum)GetValue(ItemsActionProperty); }
            set { SetValue(ItemsActionProperty,value); }
        }


        /// <summary>
        /// 获取或设置所选择的患者。
        /// </summary>
        /// <value>The selected patient.</value>
        public PatientInfoProxy SelectedPatient{
            get { return GetValue(SelectedPatientProperty) as PatientInfoProxy; }
            set { SetValue(SelectedPatientProperty,value); }
        }

        /// <summary>
        /// 表示父级窗体是什么
        /// </summary>
        public string ParentWindow{
            get { return GetValue(ParentWindowProperty) as string; }
            set { SetValue(ParentWindowProperty,value); }
        }

        private IPatientsViewModel ViewModel {
            get { return DataContext as IPatientsViewModel; }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.DataContextChanged"/> event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void LstPatientsDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // Detaches from the old view model's list before attaching to the new one, so only one
            // list drives the wrapper. A null new context leaves the panel unsubscribed.
            var oldVM = e.OldValue as IPatientsViewModel;
            if (oldVM!=null){
                ((INotifyCollectionChanged)oldVM.Patients).CollectionChanged-=OnPatientsCollectionChanged;
            }
            var newVM = e.NewValue as IPatientsViewModel;
            if (newVM!=null){
                ((INotifyCollectionChanged)newVM.Patients).CollectionChanged+=OnPatientsCollectionChanged;
                OnPatientsCollectionChanged(null,new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        private void OnPatientsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // Only Add, Remove and Reset are handled, and a Move or Replace raised by the list
            // throws.
            if (e.Action == NotifyCollectionChangedAction.Move || e.Action == NotifyCollectionChangedAction.Replace)
                throw new NotSupportedException();

            // A view model must be set here. Add or Remove calls UpdatePatientProxy, while Reset,
            // including the Reset forced when subscribing, calls Reset on the wrapper.
            // LoadExternalData is passed to both.
            var patientWrapper = ViewModel.PatientsWrapper;
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove) {
                patientWrapper.UpdatePatientProxy(LoadExternalData);
            } else {
                patientWrapper.Reset(LoadExternalData);
            }
        }

        /// <summary>
        /// 当检查列表滚动时触发此事件。
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.ScrollChangedEventArgs"/> instance containing the event data.</param>
        private void LstPatientsScrollChanged(object sender, ScrollChangedEventArgs e) {
            // Returns early unless the view model is set, uses lazy loading and has a patient
            // list. The vertical offset and the extent-height change are passed to the wrapper.
            if (ViewModel == null || !ViewModel.IsLazyLoad || Patients==null)return ;
            //外部检查列表不支持懒加载，不需要做任何处理。
            if (ViewModel is PatientsPanelViewModel) {
                var patients = ViewModel.PatientsWrapper;
                patients.UpdatePatientProxyTriggerByScroll(e.VerticalOffset, e.ExtentHeightChange, LoadExternalData);
            }
        }

        private static void OnSelectedPatientPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            ((ArchiveWindowPatientsPanel)obj).OnSelectedPatientPropertyChanged(args);
        }

        private void OnSelectedPatientPropertyChanged(DependencyPropertyChangedEventArgs args) {
            // When the selection moves away from a patient, the wrapper is asked to remove it from
            // its invisible selected patients by primary key, and the proxy's Patient is cleared
            // only if it was removed.
            var pw = ViewModel.PatientsWrapper;
            var oldPatient = args.OldValue as PatientInfoProxy;
            if (oldPatient != null) {
                bool removed = pw.RemoveInvisibleSelectedPatient(oldPatient.PatientPrimaryKey);
                if (removed) {
                    oldPatient.Patient = null;
                }
            }
            // When IsTriggerByListview is false, the list selection is forced to the new value and
            // scrolled into view. The three calls run back to back on the UI thread.
            if (!ViewModel.IsTriggerByListview) {
                //将ListBox的ScrollIntoView和UnselectAll、SelectedItem操作设为原子操作，不能让其他的UI线程的事件加入，否则可能造成ListBox奇怪的表现。
                //在对ListBox的相关操作后调用Dispatcher.BeginInvoke()时ListBox经常不会自动设置滚动条到SelectItem的部分。
                lstPatients.UnselectAll();
                lstPatients.SelectedItem = args.NewValue;
                lstPatients.ScrollIntoView(lstPatients.SelectedItem);
            }
        }

        private static void OnItemsActionPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            (obj as ArchiveWindowPatientsPanel).OnItemsActionPropertyChanged(args);
        }

        private void OnItemsActionPropertyChanged(DependencyPropertyChangedEventArgs args) {
              // Any value other than All or None leaves the current selection unchanged.
              var itemAction=(ItemSelectActionEnum)args.NewValue;
            switch (itemAction) {
                case ItemSelectActionEnum.All:
                    lstPatients.SelectAll();
                    break;
                case ItemSelectActionEnum.None:
                    lstPatients.UnselectAll();
                    break;
            }
        }

        private void AlsarenListBoxSelectionChanged(object sender, SelectionChangedEventArgs e) {
            // The prior selection and mode are read before UpdateSelection runs, so the check
            // below compares against the values from before this event.
            var oldPatient = ViewModel.SelectedPatientInfo;
            var selectionMode = ViewModel.SelectionMode;
            ViewModel.UpdateSelection(e.RemovedItems, e.AddedItems);
            // In single selection, an event that only removes items selects the prior patient
            // again when its primary key matches a removed item, so one patient stays selected.
            // Setting SelectedItem raises SelectionChanged again, this time with that item added,
            // which does not enter this branch.
            if (selectionMode==SelectionMode.Single && e.AddedItems.Count == 0 && e.RemovedItems.Count>0) {
                foreach (PatientInfoProxy removed in e.RemovedItems) {
                    if (oldPatient!=null && oldPatient.PatientPrimaryKey==removed.PatientPrimaryKey) {
                        lstPatients.SelectedItem = oldPatient;
                        break;
                    }
                }
            }
        }

        #region Sorting

        private void DoSort() {
            var pm = ServiceManager.Instance.GetService<IPatientManager>();
            // Reloads the patient proxies using the SortCriterion that has just been set, then
            // clears a search condition that is not empty.
            pm.LoadPatientProxies(null, false, null);
            if (ViewModel!=null && ViewModel.SearchViewModel!=null && !string.IsNullOrEmpty(ViewModel.SearchViewModel.Condition)) {
                ViewModel.SearchViewModel.Condition=string.Empty;
            }
        }

        /// <summary>
        /// Draws a small V in a 2x1 box. Ascending runs (0,1)-&gt;(1,0)-&gt;(2,1) and points up,
        /// and descending runs (0,0)-&gt;(1,1)-&gt;(2,0) and points down. Only the header path for
        /// the sort field gets the geometry, and the other five are cleared. An unsupported field
        /// maps to null, which clears all six.
        /// </summary>
        private void SetPathData() {
            var pm = ServiceManager.Instance.GetService<IPatientManager>();
            var sortCriterion=pm.SortCriterion;
            PathGeometry pg=new PathGeometry();
            PathFigure pf;
            PathSegmentCollection psc = new PathSegmentCollection();
            if (sortCriterion.IsAscending) {
                pf = new PathFigure {StartPoint = new Point(0, 1)};
                psc.Add(new LineSegment { Point = new Point(1, 0) });
                psc.Add(new LineSegment { Point = new Point(2, 1) });
            }else{
                pf = new PathFigure { StartPoint = new Point(0, 0) };
                psc.Add(new LineSegment { Point = new Point(1, 1) });
                psc.Add(new LineSegment { Point = new Point(2, 0)});
            }
            pf.Segments = psc;
            pg.Figures = new PathFigureCollection {pf};

            Path targetPath = GetSortFieldPathElement(sortCriterion);
            foreach (Path path in new[]{PID,PName,PBirth,PGender,PLastDate,PImageSize}) {
                if (path == targetPath) {
                    path.Data = pg;
                }else {
                    path.Data = null;
                }
            }
        }

        /// <summary>
        /// BirthDay and SpeciesDb share the birth column, which matches the scene-mode swap in
        /// TextBlockMouseUp. Any other field logs a warning and returns null.
        /// </summary>
        private Path GetSortFieldPathElement(SortCriterion sortCriterion) {
            switch (sortCriterion.SortField){
                case "PatientID":
                    return PID;
                case "FullName":
                    return PName;
                case "BirthDay":
                case "SpeciesDb":
                    return PBirth;
                case "Gender":
                    return PGender;
                case "LastDate":
                    return PLastDate;
                case "ImageSize":
                    return PImageSize;
            }
            Logger.WriteLineWarning("Not supported sort field:{0}.",sortCriterion.SortField);
            return null;
        }

        private void TextBlockMouseUp(object sender, MouseButtonEventArgs e) {
            // Clicks do nothing when the view model does not support sorting.
            if (!ViewModel.SupportSorting)return;
           FrameworkElement fe=(FrameworkElement) sender;
            // The clicked element's Name becomes the sort field, so header names must match the
            // fields handled in GetSortFieldPathElement. An unnamed element is ignored.
            if (!string.IsNullOrEmpty(fe.Name)) {
                // The breaker stays paused through the criterion change and the modal reload, so
                // any SortCriterionChanged raised inside this block does not redraw the arrow
                // through the event handler.
                using(_sortIndicatorUpdateBreaker.PauseProcessing()){
                    var pm=ServiceManager.Instance.GetService<IPatientManager>();
                    string sortField = fe.Name;
                    if (_sceneMode==1 && string.Equals(sortField, "BirthDay")) {
                        sortField = "SpeciesDb";
                    }
                    // Clicking the current sort column flips its direction, so PatientID ascending
                    // becomes PatientID descending. Clicking a different column, such as FullName,
                    // starts FullName ascending.
                    if (pm.SortCriterion.SortField == sortField) {
                        pm.SortCriterion = new SortCriterion(sortField, !pm.SortCriterion.IsAscending);
                    }else{
                        pm.SortCriterion = new SortCriterion(sortField, true);
                    }
                    //文件病人排序
                    var msgService=ServiceManager.Instance.GetService<IMessageBoxService>();
                    // DoSort runs through the message box service's modal action while still
                    // inside the paused block.
                    msgService.DoModalAction(DoSort);
                }
            }
        }
        #endregion

    }

}
