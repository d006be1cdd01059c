/*
 * Wraps a mode parameter with the mode's UI metadata, found by matching ParamId against the
 * parameter's name. When the metadata has a Key, the key replaces Name, and Description becomes
 * the ShortcutName or, if that is empty, the key. Value is formatted through the metadata when it
 * exists; otherwise the base value is used.
 */
using System;
using System.Linq;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Modules.Common.ViewModels
{
    public class InfoWindowParameterViewModel : ParamVM,IInfoWindowParameterViewModel
    {
        private readonly IMode _mode;
        private readonly UIParamMeta _uiMeta;

        /// <summary>
        /// Null when no metadata matched.
        /// </summary>
        public string Unit { get { return this._uiMeta == null ? null : this._uiMeta.Unit; } }
        public override string Value
        {
            get
            {
                if (this.Param==null||this._uiMeta == null) return base.Value;
                return UIParamMeta.GetParamValue(this._uiMeta, this.Param);
            }
        }

        public string Description { get; private set; }

        public InfoWindowParameterViewModel(IMode mode, ParameterBase param):base(param)
        {
            if (mode == null) throw new ArgumentNullException("mode");

            this._mode = mode;

            if (param != null)
            {
                // Matched against the name that base(param) provided, before this block replaces
                // it. With no match or an empty Key, Description stays null.
                this._uiMeta = this._mode.Meta.UiParamMetas.FirstOrDefault(item => item.ParamId == this.Name);
                if (this._uiMeta != null && !string.IsNullOrEmpty(this._uiMeta.Key))
                {
                    this.Name = this._uiMeta.Key;
                    this.Description = string.IsNullOrEmpty(this._uiMeta.ShortcutName) ? this.Name : this._uiMeta.ShortcutName ;
                }
            }
        }
    }
}
