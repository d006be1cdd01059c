/*
 * Extends ConfigTopItem with what its meta's calculator offers: enabled outputs, a primary output,
 * the supported formulas with the chosen one, and args that have a companion list of allowed
 * values. The constructor calls LoadItem once to build all of these. Without a calculator every
 * list stays empty and PrimaryOutputItem stays null. Choosing a formula writes its name back to
 * the calculator's working-formula argument.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigItem : ConfigTopItem
    {
        private ConfigFormularItem _workingFormular;
        private NamedList<ConfigOutputItem> _availableOutputs;
        private NamedList<ConfigFormularItem> _supportFormulars;
        private NamedList<ConfigurableArgItem> _configurableArgs;

        public INamedList<ConfigOutputItem> AvailableOutputs => _availableOutputs;
        public ConfigOutputItem PrimaryOutputItem { get; private set; }
        public INamedList<ConfigFormularItem> SupportFormulars => _supportFormulars;

        public ConfigFormularItem WorkingFormular
        {
            get
            {
                return this._workingFormular;
            }
            set
            {
                if (this._workingFormular != value)
                {
                    this._workingFormular = value;
                    if (this.WorkingFormularParam != null)
                    {
                        this.WorkingFormularParam.Value = this._workingFormular.Name;
                    }
                }
            }
        }
        /// <summary>
        /// Null when the meta has no calculator or the calculator lacks the working-formula
        /// argument; OutputsParam follows the same rule for the outputs argument.
        /// </summary>
        protected MeasureParam WorkingFormularParam
        {
            get
            {
                if (Meta.Calculator == null)
                {
                    return null;
                }
                return Meta.Calculator.Args.TryGetItem(MeasureParam.WorkingFormularKey);
            }
        }

        public MeasureParam OutputsParam
        {
            get
            {
                return Meta.Calculator == null ? null : Meta.Calculator.Args.TryGetItem(MeasureParam.OutputsKey);
            }
        }

        public INamedList<ConfigurableArgItem> ConfigurableArgs => _configurableArgs;

        public ConfigItem(ItemMeta meta) : base(meta)
        {
            _availableOutputs = new NamedList<ConfigOutputItem>();
            _supportFormulars = new NamedList<ConfigFormularItem>();
            _configurableArgs = new NamedList<ConfigurableArgItem>();
            LoadItem();
        }
        protected void LoadItem()
        {
            if (Meta.Calculator != null)
            {
                foreach (OutputItemMeta outputItemMeta in Meta.Calculator.AvailableOutputs)
                {
                    // An output is kept when it has no enabled argument or that argument parses as
                    // true. A value of false, or one that does not parse as a bool, skips the
                    // output.
                    MeasureParam isEnabledParam = outputItemMeta.Args.TryGetItem(MeasureParam.IsEnabledKey);
                    if (isEnabledParam != null)
                    {
                        bool isEnabled = true;
                        if (bool.TryParse(isEnabledParam.Value, out isEnabled))
                        {
                            if (!isEnabled)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                    var item = new ConfigOutputItem(outputItemMeta, this);
                    _availableOutputs.Add(item);
                }
                // The primary output is the kept output named by the primary-output argument.
                // Failing that, it is the first selected kept output, otherwise none. A disabled
                // output named here cannot become primary.
                MeasureParam primaryOutputParam = Meta.Calculator.Args.TryGetItem(MeasureParam.PrimaryOutputKey);
                if (primaryOutputParam != null && !string.IsNullOrEmpty(primaryOutputParam.Value) && _availableOutputs.ContainsKey(primaryOutputParam.Value))
                {
                    PrimaryOutputItem = AvailableOutputs.GetItem(primaryOutputParam.Value);
                }
                else
                {
                    IEnumerable<ConfigOutputItem> selectedOutputItems = _availableOutputs.FindAll(x => x.IsSelected);
                    if (selectedOutputItems.Count() > 0)
                    {
                        PrimaryOutputItem = selectedOutputItems.FirstOrDefault();
                    }
                    else
                    {
                        PrimaryOutputItem = null;
                    }
                }
                if (PrimaryOutputItem != null)
                {
                    // Only the primary output is flagged indispensable here.
                    PrimaryOutputItem.IsIndispensable = true;
                }

                foreach (FormularMeta formularMeta in Meta.Calculator.AvailableFormulars)
                {
                    _supportFormulars.Add(new ConfigFormularItem(formularMeta));
                }
                // The working formula is looked up only when formulas exist and the argument is
                // present. A name that is not among them gives null, and since the field starts as
                // null, the setter then changes nothing.
                if (_supportFormulars.Count > 0)
                {
                    if (WorkingFormularParam != null)
                    {
                        WorkingFormular = _supportFormulars.TryGetItem(WorkingFormularParam.Value);
                    }
                }

                // Each arg X is paired with the arg named X followed by ArgMetaPostfixKey, which
                // lists its allowed values. The pair is skipped if either name is already a key,
                // so a repeated arg name gives only one entry.
                foreach (MeasureParam param in Meta.Args)
                {
                    MeasureParam argMeta =
                        Meta.Args.TryGetItem($"{param.Name}{MeasureParam.ArgMetaPostfixKey}");
                    if (argMeta != null)
                    {
                        if (!_configurableArgs.ContainsKey(param.Name) &&
                            !_configurableArgs.ContainsKey(argMeta.Name))
                        {
                            _configurableArgs.Add(new ConfigurableArgItem(param, argMeta));
                        }
                    }
                }
            }
        }
    }
}
