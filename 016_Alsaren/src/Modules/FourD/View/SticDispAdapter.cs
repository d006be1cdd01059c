/*
 * Enum parameter adapter that shows the first three enum values, or only two in the Pre3D state,
 * with every "STIC" substring removed. A meta change rebuilds the cached list that bounds Index. A
 * state change only pushes a new list to the target view model and leaves that cache unchanged.
 */
namespace Alsaren.Modules.FourD.View
{
    using System.Collections.Generic;
    using System.Linq;
    using Alsaren.DataManager.Infrastructure;
    using Alsaren.Models.Base;
    using Alsaren.Models.Base.ParamMetas;
    using Alsaren.Models.FourDMode;
    using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;

    public class SticDispAdapter: StringParameterAdapter
    {
        private List<string> _currentDisplayValues;
        public SticDispAdapter(RecordParams parameterId)
            : base(parameterId)
        {
        }

        /// <summary>
        /// The setter clamps to the cached list: with three cached values, 2 is kept and 3 becomes
        /// 0. Before the first meta change the cache is null, so every value becomes 0.
        /// </summary>
        public override int Index
        {
            get { return base.Index; }
            set
            {
                if (_currentDisplayValues != null && value < _currentDisplayValues.Count)
                    base.Index = value;
                else
                {
                    base.Index = 0;
                }
            }
        }

        /// <summary>
        /// This throws InvalidOperationException when Meta is not an EnumMeta, and it creates the
        /// cache on first use.
        /// </summary>
        protected override void OnParamterMetaChanged()
        {
            if (_currentDisplayValues==null){
                _currentDisplayValues = new List<string>();
            }
            EnumMeta enumMeta = this.Meta as EnumMeta;
            if (enumMeta == null)
            {
                throw new System.InvalidOperationException(string.Format("StringParameterAdapter meta can only support EnumMeta."));
            }
            // Only the first three enum values are shown, however many the meta holds.
            var values = new string[3];
            for (int i = 0; i < 3; i++)
            {
                values[i] = enumMeta.Values[i];
            }
            IEnumerable<string> d = this.FilterDisplayValue(values);
            IList<string> displayValues = d as IList<string> ?? d.ToList();
            this.SetCurrentDisplayValues(displayValues);
            this.TargetViewModel.UpdateValues(displayValues.ToArray());
        }

        private void SetCurrentDisplayValues(IEnumerable<string> values)
        {
            this._currentDisplayValues.Clear();
            this._currentDisplayValues.AddRange(values);
        }

        /// <summary>
        /// Pre3D shows two values and any other state shows three. The cache is not touched here,
        /// so Index bounds still follow the last meta change.
        /// </summary>
        public void UpdateValueByStateChanged(BaseState currentState)
        {
            EnumMeta enumMeta = this.Meta as EnumMeta;
            if (enumMeta != null)
            {
                int count =  (currentState == ThreeDModeStates.Pre3D ? 2 : 3);
                var values = new string[count];
                for (int i = 0; i < count; i++)
                {
                    values[i] = enumMeta.Values[i];
                }

                List<string> values2 = FilterDisplayValue(values).ToList();
                TargetViewModel.UpdateValues(values2.ToArray());
            }
        }
        /// <summary>
        /// For example, "STICRate" would be displayed as "Rate".
        /// </summary>
        private IEnumerable<string> FilterDisplayValue(IEnumerable<string> oldValues)
        {
            return oldValues.Select(oldValue => oldValue.Replace("STIC", "")).ToList();
        }

    }
}
