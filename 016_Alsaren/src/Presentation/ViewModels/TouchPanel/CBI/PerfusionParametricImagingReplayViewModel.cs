/*
 * Replay counterpart of the perfusion parametric imaging panel. It wraps each image of a
 * PerfusionParametricImagingReplayFunction in a ParametricImageViewModel and forwards the chosen
 * one to the function as SelectedImage. It has no drawing-style list or commands, but on
 * activation it likewise brings up the cursor through the hard keyboard service when the cursor is
 * hidden.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Manager;
using Alsaren.Models.SpecificImpl.Modes.CBI;
using Alsaren.Services.InputServices;

namespace Alsaren.Presentation.ViewModels.TouchPanel.CBI
{
    public class PerfusionParametricImagingReplayViewModel : ModalUiViewModel
    {
 
        public IEnumerable<ParametricImageViewModel> ParametricImages { get; private set; }

        private readonly PerfusionParametricImagingReplayFunction _function;

        public PerfusionParametricImagingReplayViewModel(PerfusionParametricImagingReplayFunction function)
        {
            if (function== null) throw new ArgumentNullException("function");
           _function = function; 
            // Wrappers are created once, from the images the function holds at construction.
            var images = new List<ParametricImageViewModel>();
            foreach (var image in _function.PPIImages)
            {
                images.Add(new ParametricImageViewModel(image));
            }
            ParametricImages = images;
        }
        /// <summary>
        /// Marks only the given wrapper as selected; null clears the function's SelectedImage and
        /// leaves the wrapper flags alone.
        /// </summary>
        public void OnImageSelected(ParametricImageViewModel image)
        {
            if (image!=null)
            {
                image.IsSelected = true;
                _function.SelectedImage = image.Source;
            }
            else
            {
                _function.SelectedImage = null;
            }
        }
        public override void OnActive()
        {
            base.OnActive();
            var cursorService = ServiceManager.Instance.GetService<ICursorService>();
            // Nothing is sent when the cursor is already shown.
            if (!cursorService.ShowCursor)
            {
                var hardkeyboardService = ServiceManager.Instance.GetService<IHardkeyboardService>();
                hardkeyboardService.ExecuteAction(Alsaren.Infrastructure.Enums.ManagedParamIds.Cursor, 0, false, false);
            }
        }
    }
}
