/*
 * Exposes a LassoEraseRegion adorner to its view. TracePoints, ErasingMode and EraseInside read
 * straight through to the adorner, and RegisterBitmapGenerator passes the view's mask generator on
 * to it.
 */
namespace Alsaren.Modules.FourD.View.MagicCut {
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using Alsaren.DataManager.Utilities;
    using Alsaren.Models.Base.ViewPorts;
    using Alsaren.Models.FourDMode;
    using Alsaren.Modules.RenderModule.View.Adorners;

    public class LassoEraseRegionViewModel : SychroAdornerViewModel<LassoEraseRegion> {
        public ReadOnlyObservableCollection<Point> TracePoints {
            get {
                return this.Adorner.TracePoints;
            }
        }

        public bool ErasingMode {
            get {
                return this.Adorner.ErasingMode;
            }
        }
        
        public LassoEraseRegionViewModel(LassoEraseRegion adorner, IViewPort viewPort) : base(adorner, viewPort) {
        
        }


        public void RegisterBitmapGenerator(Func<int, int, NativeArray> generator)
        {
            Adorner.RegisterBitmapGenerator(generator);
        }

        /// <summary>
        /// The view reads EraseInside each time it generates a mask. No change notification is
        /// raised for it.
        /// </summary>
        public bool EraseInside
        {
            get
            {
                return this.Adorner.EraseInside;
            }
        }
        
        /// <summary>
        /// ErasingMode has no setter of its own, so its change is announced after every base update
        /// to make bindings read the adorner again.
        /// </summary>
        protected override void OnUpdate(bool viewPortChanged) {
            base.OnUpdate(viewPortChanged);
            RaisePropertyChanged(()=>ErasingMode);
        }
    }
}
