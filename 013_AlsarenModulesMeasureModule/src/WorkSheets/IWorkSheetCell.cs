// Written for the build: declared nowhere in the sources; only the members its callers use, as
// WorkSheetCell implements them.
using System;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    public interface IWorkSheetCell : INamedObject<WorkSheetColumn>
    {
        event EventHandler Updated;

        string Description { get; }

        string AddtionalDescription { get; }

        WorkSheetRow Row { get; }

        void DeActivate();
    }
}
