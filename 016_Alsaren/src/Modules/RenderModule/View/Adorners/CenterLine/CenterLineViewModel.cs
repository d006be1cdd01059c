using System.Diagnostics.CodeAnalysis;using Alsaren.Models.Adorners.CenterLines;using Alsaren.Models.Base.ViewPorts;using Alsaren.Modules.RenderModule.View.Adorners.Geometries;using Alsaren.Modules.RenderModule.View.Adorners.ScaleBars;
namespace Alsaren.Modules.RenderModule.View.Adorners.CenterLine
{
    /// <summary>
    /// view model for <see cref="CenterLine"/>.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class CenterLineViewModel : SychroAdornerViewModel<Alsaren.Models.Adorners.CenterLines.CenterLine>
    {
        /// <summary>
        /// Gets the point.
        /// </summary>
        public PointCollection Points
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CenterLineViewModel"/> class.
        /// </summary>
        /// <param name="model">the model.</param>
        /// <param name="viewPort">the view port.</param>
        public CenterLineViewModel(Alsaren.Models.Adorners.CenterLines.CenterLine model, IViewPort viewPort)
            : base(model, viewPort)
        {
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="viewPortChanged">if set to <c>true</c> [view port changed].</param>
        protected override void OnUpdate(bool viewPortChanged)
        {
            // The profile is computed against the current view port, so the tick positions follow
            // pan and zoom.
            var profile = Adorner.GenerateProfile(ViewPort);

            // The tick points are the tissue vertical scale points between the profile's start and
            // end.
            Points=ScaleBarHelper.GetTissueVerticalScalePoints(profile.StartPoint, profile.EndPoint);

            RaisePropertyChanged(() => Points);
        }
    }
}
