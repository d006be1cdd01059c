/*
 * Binds the color-map choice of a scan mode to a touch-panel list. Update tracks the mode's
 * ColorMap string parameter. Whenever that parameter changes, the list of working color maps is
 * rebuilt, either from the active visual's ColorMapConfigFunction or by splitting the parameter
 * value on commas, and pushed to the view model. Writing Index stores the chosen entry's text in
 * the bound string parameter. A value change on that parameter is turned back into a list position
 * kept within range. The config function is looked up again on each active-visual change.
 */
using System;
using System.Collections.Generic;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using ParamId = Alsaren.DataManager.Infrastructure.RecordParams;
using Alsaren.Models.Base.Visuals;
using System.Linq;
using Alsaren.Models.AdditionalFeatures;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    public class ColorMapAdapter : StringParameterAdapter
    {
       
        /// <summary>
        /// Display order of the color maps for the current mode; Index positions refer to this
        /// list.
        /// </summary>
        private List<string> _workingModeColorMaps;
        /// <summary>
        /// Null when the active visual offers no "ColorMapConfigFunction"; the comma-separated
        /// parameter value is used instead.
        /// </summary>
        private ColorMapConfigFunction _ColorMapConfigFunction;
        private IMode _mode;
        /// <summary>
        /// The mode's ColorMap parameter currently subscribed for ValueChanged; it is unsubscribed
        /// and cleared on each mode change.
        /// </summary>
        StringParameter _colorMapsParameter;
        public StringParameter ColorMaParameter
        {
            get{
                return Parameter as StringParameter;
            }
        }

        /// <summary>
        /// Sets the bind parameter.
        /// </summary>
        /// <value>The index.</value>
        public override int Index
        {
            // Any negative stored index reads as -1.
            get
            {
                if (_index < 0)
                {
                    return -1;
                }
                return _index;
            }
            // A negative value stores -1 and writes an empty string to the parameter. Otherwise
            // the entry at that position is written, or an empty string when the list is empty.
            // Example: with the list {"A","B"}, a value of 1 writes "B".
            set
            {
                string result = string.Empty;
                if (value < 0)
                {
                    _index = -1;
                }
                else
                {
                    _index = value;
                    if(_workingModeColorMaps.Count>0)
                        result = _workingModeColorMaps[_index];
                }

                var stringParameter = Parameter as StringParameter;
                if (stringParameter != null) stringParameter.Value = result;
            }
        }

        /// <summary>
        /// Starts at 0, so the first read returns the first entry.
        /// </summary>
        private int _index = 0;
        public ColorMapAdapter(ParamId parameterId)
            : base(parameterId)
        {
           _workingModeColorMaps = new List<string>();
            IProbeManager probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            if (probeManager != null)
            {
                probeManager.ScanImage.ActiveVisualChanged += ScanImage_ActiveVisualChanged;
                // Runs once immediately to pick up the config function of the current visual.
                ScanImage_ActiveVisualChanged(null, null);
            }
        }

        /// <summary>
        /// Only refreshes _ColorMapConfigFunction; the working list is rebuilt on the next ColorMap
        /// value change.
        /// </summary>
        void ScanImage_ActiveVisualChanged(object sender, EventArgs e)
        {
            IProbeManager probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            if (probeManager != null)
            {
                IVisual visual = probeManager.ScanImage.ActiveVisual;
                _ColorMapConfigFunction = visual.SupportedFunctions.TryGetItem("ColorMapConfigFunction") as ColorMapConfigFunction;
            }
        }

        public override void Update(IMode mode, UIParamMeta uiParamMeta)
        {
            // For a new mode, the old ColorMap subscription is dropped before the new one is made,
            // so only one parameter drives the list. The handler then runs at once to fill the
            // list. Passing the same mode skips this block.
            if (_mode != mode)
            {
                _mode = mode;
                if (_colorMapsParameter != null)
                {
                    _colorMapsParameter.ValueChanged -= OnWorkingColorMapsChanged;
                    _colorMapsParameter = null;
                }

                if (_mode != null)
                {
                    _colorMapsParameter = mode.Parameters.GetItem<StringParameter>(ParamId.ColorMap);
                    if (_colorMapsParameter != null)
                    {
                        _colorMapsParameter.ValueChanged += OnWorkingColorMapsChanged;
                        OnWorkingColorMapsChanged(_colorMapsParameter, EventArgs.Empty);
                    }
                }
            }

            // Logs and throws when no view model is attached; the mode bookkeeping above has
            // already been done by then.
            if (TargetViewModel == null)
            {
                Logger.WriteLineError("Can't update ParameterAdapterBase with null  HostViewModel.");
                throw new InvalidOperationException("Can't update ParameterAdapterBase with null  HostViewModel.");
            }

            this.UIParamMeta = uiParamMeta;
            this._mode = mode;

            // When the UI meta names an Info entry, that entry's UI meta is looked up in the mode
            // and its parameter becomes InfoParameter. Otherwise, and when there is no mode,
            // InfoParameter is null.
            if (_mode != null)
            {
                Parameter = mode.Parameters.TryGetItem(VName.ToEnum(uiParamMeta.ParamId));
                if (!string.IsNullOrEmpty(uiParamMeta.Info))
                {
                    uiParamMeta = _mode.Meta.UiParamMetas.TryGetItem(uiParamMeta.Info);
                    InfoParameter = _mode.Parameters[VName.ToEnum(uiParamMeta.ParamId)];
                }
                else
                {
                    InfoParameter = null;
                }
            }
            else
            {
                InfoParameter = null;
                Parameter = null;
            }
        }
        /// <summary>
        /// Clears the list first, so repeated changes never append duplicates. Example without a
        /// config function: the value "A,,B" splits into "A" and "B", and the empty entry is
        /// dropped.
        /// </summary>
        private void OnWorkingColorMapsChanged(object sender, EventArgs e)
        {
            _workingModeColorMaps.Clear();
            if (_ColorMapConfigFunction != null)
            {
                _workingModeColorMaps.AddRange(_ColorMapConfigFunction.GetWorkingColorMaps(_mode));
            }
            else
            {
                StringParameter parameter = _mode.Parameters.TryGetItem(ParamId.ColorMap) as StringParameter;
                if ((parameter != null) && (parameter.Value != null))
                {
                    string tempParameter = parameter.Value;
                    string[] colorMaps = tempParameter.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string colorMap in colorMaps)
                    {
                        _workingModeColorMaps.Add(colorMap);
                    }
                }
            }
            TargetViewModel.UpdateValues(_workingModeColorMaps.ToArray());
        }

        /// <summary>
        /// Left empty because the list comes from OnWorkingColorMapsChanged, not from the meta.
        /// </summary>
        protected override void OnParamterMetaChanged()
        {
        }

        /// <summary>
        /// Runs only while no config function exists or it is not currently configuring. A numeric
        /// value is kept within the list range: with three maps, "5" becomes 2 and "-1" becomes 0.
        /// Any other text is looked up by name, falling back to 0 when it is not found. The result
        /// goes to the view model as an index with empty text.
        /// </summary>
        protected override void OnParamterValueChanged(object sender, EventArgs e)
        {
            if ((_ColorMapConfigFunction != null && !_ColorMapConfigFunction.IsColorMapsConfiging) ||
                _ColorMapConfigFunction==null)
            {
                StringParameter stringParam = Parameter as StringParameter;
                if ((stringParam!=null) && (stringParam.Value != null) && (_workingModeColorMaps != null) && (_workingModeColorMaps.Count > 0))
                {
                    int index = 0;

                    if (int.TryParse(stringParam.Value, out index))
                    {
                        if (index > (_workingModeColorMaps.Count - 1))
                        {
                            index = _workingModeColorMaps.Count - 1;
                        }
                        else if (index < 0)
                        {
                            index = (_workingModeColorMaps.Count > 0) ? 0 : -1;
                        }
                    }
                    else
                    {
                        index = _workingModeColorMaps.IndexOf(stringParam.Value);
                        if ((index == -1) && (_workingModeColorMaps.Count > 0))
                        {
                            index = 0;
                        }
                    }

                    TargetViewModel.UpdateValue(string.Empty, index);
                }
            }
        }
    }
}
