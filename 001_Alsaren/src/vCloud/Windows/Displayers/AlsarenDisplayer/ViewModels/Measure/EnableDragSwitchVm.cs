/*
 * Holds two on/off flags, one for dragging folders and one for dragging items, in one shared
 * instance reached through Instance. Bound views are notified through RaisePropertyChanged only
 * when a flag actually changes.
 */
using System.Linq.Expressions;
using Alsaren.Infrastructure.ViewModels;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure
{
    public class EnableDragSwitchVm : ViewModel
    {
        private static EnableDragSwitchVm _instance = new EnableDragSwitchVm();

        private bool _enableFolderDrag;
        private bool _enableItemDrag;

        public static EnableDragSwitchVm Instance
        {
            get { return _instance ?? (new EnableDragSwitchVm()); }
        }

        public bool EnableFolderDrag
        {
            get { return this._enableFolderDrag; }
            set
            {
                // Setting the same value again raises nothing, so bindings see exactly one change
                // event per real transition; the same rule holds for EnableItemDrag below.
                if (this._enableFolderDrag != value)
                {
                    this._enableFolderDrag = value;
                    RaisePropertyChanged(() => this.EnableFolderDrag);
                }
            }
        }

        public bool EnableItemDrag
        {
            get { return this._enableItemDrag; }
            set
            {
                if (this._enableItemDrag != value)
                {
                    this._enableItemDrag = value;
                    RaisePropertyChanged(() => this.EnableItemDrag);
                }
            }
        }
    }
}
