using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using Alsaren.DataManager;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.ViewPorts
{
    /// <summary>
    /// A view port defines a visual area which maps the logical coordinate to physical coordinate.
    /// </summary>
    public abstract class ViewPort<TV, T> : UpdateObjectBase, IViewPort
        where TV : class, IVisualArea
        where T : class, IPhysicalCoordinate
    {
        /// <summary>
        /// Number of failed downloads after which Download stops retrying and clears IsDirty; the
        /// countdown restarts from this value each time it runs out.
        /// </summary>
        private const int RetryCountOnFailed = 5;
        private int _retryOnDownloadFailed;

        /// <summary>Triggered when new physical coordinate connected.</summary>
        public event EventHandler PhysicalCoordinateChanged;

        /// <summary>当前物理坐标是否准备好？</summary>
        public bool PhysicalCoordinateReady { get; protected set;}

        /// <summary>标准化坐标</summary>
        public NormalizationCoordinate Normalization { get; private set; }

        /// <summary>
        /// Gets/sets the physical coordinate.
        /// </summary>
        public T Physical
        {
            // Every change of the physical coordinate is routed through this setter so the Updated
            // subscription moves from the old instance to the new one; assigning _physical
            // directly leaves handlers attached to the wrong object.
            get { return _physical; }
            protected set
            {
                // unreg old physical update event
                if(!ReferenceEquals(_physical, value))
                {
                    // Only UpdateObjectBase instances raise Updated, so other IPhysicalCoordinate
                    // implementations are swapped in without any subscription.
                    var old = _physical as UpdateObjectBase;
                    if (old != null)
                        old.Updated -= OnPhysicalUpdated;

                    _physical = value;

                    // reg new physical update event
                    var newPhysical = _physical as UpdateObjectBase;
                    if (newPhysical != null)
                        newPhysical.Updated += OnPhysicalUpdated;

                    Logger.WriteLineInfo("Working coordinate for view port on visual area:{0} changed to {1}",
                        _visualArea.VisualAreaType, _physical == null ? "null" : _physical.GetType().Name);
                    // Raised after _physical is assigned, so handlers reading Physical see the new
                    // value; it is also raised when the new value is null.
                    OnPhysicalCoordinateChanged();
                }
            }
        }
        private void OnPhysicalUpdated(object sender, EventArgs eventArgs)
        {
            // A change inside the physical coordinate feeds into the view port's own update, which
            // rebuilds both conversion matrices.
            TryUpdate();
        }

        /// <summary>
        /// Gets/sets image boundary.
        /// </summary>
        public IImageBoundary ImageBoundary
        {
            get { return _imageBoundary; }
            private set
            {
                // Uses Equals instead of a reference check, so assigning an equal boundary does
                // not trigger an update.
                if (!Equals(_imageBoundary, value))
                {
                    _imageBoundary = value;
                    TryUpdate();
                }
            }
        }

        /// <summary>
        /// Gets/sets whether the view port need to update settings.
        /// </summary>
        protected bool IsDirty { get; private set; }

        /// <summary>
        /// Gets/sets whether the image is mirrored left-right.
        /// </summary>
        public bool IsFlipHorizontal
        {
            get { return _isLeftRight; }
            private set
            {
                if (_isLeftRight != value)
                {
                    _isLeftRight = value;
                    TryUpdate();
                }
            }
        }

        /// <summary>
        /// Gets/sets whether the image is mirrored up-down.
        /// </summary>
        public bool IsFlipVertical
        {
            get { return _isUpDown; }
            private set
            {
                if (_isUpDown != value)
                {
                    _isUpDown = value;
                    TryUpdate();
                }
            }
        }

        /// <summary>
        /// Gets/sets the display region in unit.
        /// </summary>
        public RectRegion Region
        {
            get { return _region; }
            private set
            {
                if (_region != value)
                {
                    _region = value;
                    TryUpdate();
                }
            }
        }

        /// <summary>
        /// Gets/set the visual area the view port belongs to.
        /// </summary>
        protected TV VisualArea { get { return _visualArea; } }

        /// <summary>
        /// Gets/sets the x-dimension unit.
        /// </summary>
        public Unit XUnit
        {
            get { return _xUnit; }
            private set
            {
                if (_xUnit != value)
                {
                    _xUnit = value;
                    TryUpdate();
                }
            }
        }

        /// <summary>
        /// Gets/sets the y-dimension unit.
        /// </summary>
        public Unit YUnit
        {
            get { return _yUnit; }
            private set
            {
                if (_yUnit != value)
                {
                    _yUnit = value;
                    TryUpdate();
                }
            }
        }

        #region Implemented interfaces
        IPhysicalCoordinate IViewPort.Physical
        {
            get { return Physical; }
        }

        IImageBoundary ILogicalCoordinate.ImageBoundary
        {
            get { return ImageBoundary; }
            set { ImageBoundary = value; }
        }

        bool ILogicalCoordinate.IsFlipHorizontal
        {
            get { return IsFlipHorizontal; }
            set { IsFlipHorizontal = value; }
        }

        bool ILogicalCoordinate.IsFlipVertical
        {
            get { return IsFlipVertical; }
            set { IsFlipVertical = value; }
        }

        RectRegion ILogicalCoordinate.Region
        {
            get { return Region; }
            set { Region = value; }
        }

        Unit ILogicalCoordinate.XUnit
        {
            get { return XUnit; }
            set { XUnit = value; }
        }

        Unit ILogicalCoordinate.YUnit
        {
            get { return YUnit; }
            set { YUnit = value; }
        }
        #endregion Implemented interfaces

        #region Overrides of UpdateObjectBase

        /// <summary>
        /// Primitive update notification for descend classes.
        /// </summary>
        protected override void OnUpdated()
        {
            // The logical-to-normalization matrix is built first and then copied; Matrix is a
            // struct, so inverting the copy leaves the original unchanged.
            _logicalToNormalizationConvert = BuildConvertMatrix();
            _normalizationToLogicalConvert = _logicalToNormalizationConvert;

            // A zero-width or zero-height region gives a matrix with no inverse; in that case both
            // fields hold the same forward matrix, and Convert applies the wrong direction.
            if (_normalizationToLogicalConvert.HasInverse)
                _normalizationToLogicalConvert.Invert();
        }
        #endregion Overrides of UpdateObjectBase

        #region Methods
        /// <summary>Called to check whether view port data modified.</summary>
        /// <param name="modificationType">Modification type.</param>
        public void CheckModify(UpdateIdEnum modificationType)
        {
            // Modifications only ever set IsDirty; only Download clears it.
            var dirty = OnCheckModification(modificationType);

            if (dirty)
                IsDirty = true;
        }

        /// <summary>Called to check whether view port data modified.</summary>
        /// <param name="modificationType">Modification type.</param>
        protected virtual bool OnCheckModification(UpdateIdEnum modificationType)
        {
            return true;
        }

        /// <summary>Download settings to native if data modified.</summary>
        public bool Download()
        {
            // With nothing modified, or with no physical coordinate, this returns true without
            // contacting native code.
            if (IsDirty)
            {
                if (Physical != null)
                {
                    try
                    {
                        // Updates are locked while the normalization and physical downloads run,
                        // so property changes made during them do not rebuild the matrices
                        // part-way.
                        using (LockOnUpdating())
                        {
                            UpdateNormalizationCoordinate();
                            var update = Physical.Download(_visualArea, this);

                            PhysicalCoordinateReady = update;
                            // A refused download (false) still clears IsDirty, so it is not
                            // retried until another modification comes in.
                            IsDirty = false;
                            if (update == false)
                            {
                                Logger.WriteLineWarning("ViewPort on visual area:{0} download physicalcoordinate data from native failed!", _visualArea.VisualAreaType);
                                return false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // avoid failed
                        PhysicalCoordinateReady = false;
                        // A thrown exception leaves IsDirty set, so the next call tries again.
                        // After RetryCountOnFailed exceptions in a row (5) the flag is cleared and
                        // the counter reset, which stops endless retries. The method still returns
                        // true.
                        _retryOnDownloadFailed--;
                        if (_retryOnDownloadFailed == 0)
                        {
                            _retryOnDownloadFailed = RetryCountOnFailed;
                            IsDirty = false;
                        }
                        Logger.WriteLineError("ViewPort.Download failed, ex:{0}.", ex);
                    }
                }
            }

            // Returns false only when native code refuses the download; exceptions and a no-op
            // both give true.
            return true;
        }

        /// <summary>update normalization coordinate</summary>
        public void UpdateNormalizationCoordinate()
        {
            var updated = Normalization.Download(VisualArea);
            if (updated)
                TryUpdate();
        }

        /// <summary>
        /// Converts point from normalization coordinate system to logical coordinate system.
        /// </summary>
        /// <param name="pointInNormalization">Point in normalization coordinate.</param>
        public Point Convert(Point pointInNormalization)
        {
            // This uses the inverse matrix. Example: for Region (0,0)-(200,100) with no flips,
            // normalized (0.5,0.5) maps to logical (100,50).
            return _normalizationToLogicalConvert.Transform(pointInNormalization);
        }

        /// <summary>
        /// Converts point from logical coordinate system to normalization coordinate system.
        /// </summary>
        /// <param name="pointInLogical">Point in logical coordinate.</param>
        public Point ConvertBack(Point pointInLogical)
        {
            // This uses the forward matrix. Example: for Region (0,0)-(200,100) with no flips,
            // logical (100,50) maps to (0.5,0.5).
            return _logicalToNormalizationConvert.Transform(pointInLogical);
        }

        /// <summary>
        /// Gets the matrix which used for convert from normalization coordinate system to logical coordinate system.
        /// </summary>
        public Matrix GetConvertMatrix()
        {
            return _normalizationToLogicalConvert;
        }

        /// <summary>
        /// Checks boundary, returns whether clipping.
        /// </summary>
        public bool CheckBoundary()
        {
            // Returns false when either side is missing, so an unconfigured view port reports no
            // clipping.
            return Physical != null && ImageBoundary != null && Physical.CheckBoundary(ImageBoundary);
        }

        /// <summary>
        /// Called to register physical coordinates.
        /// </summary>
        /// <param name="physicalCoordinate">Physical coordinate to be (un)registered.</param>
        /// <param name="isRegister">Whether register.</param>
        public void RegisterPhysicalCoordinate(T physicalCoordinate, bool isRegister)
        {
            if (physicalCoordinate == null)
            {
                Logger.WriteLineError("Can't register/unregister a null instance physical coordinate!");
                return;
            }
            
            // remove first
            if (_availablePhysicals.Contains(physicalCoordinate))
                _availablePhysicals.Remove(physicalCoordinate);

            if (isRegister)
            {
                _availablePhysicals.Add(physicalCoordinate);
                Logger.WriteLineInfo("Reg coordinate {0}. visual area:{1}", physicalCoordinate.GetType().Name, _visualArea.VisualAreaType);
                // The most recently registered coordinate always becomes the working one.
                Physical = physicalCoordinate;
            }
            else
            {
                Logger.WriteLineInfo("UnReg coordinate {0}. visual area:{1}", physicalCoordinate.GetType().Name, _visualArea.VisualAreaType);
                // Unregistering a coordinate that is not the working one leaves Physical
                // unchanged. Otherwise the most recently registered remaining one takes over, or
                // null when the list is empty.
                if (ReferenceEquals(Physical, physicalCoordinate))
                    Physical = _availablePhysicals.LastOrDefault();
            }
        }

        /// <summary>
        /// Resets physical coordinates.
        /// </summary>
        protected void ResetPhysicalCoordinates()
        {
            _availablePhysicals.Clear();
            Physical = null;
        }
        #endregion Methods

        #region Virtual methods
        /// <summary>
        /// Build a convert matrix according to settings of IsFlipHorizontal, IsFlipVertical and Region.
        /// horizontal translate is -Region.Left when not Horizontal flip, while is -Region.Right when Horizontal flip;
        /// vertical translate is -Region.Top when not Vertical flip, while is -Region.Bottom when Vertical flip;
        /// horizontal scale is 1 / region width, negated when Horizontal flip;
        /// vertical scale is 1 / region height, negated when Vertical flip.
        /// </summary>
        protected virtual Matrix BuildConvertMatrix()
        {
            var matrix = new Matrix();

            // Translation is applied before scaling, so the flipped edge maps to 0. Example:
            // Region x from 10 to 110 with a horizontal flip gives translate -110 and scale -0.01,
            // so logical 110 maps to 0 and 10 maps to 1.
            double xTranslate = -(IsFlipHorizontal ? Region.Right : Region.Left);
            double yTranslate = -(IsFlipVertical ? Region.Bottom : Region.Top);

            // Division by a zero-width or zero-height region yields infinity rather than an
            // exception.
            double xScale = (IsFlipHorizontal ? -1 : 1) / (Region.Right - Region.Left);
            double yScale = (IsFlipVertical ? -1 : 1) / (Region.Bottom - Region.Top);

            matrix.Translate(xTranslate, yTranslate);
            matrix.Scale(xScale, yScale);

            return matrix;
        }

        /// <summary>
        /// Called when new physical coordinate connected.
        /// </summary>
        private void OnPhysicalCoordinateChanged()
        {
            var handler = PhysicalCoordinateChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        #endregion Virtual methods

        #region Serialization
        /// <summary>
        /// Serializes the coordinate values.
        /// </summary>
        public string SerializeCoordinateValues()
        {
            var setting = new XmlWriterSettings()
            {
                Indent = true,
                Encoding = System.Text.Encoding.Unicode
            };

            var sb = new System.Text.StringBuilder();
            using (var xmlWriter = XmlWriter.Create(sb, setting))
            {
                xmlWriter.WriteStartElement("ViewPort");
                // The assembly-qualified type names are written out, but deserialization only logs
                // a mismatch; it does not reject one.
                xmlWriter.WriteAttributeString("Type", this.GetType().AssemblyQualifiedName);
                xmlWriter.WriteAttributeString("Version", CurrentVersion.ToString());
                // Units are stored as integers in invariant culture so they read back the same
                // under any locale.
                xmlWriter.WriteAttributeString("XUnit", ((int)XUnit).ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteAttributeString("YUnit", ((int)YUnit).ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteAttributeString("IsFlipHorizontal", IsFlipHorizontal.ToString());
                xmlWriter.WriteAttributeString("IsFlipVertical", IsFlipVertical.ToString());

                // region
                xmlWriter.WriteStartElement("Region");
                xmlWriter.WriteAttributeString("TopLeft", Region.TopLeft.ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteAttributeString("BottomRight", Region.BottomRight.ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteEndElement();

                // Physicals
                if (Physical != null)
                {
                    xmlWriter.WriteStartElement("Physical");
                    xmlWriter.WriteAttributeString("Type", Physical.GetType().AssemblyQualifiedName);
                    Physical.Serialize(xmlWriter);
                    xmlWriter.WriteEndElement();
                }

                xmlWriter.WriteEndElement();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Deserializes the coordinate values.
        /// </summary>
        /// <param name="xmlContent">Serialized string.</param>
        public void DeserializeCoordinateValues(string xmlContent)
        {
            using (var sr = new StringReader(xmlContent))
            using (var xmlReader = XmlReader.Create(sr))
            {
                // Only the exact CurrentVersion is accepted; any other or missing Version
                // attribute throws NotSupportedException.
                xmlReader.ReadToDescendant("ViewPort");
                Version version;
                if(Version.TryParse(xmlReader.GetAttribute("Version"), out version) && version == CurrentVersion)
                {
                    var typeName = xmlReader.GetAttribute("Type");
                    var curTypeName = this.GetType().AssemblyQualifiedName;
                    if (typeName != curTypeName)
                        Logger.WriteLineError(string.Format("Serialized view port type ({0}) not match with current instance type ({1}).", typeName, curTypeName));
                    
                    // Setting these properties under the lock means the matrices are not rebuilt
                    // after every single property change.
                    using (LockOnUpdating())
                    {
                        // reset properties
                        XUnit = (Unit)Int32.Parse(xmlReader.GetAttribute("XUnit"), CultureInfo.InvariantCulture);
                        YUnit = (Unit)Int32.Parse(xmlReader.GetAttribute("YUnit"), CultureInfo.InvariantCulture);
                        IsFlipHorizontal = Boolean.Parse(xmlReader.GetAttribute("IsFlipHorizontal"));
                        IsFlipVertical = Boolean.Parse(xmlReader.GetAttribute("IsFlipVertical"));

                        // region
                        xmlReader.ReadToDescendant("Region");
                        var region0 = Point.Parse(xmlReader.GetAttribute("TopLeft"));
                        var region1 = Point.Parse(xmlReader.GetAttribute("BottomRight"));
                        Region = new RectRegion(region0, region1);

                        // physical
                        bool isFind = xmlReader.ReadToNextSibling("Physical");
                        if (isFind)
                        {
                            var strType = xmlReader.GetAttribute("Type");
                            // The type comes from the serialized content, and it must have a
                            // public parameterless constructor. The setter moves the Updated
                            // subscription to the new instance.
                            Physical = (T)Activator.CreateInstance(Type.GetType(strType));
                            Physical.Deserialize(xmlReader, this);

                            // Called directly so the matrices reflect the loaded values even
                            // though updates are locked. Readiness is reported without any native
                            // download.
                            OnUpdated();
                            PhysicalCoordinateReady = true;
                        }
                    }
                }
                else
                    throw new NotSupportedException("Not supported version of view port.");
            }
        }
        #endregion Serialization

        /// <summary>Current version of view port settings.</summary>
        private static readonly Version CurrentVersion = new Version(1, 0);

        /// <summary>Available physical coordinates of the view port.</summary>
        protected readonly System.Collections.Generic.List<T> _availablePhysicals = new System.Collections.Generic.List<T>(); 

        /// <summary>Physical coordinate of view port.</summary>
        protected T _physical;

        /// <summary>Image boundary used to check whether image exceed probe limitations.</summary>
        private IImageBoundary _imageBoundary;

        /// <summary>Is display mirrored left-right.</summary>
        private bool _isLeftRight;

        /// <summary>Is display mirrored up-down.</summary>
        private bool _isUpDown;

        /// <summary>display area.</summary>
        private RectRegion _region;

        /// <summary>adherent visual area.</summary>
        private readonly TV _visualArea;

        /// <summary>x-unit</summary>
        private Unit _xUnit;

        /// <summary>y-unit</summary>
        private Unit _yUnit;

        /// <summary>Matrix used to convert from normalization to logical coordinate system.</summary>
        private Matrix _normalizationToLogicalConvert;
        /// <summary>Matrix used to convert from logical to normalization coordinate system.</summary>
        private Matrix _logicalToNormalizationConvert;

        protected ViewPort(TV visualArea, Unit xUnit, Unit yUnit)
        {
            if (visualArea == null)
                throw new ArgumentNullException("visualArea");

            // The retry countdown starts full; Download decrements it only on exceptions.
            _retryOnDownloadFailed = RetryCountOnFailed;

            _visualArea = visualArea;
            _xUnit = xUnit;
            _yUnit = yUnit;
            Normalization = new NormalizationCoordinate();
        }
    }
}
