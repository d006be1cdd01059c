/*
 * Mode view model titled "3D/4D" that preloads no parameters and whose bottom keys copy the replay
 * commands of the parent's visual.
 */
namespace Alsaren.Modules.FourD.View.Replay
{
    using System.Collections.Generic;
    using System.Linq;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Models.Base.Modes;
    using Alsaren.Models.Base.Visuals;
    using Alsaren.Modules.TouchPanelModule.ModeViewModels;

    public class D3D4ViewModel : ModeViewModelBase
    {
        public D3D4ViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, "3D/4D")
        {
        }

        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            return new List<NamedViewModelBase>();

        }

        /// <summary>
        /// The keys are cleared first, so repeated calls rebuild the list instead of appending
        /// duplicates, and they keep the order of ImageRePlayCommands.
        /// </summary>
        public override void UpdateBottomKeys()
        {
            BottomKeys.Clear();
            foreach (var fourDViewModel in Parent.Visual.ImageRePlayCommands.Select(o => o))
            {
                this.BottomKeys.Add(fourDViewModel);
            }
        }
    }
}
