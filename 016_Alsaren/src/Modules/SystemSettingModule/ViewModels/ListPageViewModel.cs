/*
 * Base class for one settings tab, holding named groups of parameter view models that mirror
 * entries in SystemSettingManager.Parameters, matched by view-model name. A subclass fills
 * GroupViewModels in CreateParameters. InitializeParameters copies the stored values into the view
 * models. CheckValueIfChanged compares the view models with the store, and Save writes back only
 * the values that differ. Cine-loop groups are handled as a single float range parameter, and all
 * other groups are handled one parameter at a time according to the view model's type (string,
 * choice or bool).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Modules.SystemSettingModule.ViewModels
{
    public abstract class ListPageViewModel : ItemViewModelBase, INamedObject<string>
    {
        /// <summary>
        /// Only the parent and an empty group list are set up here; CreateParameters is not called,
        /// so a subclass must call it itself, as UsersSettingViewModel does in its constructor.
        /// </summary>
        protected ListPageViewModel(string name, SystemSettingWindowViewModel parent)
            : base(name)
        {
            this.Parent = parent;
            this.GroupViewModels = new NamedList<GroupViewModel>();
        }
        
        /// <summary>
        /// Implementations add their GroupViewModel instances to GroupViewModels.
        /// </summary>
        protected abstract void CreateParameters();

        public NamedList<GroupViewModel> GroupViewModels { get; set; }

        public SystemSettingWindowViewModel Parent
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Pushes each edited value into SystemSettingManager.Parameters, assigning only where the
        /// stored value differs from the view model. This base version always returns true;
        /// overrides may replace the whole procedure.
        /// </summary>
        public virtual bool Save()
        {
            Logger.WriteLineInfo("Saving tab : {0}", this.GetType().Name);
            // Treat CineLoopTimeSpaneViewModel specially.
            foreach (var groupViewModel in GroupViewModels)
            {
                // A cine-loop group stores one range; its CurrentValue goes into the
                // FloatParameter of the same name, cast to float.
                if (groupViewModel is CineLoopTimeSpaneViewModel)
                {
                    var range = ((CineLoopTimeSpaneViewModel) groupViewModel).Parameter;
                    if (range != null)
                    {
                        if (SystemSettingManager.Parameters.ContainsKey(range.Name))
                        {
                            if (((FloatParameter) SystemSettingManager.Parameters[range.Name]).Value !=
                                range.CurrentValue)
                            {
                                ((FloatParameter) SystemSettingManager.Parameters[range.Name]).Value =
                                    (float) range.CurrentValue;
                            }
                        }
                    }
                }
                else
                {
                    foreach (var viewModel in groupViewModel.Parameters)
                    {
                        // View models with no parameter of the same name in the store are skipped,
                        // so they are never written.
                        if (!SystemSettingManager.Parameters.ContainsKey(viewModel.Name)) continue;

                        #region Single string 
                        // This branch also catches MultiLineStringViewModel and PortViewModel,
                        // since both derive from SingleStringViewModel.
                        if (viewModel is SingleStringViewModel)
                        {
                            var paramString = SystemSettingManager.Parameters[viewModel.Name] as StringParameter;
                            if (paramString.Value != ((SingleStringViewModel) viewModel).Value)
                            {
                                paramString.Value = ((SingleStringViewModel) viewModel).Value;
                            }
                        }
                        #endregion

                        #region ChoicesviewModel
                        else if (viewModel is ChoicesViewModel)
                        {
                            // A choice is stored as the index of the selected entry, not as its
                            // text.
                            if (SystemSettingManager.Parameters[viewModel.Name].Index != viewModel.Index)
                            {
                                SystemSettingManager.Parameters[viewModel.Name].Index = viewModel.Index;
                            }
                        }
                        #endregion

                        #region BoolviewModel
                        else if (viewModel is BoolViewModel)
                        {
                            // A bool is stored as an index: checked maps to 1 and unchecked maps
                            // to 0. For example, a ticked box over a stored Index of 0 writes 1.
                            if (SystemSettingManager.Parameters[viewModel.Name].Index !=
                                (((BoolViewModel) viewModel).IsChecked ? 1 : 0))
                            {
                                SystemSettingManager.Parameters[viewModel.Name].Index =
                                    ((BoolViewModel) viewModel).IsChecked ? 1 : 0;
                            }
                        }
                        #endregion
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Makes the same comparisons as Save but writes nothing, returning true at the first
        /// difference and false when every comparable value matches. View models without a stored
        /// parameter never count as changed.
        /// </summary>
        public virtual bool CheckValueIfChanged()
        {
            foreach (var groupViewModel in GroupViewModels)
            {
                if (groupViewModel is CineLoopTimeSpaneViewModel)
                {
                    var range = ((CineLoopTimeSpaneViewModel)groupViewModel).Parameter;
                    if (range != null)
                    {
                        if (SystemSettingManager.Parameters.ContainsKey(range.Name))
                        {
                            if (((FloatParameter)SystemSettingManager.Parameters[range.Name]).Value != range.CurrentValue)
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    foreach (var viewModel in groupViewModel.Parameters)
                    {
                        if (!SystemSettingManager.Parameters.ContainsKey(viewModel.Name)) continue;

                        #region Single string
                        if (viewModel is SingleStringViewModel)
                        {
                            // Strings are compared through GetAsString here, whereas Save assigns
                            // the StringParameter's Value.
                            var value = SystemSettingManager.Parameters[viewModel.Name].GetAsString();
                            if (value != ((SingleStringViewModel) viewModel).Value)
                            {
                                return true;
                            }
                        }
                        #endregion

                        #region Checkedvalue
                        else if (viewModel is ChoicesViewModel)
                        {
                            if (SystemSettingManager.Parameters[viewModel.Name].Index != viewModel.Index)
                            {
                                return true;
                            }
                        }
                        #endregion

                        #region BoolviewModel
                        else if (viewModel is BoolViewModel)
                        {
                            if (SystemSettingManager.Parameters[viewModel.Name].Index !=
                                (((BoolViewModel) viewModel).IsChecked ? 1 : 0))
                            {
                                return true;
                            }
                        }
                        #endregion
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Loads the stored values into every group's view models, the reverse of Save. Call it
        /// before checking for changes, so that CheckValueIfChanged compares against freshly loaded
        /// values.
        /// </summary>
        public virtual void InitializeParameters()
        {
            foreach (var groupViewModel in GroupViewModels)
            {
                // These three service-tool group types are left out of loading entirely.
                if ((groupViewModel is ServiceToolDiagnosticGroupViewModel)
                    || (groupViewModel is ServiceToolLoggerGroupViewModel) || (groupViewModel is ServiceToolDatabaseMaintenanceGroupViewModel))
                {
                    continue;
                }

                if (groupViewModel is CineLoopTimeSpaneViewModel)
                {
                    // A missing cine-loop parameter disables its range view model; otherwise the
                    // range values are taken from the stored parameter.
                    var param = SystemSettingManager.Parameters.TryGetItem(((CineLoopTimeSpaneViewModel)groupViewModel).Parameter.Name);
                    if (param == null)
                    {
                        ((CineLoopTimeSpaneViewModel)groupViewModel).Parameter.IsEnabled = false;
                    }
                    else
                    {
                        ((CineLoopTimeSpaneViewModel)groupViewModel).Parameter.UpdateRangeValues(param);
                    }
                }      
                else
                {
                    // In S-video output groups, range view models first get their range values
                    // from the store, and the whole group then goes through the generic loader as
                    // well.
                    if (groupViewModel is SVideoOutputGroupViewModel)
                    {
                        foreach (var vm in groupViewModel.Parameters)
                        {
                            var rangeVm = vm as RangeViewModel;
                            if (rangeVm != null)
                            {
                                var param = SystemSettingManager.Parameters.TryGetItem(rangeVm.Name);
                                if (param == null)
                                {
                                    rangeVm.IsEnabled = false;
                                }
                                else
                                {
                                    rangeVm.UpdateRangeValues(param);
                                }
                            }                            
                        }       
                    }

                    InitializeGroupViewModelParameters(groupViewModel);                                   
                }
            }
        }

        /// <summary>
        /// Fills one group's view models from the store. A missing parameter disables its view
        /// model. An exception is logged and disables only the view model that raised it, and the
        /// loop goes on with the rest.
        /// </summary>
        public void InitializeGroupViewModelParameters(GroupViewModel groupViewModel)
        {
            foreach (var viewModel in groupViewModel.Parameters)
            {
                try
                {
                    var param = SystemSettingManager.Parameters.TryGetItem(viewModel.Name);         
                    if (param == null)
                    {
                        viewModel.IsEnabled = false;
                        continue;
                    }
                    // View models that have an Adapter are only checked for presence and enabling;
                    // their values are not loaded here.
                    if (viewModel.Adapter != null) continue;
                    if (viewModel is SingleStringViewModel)
                    {
                        // Strings are loaded as display text, with index 0.
                        viewModel.UpdateValue(param.GetAsString(), 0);
                    }
                    else if (viewModel is ChoicesViewModel)
                    {
                        // An enum meta supplies the choice list, and the stored Index selects the
                        // entry.
                        var enumMeta = param.Meta as EnumMeta;
                        if (enumMeta != null)
                        {
                            viewModel.UpdateValues(enumMeta.Values);
                            viewModel.UpdateValue(param.GetAsString(), param.Index);
                            continue;
                        }

                        // For range metas, each float value becomes one choice, formatted with the
                        // current UI culture. For example, 0.5 shows as "0,5" under a culture that
                        // uses a comma as decimal separator. When neither kind of meta is present,
                        // the choice view model is left unchanged.
                        List<string> list = new List<string>();
                        var rangeMeta = param.Meta as IRangeMeta;
                        if (rangeMeta != null)
                        {
                            foreach (float element in rangeMeta.Values)
                            {
                                list.Add(element.ToString(CultureInfo.CurrentUICulture));
                            }

                            viewModel.UpdateValues(list.ToArray());
                            viewModel.UpdateValue(param.GetAsString(), param.Index);
                            continue;
                        }
                        
                    }
                    else if (viewModel is BoolViewModel)
                    {
                        // For a testable bool, the update runs inside the disposable scope
                        // returned by CreateTestBreaker, which is disposed right after the update.
                        var testableBoolVm = viewModel as TestableBoolViewModel;
                        if (testableBoolVm != null)
                        {
                            using (testableBoolVm.CreateTestBreaker())
                            {
                                // Bools take only the stored Index; the display text is empty.
                                testableBoolVm.UpdateValue(string.Empty, param.Index);
                            }
                        }
                        else
                        {
                            viewModel.UpdateValue(string.Empty, param.Index);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("ViewModel:{0}, ex:{1}", viewModel.Name, ex);
                    viewModel.IsEnabled = false;
                    continue;
                }
            }
        }

        /// <summary>
        /// Hook for subclasses; it does nothing here.
        /// </summary>
        public virtual void UpdatePage()
        {
        }

        /// <summary>
        /// Validation hook; this base accepts every value.
        /// </summary>
        public virtual bool CheckValueValid()
        {
            return true;
        }
    }
}
