/*
 * Provides a design-time TraceViewModel over a Design_ModesContainer, loading design data into
 * Paras and showing itself active in the Live state.
 */
using Alsaren.Modules.TouchPanelModule.TraceMode;
namespace Alsaren.Presentation.Shell.TouchPanelModule.DesignTimer
{
    public class Design_ECGModeViewModel : TraceViewModel
    {
        public Design_ECGModeViewModel()
            : base(new Design_ModesContainer())
        {
            CommonDesign.InitDesignTime(Paras);
            IsActive = true;
            State = Modules.TouchPanelModule.CommonPanel.ModePanelStates.Live;
        }
    }
}
