// Written for the build: nothing in the workstation registered the measure module's readers and
// writers with SerializeHelper (the cloud displayer does it in its own SerializeConfig), so an exam's
// worksheet (ExamInfo.WorkSheetsXml) and a saved image's measure lines were written without their
// results. The measure service registers them once when it is made; the names are the TypeNames the
// classes write. Each is registered through a lambda, so a class is loaded only when data of its
// type is written or read.
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Features;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile;
using Alsaren.Modules.MeasureModule.Primitives.LvStudy;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Persistence
{
    /// <summary>
    /// Maps each stored type name to two lambdas, a writer and a reader, by calling
    /// SerializeHelper.Register once per name; each lambda only forwards its two arguments to the
    /// static ToXml or ToObject method of the matching class, or to BPSSerializeHelper.
    /// </summary>
    internal static class MeasureSerializeTypes
    {
        /// <summary>
        /// The name strings are the keys that saved data carries, so a name changed here no longer
        /// matches worksheets and images already written under the old one.
        /// </summary>
        internal static void Register()
        {
            SerializeHelper.Register("Measure.StringValue", (o, d) => StringValue.ToXml(o, d), (c, e) => StringValue.ToObject(c, e));
            SerializeHelper.Register("Measure.FloatValue", (o, d) => FloatValue.ToXml(o, d), (c, e) => FloatValue.ToObject(c, e));
            // EFWRepresentation has no class of its own here: it is written and read by the same
            // FloatValue methods as Measure.FloatValue.
            SerializeHelper.Register("EFWRepresentation", (o, d) => FloatValue.ToXml(o, d), (c, e) => FloatValue.ToObject(c, e));
            // FetalGrowthIndex and FlowVelocityProfile are keyed by their own Id members instead
            // of a literal, so the key follows whatever those classes define.
            SerializeHelper.Register(FetalGrowthIndex.Id, (o, d) => FetalGrowthIndex.ToXml(o, d), (c, e) => FetalGrowthIndex.ToObject(c, e));
            SerializeHelper.Register("Measure.MeasuredFeature", (o, d) => MeasuredFeature.ToXml(o, d), (c, e) => MeasuredFeature.ToObject(c, e));
            SerializeHelper.Register("Measure.FolderNode", (o, d) => FolderNode.ToXml(o, d), (c, e) => FolderNode.ToObject(c, e));
            SerializeHelper.Register("Measure.FetusNode", (o, d) => FetusNode.ToXml(o, d), (c, e) => FetusNode.ToObject(c, e));
            SerializeHelper.Register("Measure.ScanNode", (o, d) => ScanNode.ToXml(o, d), (c, e) => ScanNode.ToObject(c, e));
            // Unlike every other key here, this one begins with WorkSheet rather than Measure; it
            // has to match the TypeName that FeatureNode writes.
            SerializeHelper.Register("WorkSheet.FeatureNode", (o, d) => FeatureNode.ToXml(o, d), (c, e) => FeatureNode.ToObject(c, e));
            SerializeHelper.Register("Measure.FetalBPSInfoNode", (o, d) => FetalBPSInfoNode.ToXml(o, d), (c, e) => FetalBPSInfoNode.ToObject(c, e));
            // The BPS point and result have no ToXml or ToObject of their own here;
            // BPSSerializeHelper holds both directions for each.
            SerializeHelper.Register("Measure.FetalBPSPoint", (o, d) => BPSSerializeHelper.BPSPointToXml(o, d), (c, e) => BPSSerializeHelper.ToBPSPoint(c, e));
            SerializeHelper.Register("Measure.FetalBPSResult", (o, d) => BPSSerializeHelper.BPSResultToXml(o, d), (c, e) => BPSSerializeHelper.ToBPSResult(c, e));
            SerializeHelper.Register(FlowVelocityProfile.Id, (o, d) => FlowVelocityProfile.ToXml(o, d), (c, e) => FlowVelocityProfile.ToObject(c, e));
            SerializeHelper.Register("Measure.StraightLineFeature", (o, d) => StraightLineFeature.ToXml(o, d), (c, e) => StraightLineFeature.ToObject(c, e));
            SerializeHelper.Register("Measure.EllipseFeature", (o, d) => EllipseFeature.ToXml(o, d), (c, e) => EllipseFeature.ToObject(c, e));
            SerializeHelper.Register("Measure.PolyLineFeature", (o, d) => PolyLineFeature.ToXml(o, d), (c, e) => PolyLineFeature.ToObject(c, e));
            SerializeHelper.Register("Measure.LocationFeature", (o, d) => LocationFeature.ToXml(o, d), (c, e) => LocationFeature.ToObject(c, e));
            SerializeHelper.Register("Measure.TraceLineFeature", (o, d) => TraceLineFeature.ToXml(o, d), (c, e) => TraceLineFeature.ToObject(c, e));
            SerializeHelper.Register("Measure.RectFeature", (o, d) => RectFeature.ToXml(o, d), (c, e) => RectFeature.ToObject(c, e));
            SerializeHelper.Register("Measure.RayFeature", (o, d) => RayFeature.ToXml(o, d), (c, e) => RayFeature.ToObject(c, e));
            SerializeHelper.Register("Measure.CardiacAxisFeature", (o, d) => CardiacAxisFeature.ToXml(o, d), (c, e) => CardiacAxisFeature.ToObject(c, e));
            // The key says SemiautoTrace, but DopplerTraceFeature writes and reads the data stored
            // under it.
            SerializeHelper.Register("Measure.SemiautoTraceFeature", (o, d) => DopplerTraceFeature.ToXml(o, d), (c, e) => DopplerTraceFeature.ToObject(c, e));
            // The three VasPlaque features are reached through the VasPlaques namespace prefix
            // under Primitives rather than through a using directive.
            SerializeHelper.Register("Measure.VasPlaqueLineFeature", (o, d) => VasPlaques.VasPlaqueLineFeature.ToXml(o, d), (c, e) => VasPlaques.VasPlaqueLineFeature.ToObject(c, e));
            SerializeHelper.Register("Measure.VasPlaqueLinesFeature", (o, d) => VasPlaques.VasPlaqueLinesFeature.ToXml(o, d), (c, e) => VasPlaques.VasPlaqueLinesFeature.ToObject(c, e));
            SerializeHelper.Register("Measure.VasPlaqueSplitterFeature", (o, d) => VasPlaques.VasPlaqueSplitterFeature.ToXml(o, d), (c, e) => VasPlaques.VasPlaqueSplitterFeature.ToObject(c, e));
            SerializeHelper.Register("Measure.ManualTraceFeature", (o, d) => ManualTraceFeature.ToXml(o, d), (c, e) => ManualTraceFeature.ToObject(c, e));
            // A feature class added later needs its own line here, keyed by the TypeName it
            // writes, or its data is written without a registered reader and writer.
            SerializeHelper.Register("Measure.SimpsonPathFeature", (o, d) => SimpsonPathFeature.ToXml(o, d), (c, e) => SimpsonPathFeature.ToObject(c, e));
        }
    }
}
