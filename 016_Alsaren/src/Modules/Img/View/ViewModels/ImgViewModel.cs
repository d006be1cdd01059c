using System.Collections.Generic;

using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;

namespace Alsaren.Modules.Img.View.ViewModels
{
    /// <summary>
    /// Touch-panel mode page for image replay whose description is always "IMAGE".
    /// </summary>
    public class ImgViewModel : ModeViewModelBase
    {
        /// <summary>
        /// constructor with ModesContainer.
        /// </summary>
        /// <param name="rootViewModel">
        /// ModesContainer
        /// </param>
        public ImgViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, "IMAGE")
        {
            // Pushes the fixed description right after the base constructor has run.
            OnDescriptionChanged();
        }

        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            return new List<NamedViewModelBase>();
        }

        /// <summary>
        /// Forces any other description back to "IMAGE". If it is already "IMAGE", it still raises
        /// the notification so bindings refresh.
        /// </summary>
        protected override void OnDescriptionChanged()
        {
            if (Description != "IMAGE")
            {
                Description = "IMAGE";
            }
            else
            {
                // Fire property changed
                RaisePropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// Update bottom keys when play back and review status changed.
        /// </summary>
        public override void UpdateBottomKeys()
        {
            // Clear old bottom keys
            BottomKeys.Clear();

            // Add image replay bottom keys
            foreach (NamedViewModelBase key in Parent.Visual.ImageRePlayCommands)
            {
                // Bottom keys always mirror the parent's image replay commands, rebuilt from empty
                // on every call.
                BottomKeys.Add(key);
            }
        }
    }
}
