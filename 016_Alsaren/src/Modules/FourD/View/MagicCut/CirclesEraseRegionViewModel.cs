/*
 * Exposes a CirclesEraseRegion adorner to its view. TracePoints and ErasingMode read straight
 * through to the adorner, Radius is copied from it once at construction, and
 * RegisterBitmapGenerator passes the view's mask generator to the adorner.
 */
namespace Alsaren.Modules.FourD.View.MagicCut {
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using Alsaren.DataManager.Utilities;
    using Alsaren.Models.Base.ViewPorts;
    using Alsaren.Models.FourDMode;
    using Alsaren.Modules.RenderModule.View.Adorners;

    public class CirclesEraseRegionViewModel : SychroAdornerViewModel<CirclesEraseRegion> {
        public ReadOnlyObservableCollection<Point> TracePoints {
            get {
                return this.Adorner.TracePoints;
            }
        }
        
        /// <summary>
        /// This is a snapshot taken in the constructor, so a later change to the adorner's Radius
        /// does not appear here.
        /// </summary>
        public double Radius { get; private set; }

        public bool ErasingMode {
            get {
                return this.Adorner.ErasingMode;
            }
        }
        
        public CirclesEraseRegionViewModel(CirclesEraseRegion adorner, IViewPort viewPort) : base(adorner, viewPort) {
            Radius = adorner.Radius;
        }


        public void RegisterBitmapGenerator(Func<int, int, NativeArray> generator)
        {
            Adorner.RegisterBitmapGenerator(generator);
        }
        /// <summary>
        /// ErasingMode has no setter to raise notifications, so its change is announced after every
        /// base update to make bindings read the adorner again.
        /// </summary>
        protected override void OnUpdate(bool viewPortChanged) {
            base.OnUpdate(viewPortChanged);
            RaisePropertyChanged(()=>ErasingMode);
        }
    }
}
