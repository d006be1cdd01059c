/*
 * Holds the state of the flip guide ring view and relays it between the FlipGuideAnnulus adorner
 * model and the view. The constructor copies the model's bottom-right corner and touch position.
 * While the view model is active, each AdornerChanged event copies the touch position again and
 * raises a change notification. In the other direction, the view writes the computed rotation into
 * AngleDelta, which passes it straight to the model.
 */
using System.Windows;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.FourDMode.Adorners;
using Alsaren.Modules.RenderModule.View.Adorners;

namespace Alsaren.Modules.FourD.View.Adorners
{
    /// <summary>
    /// Class: FlipGuideAnnulusViewModel
    /// </summary>
    public class FlipGuideAnnulusViewModel :SychroAdornerViewModel<FlipGuideAnnulus>
    {
        #region Constructors

        /// <summary>
        /// Constructs instance of class.
        /// </summary>
        /// <param name="flipGuideAnnulus">Adorner model that directs behavior of view.</param>
        public FlipGuideAnnulusViewModel(FlipGuideAnnulus flipGuideAnnulus,IViewPort viewPort)
            :base(flipGuideAnnulus,viewPort)
        {
            // The corner is wrapped into the property's nullable type. Copying both values here
            // gives listeners starting values before any model event arrives.
            AreaBottomRight=new Point?(flipGuideAnnulus.AreaBottomRight);
            TouchTrackPosition = flipGuideAnnulus.TouchTrackPosition;
        }
        public readonly double TouchCircleRadius = 20;
        #endregion // Constructors
        private Point _touchCircleCenterPoint;
        private Point _guideCircleCenterPoint;
        #region Properties

        #region Property: TrackCircleArea
        private Point _touchFollowCirclePostion;
        private Point? _areaBottomRight;
        public Point?  AreaBottomRight
        {
            get { return _areaBottomRight; }
            set
            {
                _areaBottomRight = value;
                RaisePropertyChanged(() => AreaBottomRight);
            }
        }

        private double _angleDelta = 0;

        /// <summary>
        /// The setter forwards every value to the adorner model and raises no change notification.
        /// The getter only returns the last value set here.
        /// </summary>
        public double AngleDelta
        {
            get { return _angleDelta; }
            set
            {
                _angleDelta = value;
                Adorner.AngleDelta = _angleDelta;
            }
        }

        public Point TouchTrackPosition { 
            get { return _touchFollowCirclePostion; }
            set
            {
                _touchFollowCirclePostion = value;
                RaisePropertyChanged(() => TouchTrackPosition);
            }
        }
        private bool _isRotateAxisStart;
        public bool IsRotateAxisStart
        {
            get { return _isRotateAxisStart;}
            set
            {
               _isRotateAxisStart = value;
                RaisePropertyChanged(()=>IsRotateAxisStart);
            }
        }

        public bool IsEnable { get; set; }

        #endregion

        #endregion // Properties
        #region Method: OnIsActiveChanged

        /// <summary>
        /// Hooks-up and Un-hooks the adorner changed event, when user activates or de-activates the adorner.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            // The handler is attached when IsActive becomes true and detached when it becomes
            // false, so model changes reach this view model only while it is active.
            base.OnIsActiveChanged();

            if (Adorner != null)
            {
                if (IsActive)
                {
                    Adorner.AdornerChanged += OnAdornerChanged;
                }
                else
                {
                    Adorner.AdornerChanged -= OnAdornerChanged;
                }
            }
        }

        #endregion // Method: OnIsActiveChanged

        #region Method: OnAdornerChanged

        /// <summary>
        /// This method updates the adorner view, when any property of FlipGuideAnnulus changes.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="args">Event argument.</param>
        private void OnAdornerChanged(object sender, System.EventArgs args)
        {
            // Only the touch position is refreshed from the model. A later change to the model's
            // AreaBottomRight is not copied after construction.
            var adorner = sender as FlipGuideAnnulus;
            if (adorner != null)
            {
               
                TouchTrackPosition = adorner.TouchTrackPosition;
            }
        }

        #endregion // Method: OnAdornerChanged
    }
}
