// Written for the build: declared nowhere in the sources; only the members its callers use (here
// and in the views and view models), as ObstetricDataProvider implements them.
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Primitives.EFW;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    public interface IObstetricDataProvider
    {
        event EventHandler SelectedFetusIndexChanged;

        event EventHandler TotalFetusesChanged;

        EFW EFW { get; }

        int SelectedFetusIndex { get; set; }

        int TotalFetuses { get; }

        INamedList<IFetalBPSMethod> BPSMethods { get; }

        IReadableList<string> GetTableAuthors(OBTableCategory category);

        IReadableList<OBTableDescription> GetTableDescriptions(OBTableCategory category, string author);

        bool TableExists(OBTableCategory category, string author, string measureItem);

        OBTable GetOBTable(OBTableCategory category, string author, string measureNomenclature);

        GrowthIndexValueStatus TryLookupPercentileFromTable(OBTable table, float measureValue, Unit measureValueUnit, float gaInDays, out float percentile, out float limitation);

        GrowthIndexValueStatus TryLookupGestationalAgeFromTable(OBTable table, float measureValue, Unit measureValueUnit, out float growthAge);

        void UpdateOBTables();
    }
}
