/*
 * Hosts one visual area on the main monitor and wires it to the view model found in its
 * DataContext. When the DataContext changes, or the view model's visual area changes, the control
 * unregisters the outgoing area from VisualAreaControlManager and from the render service's screen
 * point converter. It then registers the incoming area with ConvertLogicPointToPixelPoint. When
 * the FactoryDebug debugShowBorder setting is "1", it also follows the tissue image boundary, mode
 * changes and 4D state, and redraws an aqua boundary outline in OnRender. Debug subscriptions are
 * added and removed by checking the same _debugElement visibility, so they stay paired only while
 * that visibility is unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.RenderModule.View.Containers.Common;

namespace Alsaren.Modules.RenderModule.View.Containers.MainMonitor
{

    /// <summary>
    /// Interaction logic for VisualAreaControl.xaml
    /// </summary>
    public partial class VisualAreaControl
    {
        /// <summary>
        /// Latest boundary geometry copied from a TissueAreaViewModel; null until the first
        /// boundary notification, and OnRender skips drawing while it is null.
        /// </summary>
        private Geometry _imageBoundary;
        /// <summary>
        /// Decides whether OnRender outlines _imageBoundary; set by the debug setting, mode changes
        /// and 4D state changes.
        /// </summary>
        private bool _drawImageBoundary;
        /// <summary>
        /// The 3D mode currently subscribed for FourDStateChanged, kept so the handler can be
        /// detached when another 3D mode arrives.
        /// </summary>
        private IThreeD _threeD;

        public VisualAreaControl()
        {
            this.InitializeComponent();
            // Debug mode shows _debugElement and enables boundary drawing; any other setting
            // value, including the default "0", leaves both off.
            if (ResourceManager.AppSettings("FactoryDebug", "debugShowBorder", "0") == "1")
            {
                _debugElement.Visibility = Visibility.Visible;
                _drawImageBoundary = true;
            }

            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Teardown of the old view model runs before setup of the new one, so a control is never
        /// registered for two areas at once.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            VisualAreaViewModel oldVisualAreaViewModel = e.OldValue as VisualAreaViewModel;
            if (oldVisualAreaViewModel != null)
            {
                if (oldVisualAreaViewModel.VisualArea != null)
                {
                    // The ModeChanged handler is removed under the same visibility test used when
                    // it was added.
                    if (_debugElement.Visibility == Visibility.Visible)
                    {
                        oldVisualAreaViewModel.VisualArea.ModeChanged -= OnVisualAreaModeChanged;
                    }

                    VisualAreaControlManager.UnRegisterVisualArea(oldVisualAreaViewModel.VisualArea, this);

                    // Passing null as the converter clears the old area's screen point conversion.
                    var renderService = ServiceManager.Instance.GetService<IRenderService>();
                    renderService.RegisteToScreenPointConverter(oldVisualAreaViewModel.VisualArea, null);
                }

                oldVisualAreaViewModel.VisualAreaChanging -= OnVisualAreaChanging;

                TissueAreaViewModel vm = oldVisualAreaViewModel as TissueAreaViewModel;
                if (vm != null && _debugElement.Visibility == Visibility.Visible)
                {
                    vm.ImageBoundaryChanged -= OnTissueAreaViewModelImageBoundaryChanged;
                }
            }

            VisualAreaViewModel newVisualAreaViewModel = e.NewValue as VisualAreaViewModel;
            if (newVisualAreaViewModel != null)
            {
                // Setup is skipped unless an ancestor ScanImageControlBase has display target
                // ImageContainer; in that case nothing is subscribed or registered for the new
                // view model.
                ScanImageControlBase backwardScanImageControl = Utility.GetParentObject<ScanImageControlBase>(this);
                if (backwardScanImageControl == null || ScanImageControlBase.GetDisplayTarget(backwardScanImageControl) != DisplayTarget.ImageContainer)
                {
                    //企图避免画面中央的VisualAreaControl。拿到的DataContext是空的。
                    return;
                }

                // VisualAreaChanging lets the control move its registrations when the view model
                // swaps its visual area.
                newVisualAreaViewModel.VisualAreaChanging += OnVisualAreaChanging;

                TissueAreaViewModel vm = newVisualAreaViewModel as TissueAreaViewModel;
                if (vm != null && _debugElement.Visibility == Visibility.Visible)
                {
                    vm.ImageBoundaryChanged += OnTissueAreaViewModelImageBoundaryChanged;
                    // Invoked directly once so the current boundary is picked up without waiting
                    // for the next change event.
                    OnTissueAreaViewModelImageBoundaryChanged(vm, null);
                }
               
                if (newVisualAreaViewModel.VisualArea != null)
                {
                    if (_debugElement.Visibility == Visibility.Visible)
                    {
                        newVisualAreaViewModel.VisualArea.ModeChanged += OnVisualAreaModeChanged;
                        // Called once with the current area so the drawing flag matches its
                        // present mode straight away.
                        OnVisualAreaModeChanged(newVisualAreaViewModel.VisualArea, null);
                    }
                        
                    VisualAreaControlManager.RegisterVisualArea(newVisualAreaViewModel.VisualArea, this);
                    var renderService = ServiceManager.Instance.GetService<IRenderService>();
                    // The render service can now map this area's logical points to screen pixels
                    // through this control.
                    renderService.RegisteToScreenPointConverter(newVisualAreaViewModel.VisualArea, ConvertLogicPointToPixelPoint);
                }
               
            }
        }

        /// <summary>
        /// Chooses the drawing state by mode. A tissue mode that is also 3D defers to its 4D state,
        /// a tissue mode that is not 3D draws the boundary, and any other mode hides it.
        /// </summary>
        private void OnVisualAreaModeChanged(object sender, EventArgs e)
        {
            var visualArea = (IVisualArea)sender;
            IMode mode = visualArea.Mode;
            if (mode is ITissue)
            {
                var threeD = mode as IThreeD;
                if (threeD != null)
                {
                    // Detaches from the previous 3D mode before switching, so only the latest mode
                    // can change the flag.
                    if (_threeD != null)
                    {
                        _threeD.FourDStateChanged -= OnFourDStateChanged;
                    }

                    _threeD = threeD as IThreeD;

                    if (_threeD != null)
                    {
                        _threeD.FourDStateChanged += OnFourDStateChanged;
                        // Syncs the flag with the new mode's current InPre3D value right away.
                        OnFourDStateChanged(_threeD, null);
                    }
                }
                else
                {
                     _drawImageBoundary = true;
                     UpdateImageBoundary();
                }
            }
            else
            {
                _drawImageBoundary = false;
                UpdateImageBoundary();
            }
        }

        /// <summary>
        /// Draws the boundary only while the 3D mode reports InPre3D; for example InPre3D false
        /// sets the flag false and the outline disappears on the next render.
        /// </summary>
        private void OnFourDStateChanged(object sender, EventArgs e)
        {
            var threeD = (IThreeD)sender;
            if (!threeD.InPre3D)
            {
                _drawImageBoundary = false;
                UpdateImageBoundary();
            }
            else
            {
                _drawImageBoundary = true;
                UpdateImageBoundary();
            }
        }

        /// <summary>
        /// Stores the view model's boundary and requests a repaint; the sender must be a
        /// TissueAreaViewModel or the cast throws.
        /// </summary>
        private void OnTissueAreaViewModelImageBoundaryChanged(object sender, EventArgs e)
        {
            var vm = (TissueAreaViewModel)sender;
            _imageBoundary = vm.ImageBoundary;
            UpdateImageBoundary();
        }

        /// <summary>
        /// The view model's VisualArea is read here as the outgoing area and e.Instance as the
        /// incoming one. This depends on the event firing before the property is replaced.
        /// </summary>
        private void OnVisualAreaChanging(object sender, NotifyEventArgs<IVisualArea> e)
        {
            VisualAreaViewModel viewModel = (VisualAreaViewModel) sender;
            if (viewModel.VisualArea != null)
            {
                if (_debugElement.Visibility == Visibility.Visible)
                {
                    viewModel.VisualArea.ModeChanged -= OnVisualAreaModeChanged;
                }
                VisualAreaControlManager.UnRegisterVisualArea(viewModel.VisualArea, this);

                var renderService = ServiceManager.Instance.GetService<IRenderService>();
                renderService.RegisteToScreenPointConverter(viewModel.VisualArea, null);
            }

            // A null incoming area only tears down, leaving the control unregistered.
            if (e.Instance != null)
            {
                if (_debugElement.Visibility == Visibility.Visible)
                {
                    e.Instance.ModeChanged += OnVisualAreaModeChanged;
                    OnVisualAreaModeChanged(e.Instance, null);
                }

                VisualAreaControlManager.RegisterVisualArea(e.Instance, this);

                var renderService = ServiceManager.Instance.GetService<IRenderService>();
                renderService.RegisteToScreenPointConverter(e.Instance, ConvertLogicPointToPixelPoint);
            }
        }

        /// <summary>
        /// InvalidateVisual schedules a new OnRender pass, which rereads _drawImageBoundary and
        /// _imageBoundary.
        /// </summary>
        protected void UpdateImageBoundary()
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Both conditions are required: the flag alone draws nothing until a boundary geometry
            // has arrived.
            if (_drawImageBoundary && _imageBoundary != null)
            {
                drawingContext.DrawGeometry(null, 
                    new Pen(Brushes.Aqua, 1.0),
                    _imageBoundary);                    
            }
        }

        /// <summary>
        /// Maps a logical point through ConvertMatrix into control coordinates, then to screen
        /// pixels. PointToScreen needs the control to be connected to a presentation source.
        /// </summary>
        private Point ConvertLogicPointToPixelPoint(Point pt)
        {
            Point p = this.ConvertMatrix.Transform(pt);
            return PointToScreen(p);
        }        
    }
}
