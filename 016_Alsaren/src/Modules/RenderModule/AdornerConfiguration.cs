// Written for the build: nothing on the workstation registered its adorner view models (the cloud client's display
// does the same for itself in its own AdornerConfiguration). Registers, for each overlay model, the creator of the
// workstation's view model and the key of the DataTemplate that draws it (Themes/AdornerTemplates.xaml). An
// overlay drawn over a view port (the creator takes the view port, or nothing) is a visual area's, the colour bars
// and the body mark are the visual's, the auxiliary lines the scan image's. The start calls it once the render service is registered.
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Adorners.Biopsy;
using Alsaren.Models.Adorners.CenterLines;
using Alsaren.Models.Adorners.ColorBars;
using Alsaren.Models.Adorners.DopplerTraces;
using Alsaren.Models.Adorners.MDLines;
using Alsaren.Models.Adorners.Rois;
using Alsaren.Models.Adorners.ScaleBars;
using Alsaren.Models.Adorners.TgcBars;
using Alsaren.Models.AdditionalFeatures.PView;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl.Adorner;
using Alsaren.Models.Zoom.Rois;
using Alsaren.Modules.BodyPatternModule.View;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.ECG.Adorners;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Features;
using Alsaren.Modules.MeasureModule.Primitives.LvStudy;
using static Alsaren.Modules.MeasureModule.Primitives.VasPlaques;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.View.Adorners;
using Alsaren.Modules.RenderModule.View.Adorners.Annotation;
using Alsaren.Modules.RenderModule.View.Adorners.AuxiliaryLine;
using Alsaren.Modules.RenderModule.View.Adorners.Biopsy;
using Alsaren.Modules.RenderModule.View.Adorners.CenterLine;
using Alsaren.Modules.RenderModule.View.Adorners.ColorBars;
using Alsaren.Modules.RenderModule.View.Adorners.DopplerTraces;
using Alsaren.Modules.RenderModule.View.Adorners.ECGTraces;
using Alsaren.Modules.RenderModule.View.Adorners.MdLines;
using Alsaren.Modules.RenderModule.View.Adorners.NeedleEnhance;
using Alsaren.Modules.RenderModule.View.Adorners.PView;
using Alsaren.Modules.RenderModule.View.Adorners.Rois;
using Alsaren.Modules.RenderModule.View.Adorners.ScaleBars;
using Alsaren.Modules.RenderModule.View.Adorners.TgcBars;
using Alsaren.Presentation.ViewModels.RenderModule.Adorners.PView;
using Alsaren.Presentation.ViewModels.RenderModule.Adorners.Rois;

namespace Alsaren.Modules.RenderModule
{
    /// <summary>
    /// Holds no state of its own: every creator and template key it sets up is stored in the
    /// adorner factory of the render service, so the registrations last only as long as that
    /// factory.
    /// </summary>
    public static class AdornerConfiguration
    {
        /// <summary>
        /// Each registration pairs an overlay model type with two delegates, one that builds the
        /// view model and one that returns the DataTemplate key. The key delegate receives the
        /// adorner itself, so a type that comes in several shapes can pick its template per
        /// instance, as the helper methods below do by BaseType or ShapeType.
        /// </summary>
        public static void LoadConfiguration()
        {
            // The factory is read once, and every registration below goes to this same instance.
            var adornerFactory = ServiceManager.Instance.GetService<IRenderService>().AdornerFactory;

            // Comments and measurements.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(TextAnnotation), (adorner, visual, viewPort) => new TextAnnotationViewModel((TextAnnotation) adorner), adorner => "TextAnnotationTemplate");
            // A creator that uses a direct cast throws InvalidCastException if it is handed an
            // adorner of another type, while one that uses "as" passes null to the view model's
            // constructor instead.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(IconAnnotation), (adorner, visual, viewPort) => new IconAnnotationViewModel((IconAnnotation) adorner), adorner => "IconAnnotationTemplate");
            // LocationFeature, RayFeature and SimpsonPathFeature map one model type to several
            // view models, so both the creator and the key are methods that branch on BaseType.
            // Each creator must stay in step with its template method, so that a view model always
            // meets the template written for it.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(LocationFeature), CreateLocationFeatureViewModel, ParseLocationFeatureTemplate);
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(RayFeature), CreateRayFeatureViewModel, ParseRayFeatureTemplate);
            // The ray creator further down also builds this splitter view model, and the ray
            // template method also returns this key, so a change to the splitter's view model or
            // template has to be made in both places.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(VasPlaqueSplitterFeature), (adorner, visual, viewPort) => new VasPlaqueSplitterVM(adorner as VasPlaqueSplitterFeature), adorner => "Measure.VasPlaqueSplitterTemplate");
            // Every StraightLineFeature gets the same view model. Only the template depends on the
            // feature's ShapeType (see ParseStraightLineFeatureTemplate).
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(StraightLineFeature), (adorner, visual, viewPort) => new StraightLineViewModel(adorner as StraightLineFeature), ParseStraightLineFeatureTemplate);
            // The creator converts the adorner with "as StraightLineFeature", so it gets a
            // non-null model only if a VasPlaqueLineFeature is a StraightLineFeature. Its key is
            // fixed to the straight-line template, so ShapeType is never consulted for this type.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(VasPlaqueLineFeature), (adorner, visual, viewPort) => new StraightLineViewModel(adorner as StraightLineFeature), adorner => "Measure.StraightLineTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(PolyLineFeature), (adorner, visual, viewPort) => new PolylineViewModel(adorner as PolyLineFeature), adorner => "Measure.PolylineTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(SimpsonPathFeature), CreateSimpsonFeatureViewModel, ParseSimpsonFeatureTemplate);
            // Every EllipseFeature gets EllipseViewModel. The template alone tells a strain circle
            // from an ellipse.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(EllipseFeature), (adorner, visual, viewPort) => new EllipseViewModel(adorner as EllipseFeature), ParseEllipseFeatureTemplate);
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(TraceLineFeature), (adorner, visual, viewPort) => new TraceViewModel(adorner as TraceLineFeature), adorner => "Measure.TraceTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(RectFeature), (adorner, visual, viewPort) => new RectViewModel(adorner as RectFeature), adorner => "Measure.RectTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(ManualTraceFeature), (adorner, visual, viewPort) => new ManualTraceViewModel(adorner as ManualTraceFeature), adorner => "Measure.ManualTraceTemplate");
            // The auxiliary line is the only overlay registered on the scan image. Its creator is
            // handed the scan image but builds the view model from the adorner alone.
            adornerFactory.RegisterScanImageAdornerViewModelCreator(typeof(AuxiliaryLineAdorner), (adorner, scanImage) => new AuxiliaryLineViewModel(adorner as AuxiliaryLineAdorner), adorner => "AuxiliaryLineTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(CardiacAxisFeature), (adorner, visual, viewPort) => new CardiacAxisViewModel(adorner as CardiacAxisFeature), adorner => "Measure.CardiacAxisTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(DopplerTraceFeature), (adorner, visual, viewPort) => new SemiautoTraceViewModel(adorner as DopplerTraceFeature), adorner => "Measure.SemiautoTraceTemplate");

            // The image's own overlays.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(TissueScaleBar), (adorner, visual, viewPort) => new ScaleBarViewModel((ScaleBar) adorner, viewPort), adorner => "ScaleBarTemplate");
            // The three time-motion scale bars share the tissue scale bar's view model and
            // template: each is cast to the ScaleBar base and given the view port, so they differ
            // only in the model data they carry.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(TimeMotionTissueScaleBar), (adorner, visual, viewPort) => new ScaleBarViewModel((ScaleBar) adorner, viewPort), adorner => "ScaleBarTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(TimeMotionVelocityScaleBar), (adorner, visual, viewPort) => new ScaleBarViewModel((ScaleBar) adorner, viewPort), adorner => "ScaleBarTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(TimeMotionTimeScaleBar), (adorner, visual, viewPort) => new ScaleBarViewModel((ScaleBar) adorner, viewPort), adorner => "ScaleBarTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(BaseLine), (adorner, visual, viewPort) => new BaseLineViewModel((BaseLine) adorner, viewPort), adorner => "BaseLineTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(DopplerAnnotationMark), (adorner, visual, viewPort) => new DopplerAnnotationMarkViewModel((DopplerAnnotationMark) adorner, viewPort), adorner => "DopplerAnnotationMarkTemplate");
            // Of the view-port overlays, only the logo mark's view model also receives the visual.
            // The others here take the adorner and the view port, or the adorner alone.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(LogoMark), (adorner, visual, viewPort) => new LogoMarkViewModel((LogoMark) adorner, visual, viewPort), adorner => "LogoMarkTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(TgcBar), (adorner, visual, viewPort) => new TgcBarViewModel((TgcBar) adorner, viewPort), adorner => "TgcBarTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(CenterLine), (adorner, visual, viewPort) => new CenterLineViewModel((CenterLine) adorner, viewPort), adorner => "CenterLineTemplate");
            // The biopsy view model is built from the adorner alone, although the creator also
            // receives the visual and the view port.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(Biopsy), (adorner, visual, viewPort) => new BiopsyViewModel((Biopsy) adorner), adorner => "BiopsyTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(MdLine), (adorner, visual, viewPort) => new MdLineViewModel((MdLine) adorner, viewPort), adorner => "MdLineTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(AutoDopplerTrace), (adorner, visual, viewPort) => new AutoDopplerTraceViewModel((AutoDopplerTrace) adorner), adorner => "AutoDopplerTraceTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(ECGTrace), (adorner, visual, viewPort) => new ECGTraceViewModel((ECGTrace) adorner, viewPort), adorner => "ECGTraceTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(LinearRoi), (adorner, visual, viewPort) => new LinearRoiViewModel((LinearRoi) adorner, viewPort), adorner => "LinearRoiTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(ConvexRoi), (adorner, visual, viewPort) => new ConvexRoiViewModel((ConvexRoi) adorner, viewPort), adorner => "ConvexRoiTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(LinearZoomRoi), (adorner, visual, viewPort) => new LinearZoomRoiViewModel((LinearZoomRoi) adorner, viewPort), adorner => "LinearZoomRoiTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(ConvexZoomRoi), (adorner, visual, viewPort) => new ConvexZoomRoiViewModel((ConvexZoomRoi) adorner, viewPort), adorner => "ConvexZoomRoiTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(ScanLinesRoi), (adorner, visual, viewPort) => new ScanLinesRoiViewModel((ScanLinesRoi) adorner, viewPort), adorner => "ScanLinesRoiTemplate");
            // The type is written with its full name because the simple name NeedleEnhance would
            // also match the last segment of the imported namespace
            // Alsaren.Modules.RenderModule.View.Adorners.NeedleEnhance.
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(Alsaren.Models.AdditionalFeatures.NeedleEnhance.NeedleEnhance), (adorner, visual, viewPort) => new NeedleEnhanceViewModel((Alsaren.Models.AdditionalFeatures.NeedleEnhance.NeedleEnhance) adorner, viewPort), adorner => "NeedleEnhanceTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(PanningIndicator), (adorner, visual, viewPort) => new PanningIndicatorViewModel((PanningIndicator) adorner, viewPort), adorner => "PanningIndicatorTemplate");
            adornerFactory.RegisterVisualAreaAdornerViewModelCreator(typeof(PViewVelocityIndicator), (adorner, visual, viewPort) => new VelocityIndicatorViewModel((PViewVelocityIndicator) adorner, viewPort), adorner => "VelocityIndicatorTemplate");
            // The colour bars and the body mark belong to the whole visual, so their creators get
            // no view port. The three colour bars ignore the visual as well, while
            // BodyPatternViewModel takes it.
            adornerFactory.RegisterVisualAdornerViewModelCreator(typeof(TissueColorBar), (adorner, visual) => new TissueColorBarViewModel((TissueColorBar) adorner), adorner => "TissueColorBarTemplate");
            adornerFactory.RegisterVisualAdornerViewModelCreator(typeof(FlowColorBar), (adorner, visual) => new FlowColorBarViewModel((FlowColorBar) adorner), adorner => "FlowColorBarTemplate");
            adornerFactory.RegisterVisualAdornerViewModelCreator(typeof(EIStrengthColorBar), (adorner, visual) => new EIStrengthColorBarViewModel((EIStrengthColorBar) adorner), adorner => "EIStrengthColorBarTemplate");
            adornerFactory.RegisterVisualAdornerViewModelCreator(typeof(BodyPattern), (adorner, visual) => new BodyPatternViewModel((BodyPattern) adorner, visual), adorner => "BodyPatternTemplate");
        }

        /// <summary>
        /// A Depth base type gets DepthViewModel. MDepth, Velocity and FlowVelocity share
        /// LocationViewModel. Any other base type, and any adorner that is not a LocationFeature,
        /// gets null. For example, a LocationFeature whose BaseType is Velocity gets
        /// LocationViewModel here and "Measure.LocationTemplate" from ParseLocationFeatureTemplate.
        /// </summary>
        private static NotificationObject CreateLocationFeatureViewModel(IAdorner adorner, IVisual visual, IViewPort viewPort)
        {
            var locationFeature = adorner as LocationFeature;
            if (locationFeature != null)
            {
                if (locationFeature.BaseType == MeasureTypes.Depth)
                {
                    return new DepthViewModel(locationFeature);
                }

                if (locationFeature.BaseType == MeasureTypes.MDepth || locationFeature.BaseType == MeasureTypes.Velocity || locationFeature.BaseType == MeasureTypes.FlowVelocity)
                {
                    return new LocationViewModel(locationFeature);
                }
            }

            // Reached for a base type outside the four handled above. The matching template method
            // returns an empty key in the same cases.
            return null;
        }

        /// <summary>
        /// Must mirror CreateLocationFeatureViewModel branch for branch: Depth maps to the depth
        /// template, the three location-like types map to the location template, and anything else
        /// maps to an empty string.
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

                if (locationFeature.BaseType == MeasureTypes.MDepth || locationFeature.BaseType == MeasureTypes.Velocity || locationFeature.BaseType == MeasureTypes.FlowVelocity)
                {
                    return "Measure.LocationTemplate";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Picks RayViewModel only when the adorner is a RayFeature with BaseType Ray. Otherwise it
        /// checks whether the adorner is a VasPlaqueSplitterFeature. This choice goes by the
        /// adorner's type, whereas ParseRayFeatureTemplate chooses the splitter template by
        /// BaseType.
        /// </summary>
        private static NotificationObject CreateRayFeatureViewModel(IAdorner adorner, IVisual visual, IViewPort viewPort)
        {
            var rayFeature = adorner as RayFeature;
            if (rayFeature != null && rayFeature.BaseType == MeasureTypes.Ray)
            {
                return new RayViewModel(rayFeature);
            }
            // A RayFeature whose BaseType is not Ray, or an adorner of another type, falls through
            // to this type check. If that check also fails, the result is null.
            var avp = adorner as VasPlaqueSplitterFeature;
            if (avp != null)
            {
                return new VasPlaqueSplitterVM(avp);
            }
            return null;
        }

        /// <summary>
        /// A RayFeature with BaseType Ray maps to the ray template, and one with BaseType
        /// VasPlaqueSplitter maps to the splitter template. Any other base type, and any
        /// non-RayFeature, yields an empty key.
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
        /// One model type, SimpsonPathFeature, carries two measurements. BaseType SimpsonPath gets
        /// the path view model and SimpsonTrace gets the trace view model. Any other base type
        /// returns null, just as ParseSimpsonFeatureTemplate returns an empty key for it.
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
        /// Same branches as CreateSimpsonFeatureViewModel. For example, BaseType SimpsonTrace gives
        /// SimpsonTraceViewModel there and "Measure.SimpsonTraceTemplate" here.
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
        /// Only a Strain measurement is drawn as a circle. Every other EllipseFeature falls back to
        /// the ellipse template, and an adorner that is not an EllipseFeature gets an empty key.
        /// </summary>
        private static string ParseEllipseFeatureTemplate(IAdorner adorner)
        {
            var eclipseFeature = adorner as EllipseFeature;
            if (eclipseFeature != null)
            {
                // Strain is the only base type tested. Any other value, including one added later,
                // is drawn with the ellipse template.
                if (eclipseFeature.BaseType == MeasureTypes.Strain)
                {
                    return "Measure.CircleTemplate";
                }
                return "Measure.EllipseTemplate";
            }

            return string.Empty;
        }

        /// <summary>
        /// Chooses the template by the line's ShapeType rather than its BaseType: HalfCircle gives
        /// the half-circle template, and every other shape gives the straight-line template. A
        /// non-StraightLineFeature gets an empty key.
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

            return string.Empty;
        }
    }
}
