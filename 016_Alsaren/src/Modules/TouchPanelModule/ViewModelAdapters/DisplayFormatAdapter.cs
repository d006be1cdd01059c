/*
 * Shows an enum-valued display-format parameter using short labels. The constructor fills a fixed
 * map from enum value names to labels. Each meta change translates every enum value in order and
 * sends the labels to the view model, so positions match the enum's order.
 */
using System;
using System.Collections.Generic;
using Alsaren.Models.Base.ParamMetas;
using ParamId = Alsaren.DataManager.Infrastructure.RecordParams;
using Alsaren.Models.Base.Parameters;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    class DisplayFormatAdapter :StringParameterAdapter
    {
        private readonly Dictionary<string, string> _map;
        public DisplayFormatAdapter(ParamId parameterId)
            : base(parameterId)
        {
            // Example: "UpDownHalfHalf" is shown as "V 1/2" and "FullOther" as "Full".
            _map = new Dictionary<string, string>();
            _map["UpDown13B"] = "V 2/3";
            _map["UpDownHalfHalf"] = "V 1/2";
            _map["UpDown23B"] = "V 1/3";
            _map["SideBySideHalfHalf"] = "H 1/2";
            _map["SideBySide14BOther"] = "H 3/4";
            _map["FullOther"] = "Full";
        }

        protected override void OnParamterMetaChanged()
        {
            // Returns quietly while no meta is set, unlike the color-map render adapter.
            if (Meta == null)
                return;
            var enumMeta = Meta as EnumMeta;
            if (enumMeta == null)
            {
                throw new InvalidOperationException(string.Format("StringParameterAdapter meta can only support EnumMeta."));
            }
            string[] values = enumMeta.Values;
            int len = values.Length;
            string[] displayValues = new string[values.Length];
            for (int i = 0; i < len; i++)
            {
                // Dictionary indexing throws KeyNotFoundException for any enum value missing from
                // the map.
                displayValues[i] = _map[values[i]];
            }
            TargetViewModel.UpdateValues(displayValues);
        }
    }
}
