/*
 * Produces estimated-fetal-weight related values for a measured feature. It passes the feature,
 * its result folder for the selected fetus, and the current scan's exam date and gestational age
 * to the obstetric data provider's EFW model. It then converts the returned representation into
 * named values using the measure settings. The measure service is resolved once at construction,
 * and Register does nothing.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Primitives.EFW;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    internal class EFWProcessor : INamedObject<string>, ICalculatorProcessor
    {
        public const string Id = "EFWProcessor";

        private readonly IMeasureService _measureService;
        private readonly ICalculator _calculator;

        public string Name
        {
            get;
            private set;
        }

        public EFWProcessor(CalculatorProcessorMeta meta, ICalculator calculator)
        {
            // Both arguments are required. The processor's name comes from the meta, and the
            // calculator supplies the reference item used to locate the folder.
            if (meta == null) throw new ArgumentNullException("meta");
            if (calculator == null) throw new ArgumentNullException("calculator");
            _calculator = calculator;

            Name = meta.Name;
            _measureService = ServiceManager.Instance.GetService<IMeasureService>();
        }

        public IReadableDictionary<ValueBase> Execute(IMeasuredFeature feature)
        {
            // The folder may be null here and is passed on as is. Without a scan node there is
            // no exam date or gestational age, so no weight is calculated and EFW, GA and EDD are
            // written empty.
            FolderNode measureItemFolder = ValueReferenceProcessor.FindMeasureItemFolder(_measureService.Results, _measureService.ObstetricDataProvider.SelectedFetusIndex, _calculator.RefItem);
            ScanNode scanNode = _measureService.GetScanNode();
            if (scanNode == null)
            {
                return EFW.RepresentationToFeatureValues(null, _measureService.Settings);
            }

            // UpdateEFWValues returns the representation that RepresentationToFeatureValues turns
            // into the dictionary handed back to the caller.
            EFWRepresentation repre = _measureService.ObstetricDataProvider.EFW.UpdateEFWValues(feature, measureItemFolder, scanNode.ExamDate, scanNode.GestationalAge);
            var calculatedValues = EFW.RepresentationToFeatureValues(repre, _measureService.Settings);

            return calculatedValues;
        }

        public void Register(bool isRegister)
        {
        }
    }
}
