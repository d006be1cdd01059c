/*
 * Base for measured features drawn as shapes. It holds the feature's points in a change-notifying
 * list, its axis units, its visibility, active-point and re-edit state, and a text annotation
 * built from the measure item's creator chain. Property setters raise their events only when the
 * value actually changes, and point changes are re-raised as PointsChanged with the feature as
 * sender. HostArea keeps the feature listed in at most one visual area's Adorners, and
 * ReplayOnVisualArea and OnDetachGeometry attach and detach it through that property. Serialize
 * and Initailize add these values and the point list to the base XML, and the adorner-property
 * methods carry only the Guid.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Xml;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Results
{
    /// <summary>
    /// 几何特征，命名使用Shape
    /// </summary>
    public abstract class GeometryFeature : MeasuredFeature, ISerializableAdorner
    {
        private readonly NotificationList<Point> _points;
        private bool _isVisible;
        /// <summary>
        /// Starts at -1, before any point has been made active.
        /// </summary>
        private int _activePointIndex = -1;
        private IVisualArea _hostArea;
        private bool _reEditing;
        public const char AnnotationSpliter = '.';

        /// <summary>
        /// 点的变化事件
        /// </summary>
        public event EventHandler<CollectionChangedArgs<Point>> PointsChanged;

        /// <summary>
        /// 指标是否被显示
        /// </summary>
        public event EventHandler IsVisibleChanged;

        public event EventHandler ActivePointChanged;
        public event EventHandler ReEditingChanged;
        protected virtual void OnReEditingChanged()
        {
            var handler = this.ReEditingChanged;
            if (handler != null) handler(this,EventArgs.Empty);
        }
        /// <summary>
        /// 图长对应的单位
        /// </summary>
        public Unit XUnit { get; private set; }

        /// <summary>
        /// 图高对应的单位
        /// </summary>
        public Unit YUnit { get; private set; }

        /// <summary>
        /// 是否处在重编辑状态的标志位
        /// </summary>
        public bool ReEditing
        {
            get
            {
                return this._reEditing;
            }
            set
            {
                if (this._reEditing != value)
                {
                    this._reEditing = value;
                    this.OnReEditingChanged();
                }
            }
        }
        
        /// <summary>
        /// 活动点的索引
        /// </summary>
        public int ActivePointIndex
        {
            get { return _activePointIndex; }
            set
            {
                if (_activePointIndex != value)
                {
                    _activePointIndex = value;
                    OnActivePointChanged();
                }
            }
        }

        internal IVisualArea HostArea
        {
            get { return _hostArea; }
            set
            {
                // Switching areas removes the feature from the old area's Adorners before adding
                // it to the new one, so it is never listed in both. Assigning null detaches it.
                if (!ReferenceEquals(this._hostArea, value))
                {
                    if (this._hostArea != null)
                    {
                        this._hostArea.Adorners.Remove(this);
                    }
                    this._hostArea = value;
                    // The Contains check avoids a duplicate entry when the new area already lists
                    // this feature.
                    if (this._hostArea != null && !this._hostArea.Adorners.Contains(this))
                    {
                        this._hostArea.Adorners.Add(this);
                    }
                    // OnVisualAreaChanged runs only when the reference really changes.
                    this.OnVisualAreaChanged();
                }
                else
                {
                    // Assigning the same area again removes and re-adds this feature in that
                    // area's Adorners, without calling OnVisualAreaChanged.
                    if (this._hostArea != null)
                    {
                        var hostArea = this._hostArea;
                        hostArea.Adorners.Remove(this);
                        hostArea.Adorners.Add(this);
                    }
                }
            }
        }

        /// <summary>
        /// 详细的标注
        /// </summary>
        public string Annotation { get; protected set; }

        /// <summary>
        /// 简略标注，通常作为Creator的标注
        /// </summary>
        public string BriefAnnotation { get; protected set; }

        /// <summary>
        /// 特征点
        /// </summary>
        public IReadableList<Point> Points
        {
            get { return _points; }
        }

        /// <summary>
        /// Subclasses edit points through this list, while outside code sees them only through the
        /// IReadableList Points.
        /// </summary>
        protected NotificationList<Point> InnerPoints
        {
            get { return _points; }
        }

        /// <summary>
        /// 在所属子组别(同一个item)中所处的位置编号
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 可见性
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    this.OnIsVisibleChanged();
                }
            }
        }


        /// <summary>
        /// 基础类型（False, Manual, Auto）
        /// </summary>
        public BaseType BaseType { get; private set; }

        string ISerializableAdorner.TypeName
        {
            get { return MeasureAdornerTypeName; }
        }

        /// <summary>
        /// 元素个性化计算方式
        /// </summary>
        public string CustomizeCalliper { get; private set; }

        protected GeometryFeature(IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(refItem)
        {
            // Every change to the point list is routed to OnPointsChanged.
            _points = new NotificationList<Point>(OnPointsChanged);            
            // Going through the setter raises IsVisibleChanged because the field starts false,
            // though no handler can be attached yet.
            IsVisible = true;
            BaseType = refItem.BaseType;
            XUnit = xUnit;
            YUnit = yUnit;
            // FormateAnnotation reads Creator.Parent directly, so Creator must already be set at
            // this point.
            FormateAnnotation();
            //个性化计算方式
            CustomizeCalliper = refItem.Meta.GetArgValue(MeasureParam.CalliperKey, string.Empty);
        }
        /// <summary>
        /// Leaves units, BaseType, annotations and CustomizeCalliper at their defaults; Initailize
        /// sets them when the feature is restored from XML.
        /// </summary>
        protected GeometryFeature()
        {
            _points = new NotificationList<Point>(OnPointsChanged);
            IsVisible = true;
        }


        private void OnIsVisibleChanged()
        {
            var handler = this.IsVisibleChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void OnActivePointChanged()
        {
            var handler = ActivePointChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected void OnPointsChanged(Object sender, CollectionChangedArgs<Point> e)
        {
            var handler = this.PointsChanged;
            // The list's own sender is replaced by this feature, while the change args pass
            // through unchanged.
            if (handler != null) handler(this, e);
        }
        /// <summary>
        /// 获取Adorner属性
        /// </summary>
        /// <returns></returns>
        public virtual IList<AdornerProperty> GetAdornerProperties()
        {
            var properties = new List<AdornerProperty>();           
            // Guid is the only property added at this level, with PropertyToString as its text
            // converter. Overrides can extend the list.
            properties.Add(new AdornerProperty("Guid", Guid,PropertyToString));

            return properties;
        }

        /// <summary>
        /// 设置Adorner属性
        /// </summary>
        /// <param name="adornerProperties"></param>
        public virtual void SetAdornerProperties(IList<AdornerProperty> adornerProperties)
        {
            foreach (var prop in adornerProperties)
            {
                // Names other than Guid are ignored. A Guid value whose text is not a valid GUID
                // makes new Guid throw.
                switch (prop.Name)
                {
                    case "Guid":
                        this.Guid = new Guid(prop.Value.ToString());
                        break;
                }
            }
        }
        /// <summary>
        /// Property属性值序列化为对应的字符串
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        public static string PropertyToString(string propertyName, object propertyValue)
        {
            // For any other name or value type the result is an empty string, as it is in
            // StringToProperty.
            if (propertyName == "Guid" && propertyValue is Guid)
                return ((Guid)propertyValue).ToString();
            return string.Empty;
        }

        /// <summary>
        /// 字符串反序列化为对应的Property属性值
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        public static object StringToProperty(string propertyName, string propertyValue)
        {
            // An empty string comes back for other names and for an empty value. Guid.Parse throws
            // on malformed text.
            if (propertyName == "Guid" && !string.IsNullOrEmpty(propertyValue))
                return Guid.Parse(propertyValue);
            return string.Empty;
        }

        private void FormateAnnotation()
        {
            // Walks from Creator up its Parent chain, inserting each level at the front so the
            // outermost level comes first. For example, with Creator C under B under root A: C
            // adds "C.", B makes "B.C.", and A has no parent, which ends the loop; the trailing
            // dot is then trimmed to give "B.C". A level whose parent is a MultiMethodItem is left
            // out of Annotation, and only non-empty brief annotations are joined into
            // BriefAnnotation.
            var parent = Creator.Parent;
            if (parent != null)
            {
                var creator = Creator;
                var sb = new StringBuilder();
                var sbBrief = new StringBuilder();
                while (creator.Parent != null)
                {
                    if (!(creator.Parent is MultiMethodItem))
                    {
                        sb.Insert(0, string.Format("{0}{1}", creator.Description, AnnotationSpliter));
                    }
                    if (!string.IsNullOrEmpty(creator.BriefAnnotation))
                    {
                        sbBrief.Insert(0, string.Format("{0}{1}", creator.BriefAnnotation, AnnotationSpliter));
                    }
                    creator = creator.Parent;
                }
                Annotation = sb.ToString().TrimEnd(AnnotationSpliter);
                BriefAnnotation = sbBrief.ToString().TrimEnd(AnnotationSpliter);
            }
            else
            {
                // A creator with no parent has no path, so only its own brief annotation is used.
                Annotation = string.Empty;
                BriefAnnotation = Creator.BriefAnnotation;
            }
        }

        protected override void OnDetachGeometry()
        {
            base.OnDetachGeometry();
            // Clearing HostArea removes the feature from its area's Adorners.
            this.HostArea = null;
        }

        #region ISerializable 成员

        public static readonly string MeasureAdornerTypeName = "GeometryFeature";

        public override XmlElement Serialize(XmlDocument xmlDoc)
        {
            // When the base returns null, nothing is added and null is returned.
            XmlElement xmlElement = base.Serialize(xmlDoc);
            if (xmlElement != null)
            {
                xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "IsVisible", IsVisible));
                xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Annotation", Annotation));
                xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "BriefAnnotation", BriefAnnotation));
                // BaseType is written by its Id only when it is set. On load, a missing value goes
                // through TryParseBaseType.
                if (BaseType != null)
                {
                    xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "BaseType", BaseType.Id));
                }
                xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "XUnit", XUnit));
                xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "YUnit", YUnit));

                if (!string.IsNullOrEmpty(CustomizeCalliper))
                {
                    xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, MeasureParam.CalliperKey, CustomizeCalliper));
                }

                XmlElement points = xmlDoc.CreateElement("Points");
                // Each point becomes a Point child with x and y attributes, written in list order,
                // so Initailize restores the same order.
                foreach (Point p in Points)
                {
                    XmlElement point = xmlDoc.CreateElement("Point");
                    point.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "x", p.X));
                    point.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "y", p.Y));
                    points.AppendChild(point);
                }
                xmlElement.AppendChild(points);
            }
            return xmlElement;
        }

        public override void Initailize(XmlElement xmlElement, object context)
        {
            base.Initailize(xmlElement, context);

            IsVisible = SerializeHelper.ParseAttributeValue(xmlElement, "IsVisible", true);
            Annotation = SerializeHelper.ParseAttributeValue(xmlElement, "Annotation", (string)null);
            BriefAnnotation = SerializeHelper.ParseAttributeValue(xmlElement, "BriefAnnotation", (string)null);
            // 兼容考虑，若没有此属性判断为自动
            BaseType = MeasureTypes.TryParseBaseType(SerializeHelper.ParseAttributeValue(xmlElement, "BaseType", (string)null), true);
            // Enum.Parse throws when the stored text is not a Unit name, which stops the load.
            XUnit = (Unit)Enum.Parse(typeof(Unit), SerializeHelper.ParseAttributeValue(xmlElement, "XUnit", (string)null));
            YUnit = (Unit)Enum.Parse(typeof(Unit), SerializeHelper.ParseAttributeValue(xmlElement, "YUnit", (string)null));
            CustomizeCalliper = SerializeHelper.ParseAttributeValue(xmlElement, MeasureParam.CalliperKey, string.Empty);

            XmlNode points = xmlElement.SelectSingleNode("Points");
            if (points != null)
            {
                foreach (XmlElement pointElement in points.ChildNodes)
                {
                    var point = new Point(SerializeHelper.ParseAttributeValue(pointElement, "x", (double)0),
                                          SerializeHelper.ParseAttributeValue(pointElement, "y", (double)0));
                    // Points are appended without clearing the list, and each add passes through
                    // OnPointsChanged. A missing x or y reads as 0.
                    InnerPoints.Add(point);
                }
            }
        }

        #endregion

        internal virtual void ReplayOnVisualArea(IVisualArea visualArea)
        {
            // An area whose mode visual is an ISpecialReplayVisual leaves HostArea as it was. Any
            // other area, including null, becomes the host.
            if (visualArea != null && visualArea.Mode != null
                                   && visualArea.Mode.Visual is ISpecialReplayVisual)
            {
            }
            else
            {
                this.HostArea = visualArea;
            }
        }

        /// <summary>
        /// Called from the HostArea setter only when the area actually changes, after both Adorners
        /// lists have been updated.
        /// </summary>
        protected virtual void OnVisualAreaChanged()
        {

        }

        /// <summary>
        /// Returns the point list's own lock, so it covers point changes only and not the other
        /// state of the feature.
        /// </summary>
        internal IDisposable LockOnCollectionChanged()
        {
            return this._points.LockOnCollectionChanged();
        }
    }
}
