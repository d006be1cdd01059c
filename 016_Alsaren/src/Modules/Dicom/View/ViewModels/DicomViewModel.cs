/*
 * Mode view model for DICOM that keeps its Description fixed at "DICOM", preloads no parameters
 * and builds its bottom keys from the parent visual's replay commands.
 */
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using System.Collections.Generic;
using Alsaren.Models.Base.Modes;

namespace Alsaren.Modules.Dicom.View.ViewModels
{
    public class DicomViewModel : ModeViewModelBase
    {
        public DicomViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, "DICOM")
        {
            this.OnDescriptionChanged();
        }

        /// <summary>
        /// Writes "DICOM" when the description differs; otherwise it only raises the change
        /// notification, so listeners are told either way.
        /// </summary>
        protected override void OnDescriptionChanged()
        {
            if (this.Description != "DICOM")
                this.Description = "DICOM";
            else
                this.RaisePropertyChanged(() => this.Description);
        }

        protected override System.Collections.Generic.IList<Alsaren.Infrastructure.ViewModels.RedefineViewModels.NamedViewModelBase> PreLoadParameters()
        {
            return new System.Collections.Generic.List<NamedViewModelBase>();
        }
        /// <summary>
        /// Rebuilds BottomKeys from scratch each call. It needs Parent.Visual to be non-null.
        /// </summary>
        public override void UpdateBottomKeys()
        {
            this.BottomKeys.Clear();
            foreach (NamedViewModelBase model in
                                                    this.Parent.Visual.ImageRePlayCommands)
            {
                this.BottomKeys.Add(model);
            }


        }

    }
}
