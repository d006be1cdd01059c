/*
 * Backs the work order menu entry: it opens the list page, fills WorkOrders from the work order
 * manager and offers new, edit, delete, search and load-more commands. The manager holds the data:
 * each search asks it to fetch, then copies its WorkOrders into record view models. Row selection
 * is pushed into the manager's SelectedWorkOrder, and edit and delete read it back from there
 * through CheckWorkOrderSelected. Orders created through the manager arrive by the
 * NewWorkOrderCreated event, subscribed in the constructor and removed in Dispose. The handlers
 * are async void, so each logs its own exceptions and resets IsBusy in finally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.WorkOrder.ViewModels
{
    public class WorkOrderSystemViewModel : MainMenuItemViewModel
    {
        private readonly IWorkOrderManager _workOrderManager;

        private readonly IPlatformManager _platformManager;
        private readonly IUIManager _uiManager;
        private WorkOrderRecordViewModel _selectedWorkOrder;

        public ObservableCollection<WorkOrderRecordViewModel> WorkOrders { get; private set; }

        public WorkOrderRecordViewModel SelectedWorkOrder
        {
            get => _selectedWorkOrder;
            set
            {
                if (_selectedWorkOrder != value)
                {
                    _selectedWorkOrder = value;
                    // Edit and delete read the selection from the manager, not from this field, so
                    // setting the row to null also clears the manager's selection.
                    _workOrderManager.SelectedWorkOrder = _selectedWorkOrder?.Model;


                    OnPropertyChanged(() => SelectedWorkOrder);

                }
            }
        }

        public WorkOrderFilterViewModel Filter { get; }

        public ButtonCommand SearchCommand { get; }

        public ButtonCommand SearchMoreCommand { get; }
        public ButtonCommand NewCommand { get; }
        public ButtonCommand EditCommand { get; }
        public ButtonCommand DeleteCommand { get; }

        public WorkOrderSystemViewModel()
        {
            PluginType = PluginType.WorkOrderStystem;
            Description = PluginType.ToString();

            WorkOrders = new ObservableCollection<WorkOrderRecordViewModel>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _workOrderManager = AppManager.Instance.GetManager<IWorkOrderManager>();

            _uiManager = AppManager.Instance.GetManager<IUIManager>();

            // The filter view model is given the manager's own WorkOrderFilter instance rather
            // than a new one.
            Filter = new WorkOrderFilterViewModel(_workOrderManager.WorkOrderFilter);
            NewCommand = new ButtonCommand(OnExecuteNewCommand, "New");

            SearchCommand = new ButtonCommand(OnExecuteSearch, "Search");
            SearchMoreCommand = new ButtonCommand(OnExecuteSearchMore, "SearchMore");
            EditCommand = new ButtonCommand(OnExecuteEdit, "Edit");
            DeleteCommand = new ButtonCommand(OnExecuteDelete, "Delete");
#pragma warning disable
            // Paired with the removal in Dispose; while subscribed, the manager's event holds a
            // reference to this view model.
            _workOrderManager.NewWorkOrderCreated += OnNewWorkOrderCreated;
#pragma warning restore

        }

        private void OnNewWorkOrderCreated(object sender, Managers.Interfaces.Data.WorkOrder workOrder)
        {
            // New orders go to the top at index 0 instead of being appended after the loaded rows.
            WorkOrders.Insert(0, new WorkOrderRecordViewModel(workOrder));
        }

        private void OnExecuteDelete(object obj)
        {
            DeleteWorkOrder();
        }

        /// <summary>
        /// Needs a selection and a Yes answer before deleting on the server; the row is then found
        /// by Id and removed, and if no row matches the list is left unchanged. Being async void,
        /// its errors are logged here instead of reaching the command.
        /// </summary>
        private async void DeleteWorkOrder()
        {
            try
            {
                IsBusy = true;
                Managers.Interfaces.Data.WorkOrder workorder = CheckWorkOrderSelected();
                if (workorder != null)
                {
                    if (_uiManager.ShowMessageBox("Warning", "DeleteWorkOrderConfirm", MessageBoxButtonEnum.YesNo) ==
                        MessageBoxResult.Yes)
                    {
                        await _workOrderManager.DeleteAsync(workorder.Id);
                        // The row is removed only after DeleteAsync completes, so a failed delete
                        // leaves it in the list.
                        var record = WorkOrders.FirstOrDefault(x => x.Id == workorder.Id);
                        if (record != null)
                        {
                            WorkOrders.Remove(record);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"{ex}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The form view model stores the selected order object itself and its setters write into
        /// it, so edits made in the form change that same object.
        /// </summary>
        private async void OnExecuteEdit(object obj)
        {
            try
            {
                IsBusy = true;
                Managers.Interfaces.Data.WorkOrder workOrder = CheckWorkOrderSelected();
                if (workOrder != null)
                {
                    WorkOrderViewModel vm = new WorkOrderViewModel(workOrder);

                    await _uiManager.ShowPageAsync<IWorkOrderPageViewModel>(vm, false, true);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"OnExecuteEdit workorder ex :{ex}");

            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns the manager's selection, or null after a SelectOneWorkOrder warning, so callers
        /// only need a null check.
        /// </summary>
        private Managers.Interfaces.Data.WorkOrder CheckWorkOrderSelected()
        {
            var ret = _workOrderManager.SelectedWorkOrder;
            if (ret == null)
            {
                _uiManager.ShowMessageBox("Warning", "SelectOneWorkOrder", MessageBoxButtonEnum.Ok);
            }
            return ret;
        }

        private async void OnExecuteNewCommand(object o)
        {
            try
            {
                IsBusy = true;
                // No order is passed, so the form creates an empty order and its submit will call
                // create rather than update.
                WorkOrderViewModel vm = new WorkOrderViewModel();

                await _uiManager.ShowPageAsync<IWorkOrderPageViewModel>(vm, false, true);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"OnExecuteNewCommand workorder ex :{ex}");

            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Shows the list page first, then starts an unforced load; the load is not awaited, so
        /// this method returns while it runs.
        /// </summary>
        protected override async void OnClickMenuItem(object o)
        {
            try
            {
                await _uiManager.ShowPageAsync<IWorkOrderSystemPageViewModel>(this, true, true);

                SearchLatestWorkOrders(false);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"OnClickMenuItem workorder ex :{ex}");
            }
        }

        private void OnExecuteSearchMore(object o)
        {
            SearchMoreWorkOrders();
        }


        /// <summary>
        /// force is true only from the Search button and false from the menu click; how it changes
        /// the fetch is up to the manager.
        /// </summary>
        private async void SearchLatestWorkOrders(bool force)
        {
            try
            {
                _platformManager.MainDispatcher.Invoke(() => { IsBusy = true; });

                await _workOrderManager.GetLatestWorkOrdersAsync(force);

                // Clearing comes after the fetch succeeds, so a failed fetch keeps the old rows;
                // ToList takes a snapshot of the manager's list before iterating it.
                WorkOrders.Clear();
                foreach (var item in _workOrderManager.WorkOrders.ToList())
                {
                    WorkOrders.Add(new WorkOrderRecordViewModel(item));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"GetMoreExamReocords failed, ex:{ex}");
            }
            finally
            {
                _platformManager.MainDispatcher.Invoke(() => { IsBusy = false; });
            }
        }

        /// <summary>
        /// Appends without clearing: the manager keeps the earlier pages, so only the orders after
        /// the rows already shown are added.
        /// </summary>
        private async void SearchMoreWorkOrders()
        {
            try
            {
                _platformManager.MainDispatcher.Invoke(() => { IsBusy = true; });

                await _workOrderManager.GetMoreWorkOrdersAsync();

                // For example, with 20 rows shown and 35 orders in the manager after the fetch,
                // orders 21 to 35 are added.
                foreach (var item in _workOrderManager.WorkOrders.Skip(WorkOrders.Count).ToList())
                {
                    WorkOrders.Add(new WorkOrderRecordViewModel(item));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"GetMoreExamReocords failed, ex:{ex}");
            }
            finally
            {
                _platformManager.MainDispatcher.Invoke(() => { IsBusy = false; });
            }
        }

        private void OnExecuteSearch(object o)
        {
            SearchLatestWorkOrders(true);
        }

        public override void Dispose()
        {
            // Releases the filter and detaches the handler added in the constructor.
            Filter.Dispose();
            _workOrderManager.NewWorkOrderCreated -= OnNewWorkOrderCreated;
        }

    }
}
