using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// Page choosing a patch (also the sonopost patch page); OK submits the choice and closes it.
    /// </summary>
    public class SelectPatchPageViewModel : ModalPageViewModel, ISelectPatchPageViewModel, ISelectSonopostPatchPageViewModel
    {
        public SelectPatchPageViewModel()
        {
            OkCommand = new ButtonCommand(OnExecuteSubmitCommand, "OK");
        }

        public ButtonCommand OkCommand { get; }
    }
}
