/*
 * Registers, with the render service's adorner factory, one pair of functions per adorner type:
 * one builds the view model for an adorner and the other names the template it is drawn with. Most
 * pairs are inline lambdas with a fixed template key. Location, ray and Simpson features use
 * private helpers that branch on the feature's BaseType, ellipses choose by BaseType, and straight
 * lines choose by ShapeType. The helpers return null or string.Empty when the adorner is not the
 * expected type or its BaseType is not handled. The factory is read from ServiceManager when
 * LoadConfiguration runs, so an IRenderService must already be available then.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Features;
using Alsaren.Modules.MeasureModule.Primitives.LvStudy;
using static Alsaren.Modules.MeasureModule.Primitives.VasPlaques;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.View.Adorners;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.RenderModule.View.Adorners.Annotation;
using Alsaren.Modules.RenderModule.View.Adorners.AuxiliaryLine;

namespace vCloud.Windows.Displayers.AlsarenDisplayer
{
    public static class AdornerConfiguration
    {
        /// <summary>
        /// Fetches the factory once and registers every pair on it; the view model lambdas ignore
        /// the visual and viewPort arguments they are given.
        /// </summary>
        public static void LoadConfiguration()
        {
            var adornerFactory = ServiceManager.Instance.GetService<IRenderService>().AdornerFactory;
            // The two annotation template keys carry no "Measure." prefix, unlike every measure
            // feature key below.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(TextAnnotation), (adorner, visual, viewPort) => new TextAnnotationViewModel((TextAnnotation) adorner), adorner => "TextAnnotationTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(IconAnnotation), (adorner, visual, viewPort) => new IconAnnotationViewModel((IconAnnotation) adorner), adorner => "IconAnnotationTemplate");
            // Location, ray and Simpson features pair a creator with a parser that test the same
            // BaseType values, so a new BaseType needs a branch in both or its view model and
            // template will not match.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(LocationFeature), CreateLocationFeatureViewModel, ParseLocationFeatureTemplate);
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(RayFeature), CreateRayFeatureViewModel, ParseRayFeatureTemplate);
            // The splitter feature gets a fixed template here and is also accepted by
            // CreateRayFeatureViewModel.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(VasPlaqueSplitterFeature), (adorner, visual, viewPort) => new VasPlaqueSplitterVM(adorner as VasPlaqueSplitterFeature), adorner => "Measure.VasPlaqueSplitterTemplate");
            // Every straight line gets the same view model; only the template varies, by shape,
            // through ParseStraightLineFeatureTemplate.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(StraightLineFeature), (adorner, visual, viewPort) => new StraightLineViewModel(adorner as StraightLineFeature), ParseStraightLineFeatureTemplate);
            // Reuses the straight-line view model with the fixed plain straight-line key, so this
            // type never gets the half-circle template that ParseStraightLineFeatureTemplate can
            // pick.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(VasPlaqueLineFeature), (adorner, visual, viewPort) => new StraightLineViewModel(adorner as StraightLineFeature), adorner => "Measure.StraightLineTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(PolyLineFeature), (adorner, visual, viewPort) => new PolylineViewModel(adorner as PolyLineFeature), adorner => "Measure.PolylineTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(SimpsonPathFeature), CreateSimpsonFeatureViewModel, ParseSimpsonFeatureTemplate);
            // The ellipse view model is fixed, while the template is chosen by BaseType in
            // ParseEllipseFeatureTemplate.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(EllipseFeature), (adorner, visual, viewPort) => new EllipseViewModel(adorner as EllipseFeature), ParseEllipseFeatureTemplate);
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(TraceLineFeature), (adorner, visual, viewPort) => new TraceViewModel(adorner as TraceLineFeature), adorner => "Measure.TraceTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(RectFeature), (adorner, visual, viewPort) => new RectViewModel(adorner as RectFeature), adorner => "Measure.RectTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(ManualTraceFeature), (adorner, visual, viewPort) => new ManualTraceViewModel(adorner as ManualTraceFeature), adorner => "Measure.ManualTraceTemplate");
            // This is the only scan-image registration; its creator receives the adorner and a
            // scan image instead of a visual and view port.
            adornerFactory.RegisterScanImageAdornerViewModelCreator(typeof(AuxiliaryLineAdorner), (adorner, scanImage) => new AuxiliaryLineViewModel(adorner as AuxiliaryLineAdorner), adorner => "AuxiliaryLineTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(CardiacAxisFeature), (adorner, visual, viewPort) => new CardiacAxisViewModel(adorner as CardiacAxisFeature), adorner => "Measure.CardiacAxisTemplate");

            // Doppler trace features are shown with the semi-automatic trace view model and
            // template.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(DopplerTraceFeature), (adorner, visual, viewPort) => new SemiautoTraceViewModel(adorner as DopplerTraceFeature), adorner => "Measure.SemiautoTraceTemplate");
        }

        /// <summary>
        /// Depth gets DepthViewModel, while MDepth, Velocity and FlowVelocity all share
        /// LocationViewModel; the visual and viewPort arguments are not used.
        /// </summary>
        private static NotificationObject CreateLocationFeatureViewModel(IAdorner adorner, IVisual visual, IViewPort viewPort)
        {
            var locationFeature = adorner as LocationFeature;
            if (locationFeature != null)
            {
                // Example: a LocationFeature with BaseType Depth gets DepthViewModel here and
                // "Measure.DepthTemplate" from ParseLocationFeatureTemplate.
                if (locationFeature.BaseType == MeasureTypes.Depth)
                {
                    return new DepthViewModel(locationFeature);
                }

                if (locationFeature.BaseType == MeasureTypes.MDepth)
                {
                    return new LocationViewModel(locationFeature);
                }

                if (locationFeature.BaseType == MeasureTypes.Velocity)
                {
                    return new LocationViewModel(locationFeature);
                }
                if (locationFeature.BaseType == MeasureTypes.FlowVelocity)
                {
                    return new LocationViewModel(locationFeature);
                }
            }

            // Null covers both a non-LocationFeature and a LocationFeature whose BaseType has no
            // branch above.
            return null;
        }

        /// <summary>
        /// Mirrors CreateLocationFeatureViewModel branch for branch: only Depth has its own
        /// template, and the other three handled types share the location template.
        /// </summary>
        private static string ParseLocationFeatureTemplate(IAdorner adorner)
        {
            var locationFeature = adorner as LocationFeature;
            if (locationFeature != null)
            {
                if (locationFeature.BaseType == MeasureTypes.Depth)
                {
                    return "Measure.DepthTemplate";
                }

                if (locationFeature.BaseType == MeasureTypes.MDepth)
                {
                    return "Measure.LocationTemplate";
                }

                if (locationFeature.BaseType == MeasureTypes.Velocity)
                {
                    return "Measure.LocationTemplate";
                }
                if (locationFeature.BaseType == MeasureTypes.FlowVelocity)
                {
                    return "Measure.LocationTemplate";
                }
            }

            // An empty key is returned for the same cases in which the creator returns null.
            return string.Empty;
        }

        /// <summary>
        /// A RayFeature gets a RayViewModel only when its BaseType is Ray; otherwise the adorner is
        /// tested as a splitter feature.
        /// </summary>
        private static NotificationObject CreateRayFeatureViewModel(IAdorner adorner, IVisual visual, IViewPort viewPort)
        {
            var rayFeature = adorner as RayFeature;
            if (rayFeature != null && rayFeature.BaseType == MeasureTypes.Ray)
            {
                return new RayViewModel(rayFeature);
            }
            // Here the creator decides by the adorner's type, while ParseRayFeatureTemplate picks
            // the splitter template by BaseType VasPlaqueSplitter.
            var avp = adorner as VasPlaqueSplitterFeature;
            if (avp!=null)
            {
                  return new VasPlaqueSplitterVM(avp);
            }
            // Null for anything that is neither a Ray-typed RayFeature nor a splitter feature.
            return null;
        }

        /// <summary>
        /// Branches on BaseType: Ray gives the ray template and VasPlaqueSplitter the splitter
        /// template; other values give an empty key.
        /// </summary>
        private static string ParseRayFeatureTemplate(IAdorner adorner)
        {
            var rayFeature = adorner as RayFeature;
            if (rayFeature != null)
            {
                if (rayFeature.BaseType == MeasureTypes.Ray)
                {
                    return "Measure.RayTemplate";
                }
                if (rayFeature.BaseType == MeasureTypes.VasPlaqueSplitter)
                {
                    return "Measure.VasPlaqueSplitterTemplate";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// One feature type serves two drawings: BaseType SimpsonPath gets SimpsonPathViewModel and
        /// SimpsonTrace gets SimpsonTraceViewModel; other values return null.
        /// </summary>
        private static NotificationObject CreateSimpsonFeatureViewModel(IAdorner adorner, IVisual visual, IViewPort viewPort)
        {
            var simpsonPathFeature = adorner as SimpsonPathFeature;
            if (simpsonPathFeature != null)
            {
                if (simpsonPathFeature.BaseType == MeasureTypes.SimpsonPath)
                {
                    return new SimpsonPathViewModel(simpsonPathFeature);
                }

                if (simpsonPathFeature.BaseType == MeasureTypes.SimpsonTrace)
                {
                    return new SimpsonTraceViewModel(simpsonPathFeature);
                }
            }
            return null;
        }

        /// <summary>
        /// Must stay in step with CreateSimpsonFeatureViewModel, so each Simpson view model is
        /// paired with its own template.
        /// </summary>
        private static string ParseSimpsonFeatureTemplate(IAdorner adorner)
        {
            var simpsonFeature = adorner as SimpsonPathFeature;
            if (simpsonFeature != null)
            {
                if (simpsonFeature.BaseType == MeasureTypes.SimpsonPath)
                {
                    return "Measure.SimpsonPathTemplate";
                }

                if (simpsonFeature.BaseType == MeasureTypes.SimpsonTrace)
                {
                    return "Measure.SimpsonTraceTemplate";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Strain ellipses are drawn with the circle template and every other BaseType with the
        /// ellipse template, so an EllipseFeature never gets an empty key here.
        /// </summary>
        private static string ParseEllipseFeatureTemplate(IAdorner adorner)
        {
            var eclipseFeature = adorner as EllipseFeature;
            if (eclipseFeature != null)
            {
                if (eclipseFeature.BaseType == MeasureTypes.Strain)
                {
                    return "Measure.CircleTemplate";
                }
                return "Measure.EllipseTemplate";
            }

            return string.Empty;
        }

        /// <summary>
        /// The shape, not the BaseType, decides the drawing here. A HalfCircle shape is drawn as a half
        /// circle, and any other shape as a plain straight line. Both share StraightLineViewModel.
        /// </summary>
        private static string ParseStraightLineFeatureTemplate(IAdorner adorner)
        {
            var straighLine = adorner as StraightLineFeature;
            if (straighLine != null)
            {
                if (straighLine.ShapeType == StraightLineShapeEnum.HalfCircle)
                {
                    return "Measure.HalfCircleTemplate";
                }
                return "Measure.StraightLineTemplate";
            }

            // Reached only when the adorner is not a StraightLineFeature.
            return string.Empty;
        }
    }
}
