/*
 * Declares a debug-parameter setter that takes a DebugParamEnum selector and an untyped payload,
 * plus a read-only expected band rate.
 */
namespace Alsaren.Acq
{
    public enum DebugParamEnum
    {
        RfSpeedTest,
        EnablePCIETest,
        GetPCIEResult,
        GetDDRTestResult,
    }

    public interface IHwDebugService
    {
        void SetDebugParameter(DebugParamEnum debugParam, object data);

        float ExpectedBandRate { get; }
    }
}
