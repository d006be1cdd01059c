/*
 * Adds a heart rate and a readable list of trigger points to the trace adorner contract.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.DataTypes;

namespace Alsaren.Models.Base.Adorners
{
    public interface IECGTraceAdorner : ITraceAdorner
    {
        double HeartRate
        {
            get;
        }
        IReadableList<DPoint> TrigPositions
        {
            get;
        }
    }
}
