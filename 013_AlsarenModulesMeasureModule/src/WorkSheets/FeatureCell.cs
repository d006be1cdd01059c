// Written for the build: declared nowhere in the sources (FeatureRow makes one per column). The cell of
// a feature row: the measured feature of that column, named by its feature's description. It follows the
// feature's values while active: calculators clear and remake them after the row took the first ones, so each
// new or changed value with WorksheetAffinity is handed to the row.
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    internal class FeatureCell : WorkSheetCell<FeatureRow>
    {
        private IMeasuredFeature _feature;

        internal FeatureCell(WorkSheetColumn column, FeatureRow row, IMeasuredFeature feature)
            : base(column, row)
        {
            Feature = feature;
        }

        internal IMeasuredFeature Feature
        {
            get { return _feature; }
            set
            {
                if (!ReferenceEquals(_feature, value))
                {
                    if (_feature != null) _feature.ValuesChanged -= OnValuesChanged;
                    _feature = value;
                    if (_feature != null) _feature.ValuesChanged += OnValuesChanged;
                    var measured = _feature as MeasuredFeature;
                    Description = measured != null ? measured.CreatorDescription : (_feature != null ? _feature.Name : string.Empty);
                }
            }
        }

        private void OnValuesChanged(object sender, DictionaryChangedArgs<string, ValueBase> e)
        {
            foreach (var item in e.ModifiedItems)
            {
                if (item.Action != ValueChangedAction.Removed && item.NewValue != null && item.NewValue.WorksheetAffinity)
                {
                    Row.Add(Column, item.NewValue);
                }
            }
        }

        protected override void OnDeActivate()
        {
            if (_feature != null) _feature.ValuesChanged -= OnValuesChanged;
        }
    }
}
