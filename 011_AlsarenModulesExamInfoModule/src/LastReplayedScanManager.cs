using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.ClipboardModule.Models;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// Written for the start (declared, looked up and implemented nowhere in the sources): the
    /// scan of the image the clipboard replayed last, which the running exam falls back on to
    /// find an application its current exam's scan does not hold.
    /// </summary>
    public class LastReplayedScanManager : ILastReplayedScanManager, IPostInitialize
    {
        public ScanInfo LastReplayedScan { get; private set; }

        void IPostInitialize.PostInitialize()
        {
            ServiceManager.Instance.GetService<IClipboardService>().ClipImageStartDisplay += OnClipImageStartDisplay;
        }

        private void OnClipImageStartDisplay(object sender, ClipImageStartDisplayEventArgs e)
        {
            LastReplayedScan = (ScanInfo)((IClipImageSource)e.ClipImage).ScanInfo;
        }
    }
}
