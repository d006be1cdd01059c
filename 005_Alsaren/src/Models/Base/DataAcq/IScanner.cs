/*
 * Scanner contract in which parameters keyed by RecordParams are set and read back as untyped
 * objects, and Name reports the scan type.
 */
using Alsaren.DataManager.Infrastructure;
using Alsaren.Enums;

namespace Alsaren.Models.Base.DataAcq
{
    public interface IScanner
    {
        void                 SetParameter(RecordParams name, object value);

        object               GetParameter(RecordParams name);

        ScanTypeEnum         Name();
    }
}
