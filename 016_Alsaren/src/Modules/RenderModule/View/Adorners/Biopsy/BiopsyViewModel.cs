using System;
using System.Linq.Expressions;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using Alsaren.Modules.RenderModule.View.Adorners.ScaleBars;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.RenderModule.View.Adorners.Biopsy
{
    /// <summary>
    /// BiopsyViewModel
    /// </summary>
    public class BiopsyViewModel : SychroAdornerViewModel<Models.Adorners.Biopsy.Biopsy>
    {
        /// <summary>
        /// The _system setting manager
        /// </summary>
        private readonly ISystemSettingManager _systemSettingManager;
        /// <summary>
        /// The _show biopsy center line
        /// </summary>
        private bool _showBiopsyCenterLine;
        /// <summary>
        /// The _show biopsy out line
        /// </summary>
        private bool _showBiopsyOutLine;
        /// <summary>
        /// The _show out line index
        /// </summary>
        private int _showOutLineIndex;
        /// <summary>
        /// The _distance tag radius
        /// </summary>
        private float _distanceTagRadius;
        /// <summary>
        /// Gets a value indicating whether [show biopsy center line].
        /// </summary>
        /// <value><c>true</c> if [show biopsy center line]; otherwise, <c>false</c>.</value>
        public bool ShowBiopsyCenterLine
        {
            // Reflects the BiopsyLineType setting; true for the guideline modes, false for the
            // parallel-line mode. An unrecognised type value leaves it unchanged.
            get { return _showBiopsyCenterLine; }
            private set
            {
                // Raises the change only when the value differs, unlike the other setters here,
                // which notify on every assignment.
                if (_showBiopsyCenterLine != value)
                {
                    _showBiopsyCenterLine = value;
                    RaisePropertyChanged(() => ShowBiopsyCenterLine);
                }
            }
        }
        /// <summary>
        /// Gets a value indicating whether [show biopsy out line].
        /// </summary>
        /// <value><c>true</c> if [show biopsy out line]; otherwise, <c>false</c>.</value>
        public bool ShowBiopsyOutLine
        {
            get { return _showBiopsyOutLine; }
            private set
            {
                _showBiopsyOutLine = value;
                RaisePropertyChanged(() => ShowBiopsyOutLine);
            }
        }
        /// <summary>
        /// Gets the index of the show out line.
        /// </summary>
        /// <value>The index of the show out line.</value>
        public int ShowOutLineIndex
        {
            get { return _showOutLineIndex; }
            private set
            {
                _showOutLineIndex = value;
                RaisePropertyChanged(() => ShowOutLineIndex);
            }
        }
        /// <summary>
        /// Gets the distance tag radius.
        /// </summary>
        /// <value>The distance tag radius.</value>
        public float DistanceTagRadius
        {
            get { return _distanceTagRadius; }
            private set
            {
                _distanceTagRadius = value;
                RaisePropertyChanged(() => DistanceTagRadius);
            }
        }
        /// <summary>
        /// Gets the left line points.
        /// </summary>
        /// <value>The left line points.</value>
        public PointCollection LeftLinePoints { get; private set; }
        /// <summary>
        /// Gets the center line points.
        /// </summary>
        /// <value>The center line points.</value>
        public PointCollection CenterLinePoints { get; private set; }
        /// <summary>
        /// Gets the right line points.
        /// </summary>
        /// <value>The right line points.</value>
        public PointCollection RightLinePoints { get; private set; }
        /// <summary>
        /// Gets the long split gaps.
        /// </summary>
        /// <value>The long split gaps.</value>
        public int LongSplitGaps { get; private set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="BiopsyViewModel"/> class.
        /// </summary>
        /// <param name="biopsy">The biopsy.</param>
        public BiopsyViewModel(Models.Adorners.Biopsy.Biopsy biopsy) : base(biopsy)
        {
            // Resolved once through the service locator, so the setting manager must be registered
            // before this view model is built.
            _systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
        }
        /// <summary>
        /// Called when [is active changed].
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            // The base handling runs first so that IsActive already holds the new state when it is
            // read below.
            base.OnIsActiveChanged();
            // The three parameters are looked up again on every activation change. A missing
            // parameter, or one that is not a StringParameter, gets no handler and is skipped
            // without error.
            var biopsyLineType = _systemSettingManager.Parameters.TryGetItem("BiopsyLineType") as Models.Base.Parameters.StringParameter;
            var showBiopsyOutLineIndex = _systemSettingManager.Parameters.TryGetItem("ShowBiopsyOutLineIndex") as Models.Base.Parameters.StringParameter;
            var distanceTagRadius = _systemSettingManager.Parameters.TryGetItem("BiopsyDistanceTagRadius") as Models.Base.Parameters.StringParameter;
            // Handlers are attached on activation and detached on deactivation, so an inactive
            // overlay does not react to setting changes. Detaching a handler that was never
            // attached does nothing.
            if (IsActive)
            {
                if (biopsyLineType != null)
                {
                    biopsyLineType.ValueChanged += BiopsyLineType_ValueChanged;
                }
                if (showBiopsyOutLineIndex != null)
                {
                    showBiopsyOutLineIndex.ValueChanged += ShowBiopsyOutLineIndex_ValueChanged;
                }
                if (distanceTagRadius != null)
                {
                    distanceTagRadius.ValueChanged += BiopsyDistanceTagRadiusValueChanged;
                }
                // Pushes the current setting values once, since the handlers only fire on later
                // changes. They take no arguments, so the order of these calls does not matter.
                ShowBiopsyOutLineIndex_ValueChanged(this, System.EventArgs.Empty);
                BiopsyDistanceTagRadiusValueChanged(this, System.EventArgs.Empty);
                BiopsyLineType_ValueChanged(this, System.EventArgs.Empty);
            }
            else
            {
                if (biopsyLineType != null)
                {
                    biopsyLineType.ValueChanged -= BiopsyLineType_ValueChanged;
                }
                if (showBiopsyOutLineIndex != null)
                {
                    showBiopsyOutLineIndex.ValueChanged -= ShowBiopsyOutLineIndex_ValueChanged;
                }
                if (distanceTagRadius != null)
                {
                    distanceTagRadius.ValueChanged -= BiopsyDistanceTagRadiusValueChanged;
                }
            }
        }
        /// <summary>
        /// Biopsies the distance tag radius value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void BiopsyDistanceTagRadiusValueChanged(object sender, System.EventArgs e)
        {
            var parameter = _systemSettingManager.Parameters.TryGetItem("BiopsyDistanceTagRadius") as Models.Base.Parameters.StringParameter;
            if (parameter != null)
            {
                float value;
                // A value that does not parse as a float keeps the previous radius instead of
                // resetting it to zero.
                if (float.TryParse(parameter.Value, out value))
                {
                    DistanceTagRadius = value;
                }
            }
        }
        /// <summary>
        /// Shows the index of the biopsy out line value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void ShowBiopsyOutLineIndex_ValueChanged(object sender, System.EventArgs e)
        {
            var parameter = _systemSettingManager.Parameters.TryGetItem("ShowBiopsyOutLineIndex") as Models.Base.Parameters.StringParameter;
            if (parameter != null)
            {
                int value;
                // A value that does not parse as an int leaves ShowOutLineIndex unchanged.
                if (int.TryParse(parameter.Value, out value))
                {
                    ShowOutLineIndex = value;
                }
            }
        }
        /// <summary>
        /// Biopsy the line type value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void BiopsyLineType_ValueChanged(object sender, System.EventArgs e)
        {
            var parameter = _systemSettingManager.Parameters.TryGetItem("BiopsyLineType") as Models.Base.Parameters.StringParameter;
            if (parameter != null)
            {
                // Only these three values are recognised. Any other value leaves both visibility
                // flags as they were.
                switch (parameter.Value)
                {
                    case "BiopsyGuideline":
                        ShowBiopsyCenterLine = true;
                        ShowBiopsyOutLine = false;
                        break;
                    case "BiopsyParallelLine":
                        ShowBiopsyCenterLine = false;
                        ShowBiopsyOutLine = true;
                        break;
                    case "BiopsyGuidelineAndToleranceLine":
                        ShowBiopsyCenterLine = true;
                        ShowBiopsyOutLine = true;
                        break;
                }
            }
        }
        /// <summary>
        /// Called when [update].
        /// </summary>
        protected override void OnUpdate(bool viewPortChanged)
        {
            // The dash spacing follows the tissue scale bar for the current depth, so the guide
            // dots line up with the depth ticks.
            var scaleBarDashStyle = ScaleBarHelper.GetTissueScaleBarDashStyle(Adorner.Depth);
            CenterLinePoints = CaculateSpacingPointsByScaleBar(Adorner.CenterLinePoints, scaleBarDashStyle.SplitSpace);
            LeftLinePoints = CaculateSpacingPointsByScaleBar(Adorner.LeftLinePoints, scaleBarDashStyle.SplitSpace);
            RightLinePoints = CaculateSpacingPointsByScaleBar(Adorner.RightLinePoints, scaleBarDashStyle.SplitSpace);
            LongSplitGaps = scaleBarDashStyle.LongSplitGaps;
            // Notifications are raised by hand because these properties use auto setters that do
            // not notify.
            RaisePropertyChanged(() => LongSplitGaps);
            RaisePropertyChanged(() => CenterLinePoints);
            RaisePropertyChanged(() => LeftLinePoints);
            RaisePropertyChanged(() => RightLinePoints);
        }

        /// <summary>
        /// Calculates the spacing points by scale bar.
        /// </summary>
        /// <param name="linePoints">The line points.</param>
        /// <param name="splitSpace">The split space.</param>
        /// <returns></returns>
        private PointCollection CaculateSpacingPointsByScaleBar(Tuple<Point, Point> linePoints, double splitSpace)
        {
            // Direction and length of the guide line, measured from Item1 to Item2.
            var vector = new Vector(linePoints.Item2.X - linePoints.Item1.X, linePoints.Item2.Y - linePoints.Item1.Y);
            // Step length as a fraction of the whole line. For example, a 100-long line with
            // splitSpace 10 gives 0.1.
            var lengthRatio = splitSpace / vector.Length;
            var transformVector = vector * lengthRatio;
            // Number of whole steps that fit on the line. With ratio 0.1 this is 10, so points 0
            // through 10 are allocated.
            var count = (int)(1 / lengthRatio);
            var points = new Point[count + 1];
            // Every slot up to and including index count is written, so an exact fit places the
            // far endpoint at index count.
            for (var i = 0; i <= count; i++)
            {
                points[i] = new Point(linePoints.Item1.X + i * transformVector.X, linePoints.Item1.Y + i * transformVector.Y);
            }
            return new PointCollection(points);
        }
    }
}
