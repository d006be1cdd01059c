/*
 * Adapts a GeometryFeature into a bindable adorner view model. While active, it listens to the
 * feature's visibility, points, active point and result index events and turns them into
 * IsVisible, Points, ActivePointIndex and Annotation changes. OnIsActiveChanged adds or removes
 * these handlers. On activation it also replays visibility and points, so the view model matches
 * the feature at once. Derived view models extend OnUpdate and OnIsActiveChanged to add
 * feature-specific properties.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class MeasureAdornerVMBase<T> : MeasureAdornerVMBase where T : GeometryFeature
    {
        #region Fields

        /// <summary>
        /// Set once in the constructor after a null check, so it is never null afterwards; every
        /// handler reads the feature through it.
        /// </summary>
        private readonly T _adorner;

        private Calliper _calliper;
        private string _annotation;

        #endregion

        #region Properties

        protected T Adorner { get { return _adorner; } }

        public sealed override string Annotation
        {
            get { return _annotation; }
            protected set
            {
                if (!string.Equals(_annotation, value))
                {
                    _annotation = value;
                    RaisePropertyChanged(() => Annotation);
                }
            }
        }

        public override int ActivePointIndex
        {
            // Read live from the feature; OnActivePointChanged raises the change notification for
            // it.
            get { return _adorner.ActivePointIndex; }
        }

        public Calliper Calliper
        {
            get { return _calliper; }
            set
            {
                if (_calliper != value)
                {
                    _calliper = value;
                    RaisePropertyChanged(() => Calliper);
                }
            }
        }

        #endregion

        #region GeometryAdornerVisualBase Methods

        protected MeasureAdornerVMBase(T adorner)
        {
            if (adorner == null)
                throw new ArgumentNullException("adorner");
            _adorner = adorner;
            // Combines the feature's CustomizeCalliper with the shared MeasureSettingVM calliper;
            // derived classes may replace the result in OnUpdate.
            Calliper = Callipers.ParseCalliper(adorner.CustomizeCalliper, MeasureSettingVM.Instance.Calliper);
            Annotation = FormateAnnotation(_adorner);
            // Starts the view model active; OnIsActiveChanged decides on this flag whether to
            // attach or detach the feature handlers.
            IsActive = true;
        }

        protected sealed override Alsaren.Models.Base.Visuals.IAdorner GetAdorner()
        {
            return Adorner;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                _adorner.IsVisibleChanged += OnAdornerVisibleChanged;
                _adorner.PointsChanged += OnPointsChanged;
                _adorner.ActivePointChanged += OnActivePointChanged;
                _adorner.IndexInResultsChanged += OnIndexInResultsChanged;
                // Visibility is replayed before points, so the IsVisible check in OnPointsChanged
                // uses the feature's current visibility.
                OnAdornerVisibleChanged(_adorner, EventArgs.Empty);
                OnPointsChanged(_adorner, null);
            }
            else
            {
                _adorner.IsVisibleChanged -= OnAdornerVisibleChanged;
                _adorner.PointsChanged -= OnPointsChanged;
                _adorner.ActivePointChanged -= OnActivePointChanged;
                _adorner.IndexInResultsChanged -= OnIndexInResultsChanged;
            }
        }

        private void OnIndexInResultsChanged(object sender, EventArgs eventArgs)
        {
            this.Annotation = FormateAnnotation(_adorner);
        }

        private void OnActivePointChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => ActivePointIndex);
        }

        private void OnAdornerVisibleChanged(object sender, EventArgs e)
        {
            IsVisible = _adorner.IsVisible;
            if (IsVisible)
                OnUpdate();
        }

        /// <summary>
        /// Point changes are ignored while hidden; the next switch to visible calls OnUpdate and
        /// picks them up.
        /// </summary>
        private void OnPointsChanged(object sender, CollectionChangedArgs<Point> e)
        {
            if (IsVisible)
                OnUpdate();
        }

        protected virtual void OnUpdate()
        {
            // Each update builds a new PointCollection holding the feature's current points, so
            // bindings receive a fresh instance.
            Points = new PointCollection(this._adorner.Points);
            RaisePropertyChanged(() => Points);
        }

        /// <summary>
        /// formate annotation according to switch.
        /// </summary>
        /// <param name="adorner"></param>
        /// <returns></returns>
        protected string FormateAnnotation(T adorner)
        {
            // Brief text is the default when the ShowBriefAnnotation setting is missing or is not
            // a BoolParameter.
            var briefAnnotation = true;
            var sysParameterManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (sysParameterManager.Parameters.TryGetItem("ShowBriefAnnotation") is BoolParameter showBriefAnnotation)
            {
                briefAnnotation = showBriefAnnotation.Value;
            }

            // LV study line segments show only the result index, formatted with the invariant
            // culture. Other features get index, separator, text, where the separator is '.' for
            // non-empty text and a space for empty text: index 2 with brief text "D" gives "2.D",
            // and with empty text gives "2 ".
            if(adorner.BaseType== ItemMetas.MeasureTypes.LvStudyLineSeqments)
                return _adorner.IndexInResults.ToString(System.Globalization.CultureInfo.InvariantCulture);
            else
            return string.Format("{0}{2}{1}", _adorner.IndexInResults, briefAnnotation ? adorner.BriefAnnotation : adorner.Annotation, string.IsNullOrEmpty(briefAnnotation ? adorner.BriefAnnotation : adorner.Annotation) ? ' ' : '.');
        }

        #endregion
    }
}
