/*
 * Holds the ROI controls of a 4D mode panel: an EditRoi button plus CurveBound, LockRoi and FixRoi
 * toggles. Each control is created with its resource key and icon in the constructor, and the
 * properties are set only there.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.FourDMode;

namespace Alsaren.Modules.FourD.View.ModeViewModels
{
    public class RoiViewModel
    {
        /// <summary>
        /// Owning panel; a null owner is rejected with ArgumentNullException.
        /// </summary>
        private readonly D4ModeVMBase _owner;
        public RoiViewModel(D4ModeVMBase owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            _owner = owner;

            EditRoi = new ButtonCommand("EditRoi")
            {
                Icon = IconEnum.Roi,
            };
            CurveBound = new BoolViewModel("CurveBound")
            {
                Icon = IconEnum.Line,    
            };
            LockRoi = new BoolViewModel("LockRoi")
            {
                Icon = IconEnum.Lock,
            };
            FixRoi = new BoolViewModel("FixRoi")
            {
                Icon = IconEnum.Pin,
            };

            EditRoi.Executed += OnMyCommandExecuted;
        }

        private void OnMyCommandExecuted(object sender, EventArgs e)
        {
            
        }

        public ButtonCommand EditRoi { get; private set; }

        public BoolViewModel CurveBound { get; private set; }

        public BoolViewModel LockRoi { get; private set; }

        public BoolViewModel FixRoi { get; private set; }
    }
}
