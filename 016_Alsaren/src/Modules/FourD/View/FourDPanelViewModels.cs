/*
 * View model set for the 4D touch panel; it differs from its base only in supplying a
 * FourDModesContainer bound to this instance.
 */
namespace Alsaren.Modules.FourD.View
{
    using Alsaren.Modules.FourD.View.ModeViewModels;
    using Alsaren.Modules.TouchPanelModule;

    public class FourDPanelViewModels : TouchPanelViewModels
    {
        private FourDModesContainer _fourDModesContainer;
        public FourDPanelViewModels()
        {
            
        }
        /// <summary>
        /// The container is stored in a field and also assigned to Modes.
        /// </summary>
        protected override void CreateModesContainer()
        {
            _fourDModesContainer = new FourDModesContainer(this);
            this.Modes = _fourDModesContainer;
        }
    }
}
