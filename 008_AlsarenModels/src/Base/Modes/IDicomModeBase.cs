/*
 * Exposes the record data version and the software version. GetParameterValue is a generic lookup
 * by parameter name that also takes a default value.
 */
using System;
using Alsaren.DataManager.Infrastructure.Records;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.Modes
{
    public interface IDicomModeBase
    {
        Int32 RecordDataVersion { get; }
        String SoftwareVersion { get;}
        T GetParameterValue<T>(String paramName, T defaultValue);
    }
}
