using System;
using System.Globalization;
using Alsaren.DataManager.Infrastructure;

namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// Written from its callers (the touch panel's image angle readout): a mode whose parameters are read as
    /// its record of the data manager's parameters.
    /// </summary>
    public interface IDMMode : IMode
    {
        ModeRecord ModeRecord { get; }
    }

    /// <summary>
    /// The parameters of a mode read by their record id; a parameter the mode lacks reads as the default.
    /// </summary>
    public class ModeRecord
    {
        private readonly IMode _mode;

        public ModeRecord(IMode mode)
        {
            _mode = mode;
        }

        public T GetParameter<T>(RecordParams id, T defaultValue)
        {
            var parameter = _mode.Parameters.TryGetItem(id);
            if (parameter == null || parameter.GetAsObject() == null)
            {
                return defaultValue;
            }
            return (T)Convert.ChangeType(parameter.GetAsObject(), typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A parameter of one of the data manager's tables (the 4D pages read the pre-image mark so): the mode
        /// keeps one list for all its tables, so it is read there; one the mode lacks reads as default(T).
        /// </summary>
        public T GetParameter<T>(Alsaren.DataManager.ParamCategoryEnum category, RecordParams id)
        {
            return GetParameter(id, default(T));
        }
    }
}
