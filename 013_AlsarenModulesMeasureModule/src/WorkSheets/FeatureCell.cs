// Written for the build: declared nowhere in the sources (FeatureRow makes one per column). The cell of
// a feature row: the measured feature of that column, named by its feature's description.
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
                    _feature = value;
                    var measured = _feature as MeasuredFeature;
                    Description = measured != null ? measured.CreatorDescription : (_feature != null ? _feature.Name : string.Empty);
                }
            }
        }

        protected override void OnDeActivate()
        {
        }
    }
}
