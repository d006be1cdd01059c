using System;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Carotid3D
{
    /// <summary>
    /// Page of the carotid display window. Its window hands it the way to make the 3D display
    /// panel's view model (the panel is the client's); the page makes it once and keeps it.
    /// </summary>
    public class CarotidDisplayPageViewModel : BasePageViewModel, ICarotidDisplayPageViewModel
    {
        private ICarotid3DDisplayPanelViewModel _displayPanelViewModel;

        public ICarotid3DDisplayPanelViewModel DisplayPanelViewModel
        {
            get => _displayPanelViewModel;
            private set
            {
                _displayPanelViewModel = value;
                OnPropertyChanged(() => DisplayPanelViewModel);
            }
        }

        public void CreateDisplayPanelViewModel(Func<ICarotid3DDisplayPanelViewModel> create)
        {
            if (DisplayPanelViewModel == null)
            {
                DisplayPanelViewModel = create();
            }
        }
    }
}
