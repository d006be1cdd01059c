/*
 * Presents the AVI mode on the touch panel as a mode view model with no preloaded parameters and
 * no bottom keys, and holds its description at "AVI".
 */
namespace Alsaren.Modules.Avi.View.ViewModels
{
    using System.Collections.Generic;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Models.Avi.Replay.Modes;
    using Alsaren.Models.Base.Modes;
    using Alsaren.Modules.TouchPanelModule.ModeViewModels;

    public class AviViewModel : ModeViewModelBase
    {
        public AviViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, "AVI")
        {
            OnDescriptionChanged();
        }

        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            return new List<NamedViewModelBase>();
        }

        /// <summary>
        /// A description other than "AVI" is overwritten with "AVI". When it is already "AVI",
        /// listeners are still notified so that bindings refresh.
        /// </summary>
        protected override void OnDescriptionChanged()
        {
            if (Description != "AVI")
            {
                Description = "AVI";
            }
            else
            {
                RaisePropertyChanged(() => Description);
            }
        }

        public override void UpdateBottomKeys()
        {
            BottomKeys.Clear();
        }
    }
}
