/*
 * Declares read-only values: an int and a float factor, start and stop depths, a list of focus
 * depths, and a probe type string.
 */
using System.Collections.Generic;

namespace Alsaren.Interfaces
{
    public interface IVlabStatus
    {
        int DeciFactorAfe { get; }
        float DeciFactorMid { get; }
        float DepthStartmm { get; }
        float DepthStopmm { get; }
        IList<float> FocusDepthsmm { get; }
        string ProbeType { get; }
    }
}
