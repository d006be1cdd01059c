/*
 * Three cine playback choices: no cycle, single cycle or sequential cycle.
 */
namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels
{
    public enum CinePlayMode
    {
        NoCycle,
        SingleCycle,
        SequentialCycle
    }
}
