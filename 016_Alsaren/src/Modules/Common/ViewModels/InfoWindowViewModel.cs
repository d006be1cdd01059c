/*
 * Builds the grouped parameter list for a scan image's active visual and keeps it current through
 * the image's events. When the active visual changes, all groups are disposed and cleared; if the
 * new visual is a special replay visual, its SpecialParameters supply fixed groups. When the
 * working modes of an ordinary visual change, mode-backed groups are removed, or inserted in a set
 * order. Mode groups (TitleVM) hold live rows that track value changes, while special groups
 * (StaticTitleVM) hold text snapshots. ParamVM supplies the value-change subscription, and its
 * Dispose removes it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.Common.ViewModels
{
    public class InfoWindowViewModel : ViewModel
    {
        readonly IScanImage _scanImage;
        ISpecialReplayVisual _specialReplayVisual;

        /// <summary>
        /// The ordered groups for binding: TitleVM entries for modes and StaticTitleVM entries for
        /// special visuals.
        /// </summary>
        public ObservableCollection<ITitleVM> Groups { get; private set; }

        public InfoWindowViewModel(IScanImage scanImage)
        {
            if (scanImage == null)
                throw new ArgumentNullException("scanImage");

            _scanImage = scanImage;
            Groups = new ObservableCollection<ITitleVM>();

            scanImage.ActiveVisualChanged += OnActiveVisualChanged;
            scanImage.ActiveVisualWorkingModesChanged += OnActiveVisualWorkingModesChanged;
            // Both handlers are run once by hand, clearing first and then adding, so the groups
            // match the current state before any event fires. The second call treats every current
            // working mode as added, so scanImage.ActiveVisual must not be null here.
            OnActiveVisualChanged(scanImage, null);
            OnActiveVisualWorkingModesChanged(scanImage,
                new CollectionChangedArgs<IMode>(null, scanImage.ActiveVisual.WorkingModes));
        }

        private void OnActiveVisualChanged(object sender, EventArgs e)
        {
            // Disposing each TitleVM detaches its rows' subscriptions before the list is cleared;
            // StaticTitleVM entries hold none and are simply dropped.
            for (int i = Groups.Count - 1; i >= 0; i--)
            {
                var group = Groups[i] as TitleVM;
                if (group != null)
                {
                    group.Dispose();
                }
            }

            Groups.Clear();

            // The previous special visual is unhooked so that it no longer rewrites these groups.
            if (_specialReplayVisual != null)
            {
                _specialReplayVisual.SpecialParametersChanged -= OnSpecialVisualSpecialParametersChanged;
                _specialReplayVisual = null;
            }

            var s = sender as IScanImage;
            if (s != null && s.ActiveVisual != null)
            {
                _specialReplayVisual = s.ActiveVisual as ISpecialReplayVisual;
                if (_specialReplayVisual != null)
                {
                    _specialReplayVisual.SpecialParametersChanged += OnSpecialVisualSpecialParametersChanged;
                }
            }

            // This runs even when the new visual is not special; with a null field the handler
            // does nothing.
            OnSpecialVisualSpecialParametersChanged(_specialReplayVisual, EventArgs.Empty);
        }

        private void OnActiveVisualWorkingModesChanged(object sender, CollectionChangedArgs<IMode> e)
        {
            // While a special replay visual is active, its groups come from SpecialParameters, so
            // mode changes are ignored.
            if (_scanImage.ActiveVisual is ISpecialReplayVisual)
            {
            }
            else
            {
                foreach (var removedMode in e.RemovedItems)
                {
                    // The loop walks backwards so RemoveAt does not shift indexes still to be
                    // visited. Each group leaves the list before it is disposed.
                    for (int i = Groups.Count - 1; i >= 0; i--)
                    {
                        var group = Groups[i] as TitleVM;
                        if (group != null)
                        {
                            if (group.Mode == removedMode)
                            {
                                Groups.RemoveAt(i);
                                group.Dispose();
                            }
                        }
                    }
                }
                foreach (var newMode in e.AddedItems)
                {
                    // Order is kept as tissue first; flow or tissue time-motion right after a
                    // tissue group; Doppler time-motion after the later of the tissue and flow
                    // groups.
                    if (newMode is ITissue)
                    {
                        Groups.Insert(0, CreateGroup(newMode));
                    }
                    else if (newMode is IFlow || newMode is ITissueTimeMotion)
                    {
                        // The group is inserted after the first tissue group found; with no tissue
                        // group, nothing is added for this mode.
                        for (int i = 0; i < Groups.Count; i++)
                        {
                            var group = Groups[i] as TitleVM;
                            if (group != null)
                            {
                                if (group.Mode is ITissue)
                                {
                                    Groups.Insert(i + 1, CreateGroup(newMode));
                                    break;
                                }
                            }
                        }
                    }
                    else if (newMode is IDopplerTimeMotion)
                    {
                        // The scan keeps the last match of each kind. Example: groups [Tissue,
                        // Flow] give iTissue 0 and iFlow 1, so the insert goes at 2. With neither
                        // kind present, both stay -1 and the group goes to index 0.
                        int iTissue = -1, iFlow = -1;
                        for (int i = 0; i < Groups.Count; i++)
                        {
                            var group = Groups[i] as TitleVM;
                            if (group != null)
                            {
                                if (group.Mode is ITissue)
                                {
                                    iTissue = i;
                                }

                                if (group.Mode is IFlow)
                                {
                                    iFlow = i;
                                }
                            }
                        }

                        Groups.Insert(Math.Max(iTissue, iFlow) + 1, CreateGroup(newMode));
                    }
                }
            }
        }

        private void OnSpecialVisualSpecialParametersChanged(object sender, EventArgs e)
        {
            if (_specialReplayVisual != null && _specialReplayVisual.SpecialParameters != null)
            {
                // A snapshot lets Groups change during the loop. This first pass drops groups and
                // rows whose names no longer appear, matching group Name to the special group's
                // Name and row Description to the parameter's Name.
                var existGroups = Groups.ToList();
                foreach (var existGroup in existGroups)
                {
                    var mergedGroup = _specialReplayVisual.SpecialParameters.FirstOrDefault(x => x.Name == existGroup.Name);
                    if (mergedGroup == null)
                    {
                        Groups.Remove(existGroup);
                    }
                    else
                    {
                        foreach (var existParameter in existGroup.Parameters.ToList())
                        {
                            var mergedParameter = mergedGroup.Parameters.FirstOrDefault(x => x.Name == existParameter.Description);
                            if (mergedParameter == null)
                            {
                                existGroup.Parameters.Remove(existParameter);
                            }
                        }
                    }
                }

                // The second pass replaces a matching row at the same index, so order holds and
                // bindings see a replace, or appends the row when it is new. Groups not yet
                // present are built as StaticTitleVM and added at the end.
                foreach (var specialParameterGroup in _specialReplayVisual.SpecialParameters)
                {
                    var existGroup = Groups.FirstOrDefault((x) => x.Name == specialParameterGroup.Name);
                    if (existGroup != null)
                    {
                        foreach (var specialParameter in specialParameterGroup.Parameters)
                        {
                            var param = new StaticInfoWindowParameterViewModel(specialParameter.Name, specialParameter.Value, specialParameter.Unit);
                            var tmpOld = existGroup.Parameters.FirstOrDefault((x) => x.Description == specialParameter.Name);
                            if (tmpOld != null)
                            {
                                int index = existGroup.Parameters.IndexOf(tmpOld);
                                existGroup.Parameters[index] = param;
                            }
                            else
                            {
                                existGroup.Parameters.Add(param);
                            }
                        }
                        continue;
                    }

                    var group = new StaticTitleVM(specialParameterGroup.Name);
                    foreach (var specialParameter in specialParameterGroup.Parameters)
                    {
                        var param = new StaticInfoWindowParameterViewModel(specialParameter.Name, specialParameter.Value, specialParameter.Unit);
                        group.Parameters.Add(param);
                    }

                    Groups.Add(group);
                }
            }
        }

        /// <summary>
        /// Creates one live row per info parameter of the mode, in the order the mode lists them.
        /// </summary>
        private TitleVM CreateGroup(IMode mode)
        {
            var group = new TitleVM(mode);
            foreach (ParameterBase param in mode.InfoParameters)
            {
                group.Parameters.Add(new InfoWindowParameterViewModel(mode, param));
            }

            return group;
        }
    }

    /// <summary>
    /// Wraps a parameter that may be null. With null, Name stays null, the three text properties
    /// read N/A and no event is hooked. Otherwise each ValueChanged re-announces Value until
    /// Dispose unhooks it.
    /// </summary>
    public class ParamVM : NotificationObject, INamedObject<string>, IDisposable
    {
        public string Name { get; protected set; }

        private readonly ParameterBase _param;


        public ParameterBase Param
        {
            get { return _param; }
        }

        public virtual string Value
        {
            get
            {
                return _param == null ? "N/A" : _param.GetAsString();
            }
        }

        public string Priority
        {
            get
            {
                // The result is formatted as Section[Priority]; for example, section A with
                // priority 2 gives A[2].
                return _param == null ? "N/A" : string.Format("{0}[{1}]", _param.Meta.Section, _param.Meta.Priority);
            }
        }

        public string DefaultValuePriority
        {
            get
            {
                return _param == null ? "N/A" : string.Format("{0}[{1}]", _param.DefaultValueSections, _param.DefaultValuePriority);
            }
        }

        public ParamVM(ParameterBase param)
        {
            _param = param;
            if (param != null)
            {
                this.Name = param.Name;
                _param.ValueChanged += OnParameterValueChanged;
            }
        }

        protected virtual void OnParameterValueChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => this.Value);
        }

        #region IDispose members

        public virtual void Dispose()
        {
            if (_param != null)
            {
                _param.ValueChanged -= OnParameterValueChanged;
            }
        }

        #endregion
    }

    /// <summary>
    /// A fixed row whose values are captured at construction and never change, so refreshes replace
    /// the whole object.
    /// </summary>
    public class StaticInfoWindowParameterViewModel : IInfoWindowParameterViewModel
    {
        public string Unit { get; private set; }

        public string Value { get; private set; }

        public string Description { get; private set; }

        public StaticInfoWindowParameterViewModel(string description, string value, string unit)
        {
            this.Unit = unit;
            this.Value = value;
            this.Description = description;
        }
    }

    public class StaticTitleVM : ITitleVM
    {
        public string Name { get; private set; }

        public ObservableCollection<IInfoWindowParameterViewModel> Parameters { get; private set; }

        public StaticTitleVM(string name)
        {
            this.Name = name;
            this.Parameters = new ObservableCollection<IInfoWindowParameterViewModel>();
        }
    }

    /// <summary>
    /// A group tied to a mode. It passes null to the base, so its own Value reads N/A and the base
    /// Dispose unhooks nothing.
    /// </summary>
    public class TitleVM : ParamVM, ITitleVM
    {
        public TitleVM(IMode mode)
            : base(null)
        {
            if (mode == null)
                throw new ArgumentNullException("mode");

            // The mode's display name becomes Name, which is the key the special-parameter merge
            // compares.
            this.Name = mode.Meta.DisplayName;
            this.Mode = mode;
            this.Parameters = new ObservableCollection<IInfoWindowParameterViewModel>();
        }

        public ObservableCollection<IInfoWindowParameterViewModel> Parameters { get; private set; }

        public IMode Mode { get; internal set; }

        /// <summary>
        /// Only rows of type InfoWindowParameterViewModel are disposed; these are the rows
        /// CreateGroup adds.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            foreach (var item in Parameters)
            {
                var subPara = item as InfoWindowParameterViewModel;
                if (subPara != null)
                {
                    subPara.Dispose();
                }
            }
        }
    }
}
