/*
 * Registers the serializers used to read and write measurement and annotation data. These are
 * adorner types with their property string converters, plus named XML handlers for measure values,
 * tree nodes, feature shapes and the flow velocity profile. All registration happens in the static
 * constructor. The runtime runs it once, just before the first access to a static member. Callers
 * must therefore touch SerializeConfig, for example by reading KonwnTypes, before any serializing
 * or deserializing that needs these types.
 */
using System;
using System.Collections.Generic;
using Alsaren.Models.Base.Persistence;
using System.Windows;
// using Alsaren.Presentation.Utilities; // no version holds this namespace; nothing used from it
using Alsaren.Models.Base;
using Alsaren.Mode.Interfaces;
// using Alsaren.Models.Base.Extensions; // no version holds this namespace; nothing used from it
using Alsaren.Modules.MeasureModule.Results;
// using Alsaren.Modules.MeasureModule.Elements; // no version holds this namespace; nothing used from it
// using Alsaren.Models.Base.Utils; // no version holds this namespace; nothing used from it
using Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Features;
using static Alsaren.Modules.MeasureModule.Primitives.VasPlaques;
using Alsaren.Modules.MeasureModule.Primitives.LvStudy;
using Alsaren.Modules.CommentModule;
// using Alsaren.Modules.MeasureModule.Data; // no version holds this namespace; nothing used from it

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Utilities
{
    /// <summary>
    /// 如果*amls文件不能正常打开时，检查是否关闭了序列化,且没有注册某个未注册的类型
    /// </summary>
    public static class SerializeConfig
    {
        /// <summary>
        /// Each adorner registration pairs a type name with its CLR type and two converters between
        /// its properties and a string form.
        /// </summary>
        static SerializeConfig()
        {
            AdornerSerializer.RegisterAdornerType(TextAnnotation.TypeName, typeof(TextAnnotation), TextAnnotation.PropertyToString, TextAnnotation.StringToProperty);
            AdornerSerializer.RegisterAdornerType(IconAnnotation.TypeName, typeof(IconAnnotation), IconAnnotation.PropertyToString, IconAnnotation.StringToProperty);
            AdornerSerializer.RegisterAdornerType(GeometryFeature.MeasureAdornerTypeName, typeof(GeometryFeature), GeometryFeature.PropertyToString, GeometryFeature.StringToProperty);
           
            // Each key string is paired with a writer (ToXml) and a reader (ToObject) for one
            // type.
            SerializeHelper.Register("Measure.StringValue", StringValue.ToXml, StringValue.ToObject);
            SerializeHelper.Register("Measure.FloatValue", FloatValue.ToXml, FloatValue.ToObject);
            // EFWRepresentation reuses FloatValue's handlers, so it is written and read exactly
            // like Measure.FloatValue.
            SerializeHelper.Register("EFWRepresentation", FloatValue.ToXml, FloatValue.ToObject);
            SerializeHelper.Register("FetalGrowthIndex", FetalGrowthIndex.ToXml, FetalGrowthIndex.ToObject);
            SerializeHelper.Register("Measure.MeasuredFeature", MeasuredFeature.ToXml, MeasuredFeature.ToObject);
            SerializeHelper.Register("Measure.FolderNode", FolderNode.ToXml, FolderNode.ToObject);
            SerializeHelper.Register("Measure.FetusNode", FetusNode.ToXml, FetusNode.ToObject);
            SerializeHelper.Register("Measure.ScanNode", ScanNode.ToXml, ScanNode.ToObject);
            SerializeHelper.Register("WorkSheet.FeatureNode", FeatureNode.ToXml, FeatureNode.ToObject);
            
            // The flow velocity profile and the geometric feature shapes that follow each get
            // their own Measure key.
            SerializeHelper.Register("Measure.FlowVelocityProfile", FlowVelocityProfile.ToXml, FlowVelocityProfile.ToObject);
            
            SerializeHelper.Register("Measure.StraightLineFeature", StraightLineFeature.ToXml, StraightLineFeature.ToObject);
            SerializeHelper.Register("Measure.EllipseFeature", EllipseFeature.ToXml, EllipseFeature.ToObject);
            SerializeHelper.Register("Measure.PolyLineFeature", PolyLineFeature.ToXml, PolyLineFeature.ToObject);
            SerializeHelper.Register("Measure.LocationFeature", LocationFeature.ToXml, LocationFeature.ToObject);
            SerializeHelper.Register("Measure.TraceLineFeature", TraceLineFeature.ToXml, TraceLineFeature.ToObject);
            SerializeHelper.Register("Measure.RectFeature", RectFeature.ToXml, RectFeature.ToObject);
            SerializeHelper.Register("Measure.RayFeature", RayFeature.ToXml, RayFeature.ToObject);
            SerializeHelper.Register("Measure.VasPlaqueLineFeature", VasPlaqueLineFeature.ToXml, VasPlaqueLineFeature.ToObject);
            SerializeHelper.Register("Measure.VasPlaqueLinesFeature", VasPlaqueLinesFeature.ToXml, VasPlaqueLinesFeature.ToObject);
            SerializeHelper.Register("Measure.VasPlaqueSplitterFeature", VasPlaqueSplitterFeature.ToXml, VasPlaqueSplitterFeature.ToObject);
            SerializeHelper.Register("Measure.ManualTraceFeature", ManualTraceFeature.ToXml, ManualTraceFeature.ToObject);
            SerializeHelper.Register("Measure.SimpsonPathFeature", SimpsonPathFeature.ToXml, SimpsonPathFeature.ToObject);
        }



        /// <summary>
        /// Its initializer runs before the static constructor body, and reading this property is
        /// one way to trigger the registrations above.
        /// </summary>
        public static IList<Type> KonwnTypes { get; private set; } = new List<Type>
        {
            typeof(TextAnnotation),
            typeof(IconAnnotation),
        };

    }
}
