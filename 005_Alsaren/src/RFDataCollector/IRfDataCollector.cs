/*
 * RF collector contract holding tissue and flow settings, valid beam count and frame rate, with
 * refresh calls for storage time and tissue state.
 */
namespace Alsaren.RFDataCollector
{
    public interface IRfDataCollector
    {
        bool IsSupportRfAdvanced { get; }
        int ValidBeamsNX { get; set; }
        RfDataCollectorStruct Tissue { get; set; }
        RfDataCollectorStruct Flow { get; set; }
        double FrameRate { get; set; }
        void UpdateStorageTime();
        void JudgeTissueStbState();
    }
}
