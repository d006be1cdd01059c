// Written for the build: declared nowhere in the sources; in the namespace of the touch panel's CBI pages, which name
// them (the views of 015 and the adapter find them there). The contrast (CBI) perfusion parametric imaging of a
// visual, listed among its functions under the name "PerfusionParametricImagingFunction": whether it is offered
// (Enabled) and whether it runs; a change of either raises StateChanged. Its parametric images (PPIImages), the one
// chosen and how its region is drawn (DrawingStyle, raising DrawingStyleChanged) are the page's, which opens (window key
// "PPIView", with the function) when the imaging starts; computing the images belongs to the acquisition engine, which
// is not here. The replay keeps the images of a stored run.
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Manager;
using Alsaren.Models.SpecificImpl.Modes.CBI;

namespace Alsaren.Presentation.ViewModels.TouchPanel.CBI
{
    public class PerfusionParametricImagingFunction : FunctionBase
    {
        private bool _running;
        private bool _enabled;
        private DrawingStyle _drawingStyle;
        private readonly List<ParametricImage> _ppiImages = new List<ParametricImage>();

        public event EventHandler DrawingStyleChanged;

        public IEnumerable<ParametricImage> PPIImages
        {
            get { return _ppiImages; }
        }

        public ParametricImage SelectedImage { get; set; }

        public DrawingStyle DrawingStyle
        {
            get { return _drawingStyle; }
            set
            {
                if (_drawingStyle == value) return;
                _drawingStyle = value;
                var handler = DrawingStyleChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        public PerfusionParametricImagingFunction()
        {
            Name = FunctionIds.PerfusionParametricImagingFunction;
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                OnStateChanged();
            }
        }

        public bool Running
        {
            get { return _running; }
            set
            {
                if (_running == value) return;
                _running = value;
                OnStateChanged();
                if (_running)
                {
                    var uiService = ServiceManager.Instance.GetService<IUiService>();
                    uiService.ShowUi(uiService.CreateWindow("PPIView", this));
                }
            }
        }
    }

    public class PerfusionParametricImagingReplayFunction : FunctionBase
    {
        private readonly List<ParametricImage> _ppiImages = new List<ParametricImage>();

        public PerfusionParametricImagingReplayFunction()
        {
            Name = FunctionIds.PerfusionParametricImagingReplayFunction;
        }

        public IEnumerable<ParametricImage> PPIImages
        {
            get { return _ppiImages; }
        }

        public ParametricImage SelectedImage { get; set; }
    }
}
