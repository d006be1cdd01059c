/*
 * Holds the points of the two-line angle measurement: indices 0 and 1 form the baseline and 2 and
 * 3 the second line. Each line is created with both ends on the same point, so its end can then be
 * moved in place. The add and adjust methods check the current point count and ignore calls that
 * come out of order instead of throwing.
 */
using System;
using System.Xml;
using System.Windows;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.RenderModule;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Utilities;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class CardiacAxisFeature : GeometryFeature
    {
        private static readonly string _typeName = "Measure.CardiacAxisFeature";
        protected override string TypeName { get { return _typeName; } }

        public CardiacAxisFeature(Point startPoint, IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(refItem, xUnit, yUnit)
        {
            // Both ends start at the click point; AdjustBaselinePoint later moves index 1.
            InnerPoints.Add(startPoint);
            InnerPoints.Add(startPoint);
        }

        protected CardiacAxisFeature() : base() { }

        public void AddBaselinePoints(Point point)
        {
            // Clearing drops any second line too, so the count returns to two.
            InnerPoints.Clear();
            InnerPoints.Add(point);
            InnerPoints.Add(point);
        }

        public void AddCardiacAxisPoints(Point point)
        {
            // Only a baseline with no second line yet accepts these points; any other count leaves
            // the list unchanged.
            if (InnerPoints.Count == 2)
            {
                InnerPoints.Add(point);
                InnerPoints.Add(point);
            }
        }

        public void AdjustBaselinePoint(Point point)
        {
            if (InnerPoints.Count >= 2)
                InnerPoints[1] = point;
        }

        public void AdjustCardiacAxisPoint(Point point)
        {
            if (InnerPoints.Count == 4)
                InnerPoints[3] = point;
        }

        internal void RemoveLastPoint()
        {
            var index = InnerPoints.Count - 1;
            // Removes the last point only while at least two exist, so one point always remains,
            // and makes the new last point active.
            if (index > 0 && index < InnerPoints.Count)
            { 
                this.InnerPoints.RemoveAt(index);
                this.ActivePointIndex = InnerPoints.Count - 1;
            }
        }

        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var value = obj as CardiacAxisFeature;
            if (value != null)
            {
                return value.Serialize(xmlDocument);
            }
            return null;
        }

        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var measureItem = new CardiacAxisFeature();
                measureItem.Initailize(xmlElement, null);
                return measureItem;
            }
            return null;
        }
    }
}
