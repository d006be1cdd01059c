using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>Body pattern likes finger prints/footprints/hip position ect. can be stamped onto images</summary>
    public class BodyPattern : IAdornerEntry, ISerializableAdorner
    {
        /// <summary>Invalid location point without customized.</summary>
        public static readonly Point InvalidLocation = new Point(-100000, -100000);

        /// <summary>Body mark version.</summary>
        public static readonly int BodyMarkVersion = 1;

        /// <summary>Type name of body pattern.</summary>
        public static readonly string TypeName = "BodyPattern";

        /// <summary>
        /// _markAngle is kept in (0, 360] after a single wrap step; see MarkAngle.
        /// </summary>
        private double _markAngle;
        private double _markX;
        private double _markY;
        private Point _customizedLocation;

        /// <summary>Triggered when mark angle changed</summary>
        public event EventHandler MarkAngleChanged;

        /// <summary>Triggered when mark X position changed.</summary>
        public event EventHandler MarkXChanged;

        /// <summary>Triggered when mark Y position changed.</summary>
        public event EventHandler MarkYChanged;

        /// <summary>
        /// Triggered when customized location chagned.
        /// </summary>
        public event EventHandler CustomizedLocationChanged;

        /// <summary>Gets/sets customized location.</summary>
        public Point CustomizedLocation
        {
            get { return _customizedLocation; }
            set
            {
                if (_customizedLocation != value)
                {
                    _customizedLocation = value;
                    OnCustomizedLocationChanged();
                }
            }
        }

        /// <summary>Gets/sets whether body mark try replay.</summary>
        public bool IsReplayed { get; set; }

        /// <summary>Gets the category of body mark.</summary>
        public string Category { get; private set; }

        /// <summary>Gets the image path</summary>
        public string ImagePath { get; private set; }

        /// <summary>Gets or sets the rotation angle to mode clockwise or anti-clockwise</summary>
        public double MarkAngle
        {
            get { return _markAngle; }
            set
            {
                // Any non-zero difference counts as a change, so assigning the same angle raises
                // no event.
                if (Math.Abs(_markAngle - value) > 0)    // check if is changed
                {
                    _markAngle = value;

                    // Only one 360 step is applied. Example: 200 + 180 = 380 becomes 20, but 800
                    // becomes 440. Exactly 360 stays 360, and -30 becomes 330.
                    if (_markAngle > 360)
                    {
                        _markAngle -= 360;
                    }
                    else if (_markAngle < 0) // for anti-clockwise
                    {
                        _markAngle += 360;
                    }

                    OnMarkAngleChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>Gets/sets the X position of mark in normalization coordinate system, [-0.45, 0.45]</summary>
        public double MarkX
        {
            get { return _markX; }
            set
            {
                // Out-of-range values are clamped silently, and the event is raised even when the
                // value does not change.
                _markX = VerifyMarkPosition(value);
                OnMarkXChanged(EventArgs.Empty);
            }
        }

        /// <summary>Gets/sets the Y position of mark in normalization coordinate system, [-0.45, 0.45]</summary>
        public double MarkY
        {
            get { return _markY; }
            set
            {
                _markY = VerifyMarkPosition(value);
                OnMarkYChanged(EventArgs.Empty);
            }
        }

        /// <summary>Gets/sets the name</summary>
        public string Name { get; set; }

        /// <summary>Gets/sets the version.</summary>
        public int Version { get; set; }

        /// <summary>Gets the name of specific serialization class.</summary>
        string ISerializableAdorner.TypeName
        {
            get { return TypeName; }
        }


        /// <summary>
        /// Initializes body mark with image path and name and category.
        /// </summary>
        /// <param name="imagePath">Image path.</param>
        /// <param name="name">Name.</param>
        /// <param name="category">Category.</param>
        public BodyPattern(string imagePath, string name, string category = "")
        {
            // InvalidLocation marks "no custom location". GetAdornerProperties leaves the location
            // out while it holds this value.
            _customizedLocation = InvalidLocation;
            ImagePath = imagePath;
            Name = name;
            Category = category;
            Version = BodyMarkVersion;

            // Version 1 marks start rotated by 180, so a new mark has MarkAngle 180.
            if (Version == 1)
                MarkAngle += 180;
        }

        /// <summary>
        /// Used by Clone, where the version-1 rotation is not applied again; the copied MarkAngle
        /// already includes it.
        /// </summary>
        private BodyPattern()
        {
            _customizedLocation = InvalidLocation;
        }

        /// <summary>
        /// Called when customized location chagned.
        /// </summary>
        protected virtual void OnCustomizedLocationChanged()
        {
            var handler = CustomizedLocationChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="E:MarkAngleChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        public void OnMarkAngleChanged(EventArgs e)
        {
            var handler = MarkAngleChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Raises the <see cref="E:MarkXChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        public void OnMarkXChanged(EventArgs e)
        {
            var handler = MarkXChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Raises the <see cref="E:MarkYChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        public void OnMarkYChanged(EventArgs e)
        {
            var handler = MarkYChanged;
            if (handler != null)
                handler(this, e);
        }

        private double VerifyMarkPosition(double value)
        {
            if (value > 0.45)
                value = 0.45;
            else if (value < -0.45)
                value = -0.45;

            return value;
        }

        /// <summary>Clones a body pattern.</summary>
        /// <returns>Body pattern cloned.</returns>
        public BodyPattern Clone()
        {
            // The backing field is set directly so cloning does not raise
            // CustomizedLocationChanged. IsReplayed is always reset to false on the copy.
            return new BodyPattern
            {
                _customizedLocation = CustomizedLocation,
                Name = Name,
                ImagePath = ImagePath,
                MarkX = MarkX,
                MarkY = MarkY, 
                MarkAngle = MarkAngle,
                Category = Category,
                IsReplayed = false,
                Version = Version
            };
        }

        /// <summary>
        /// Gets all serializable adorner properties.
        /// </summary>
        /// <returns>All serializable adorner properties.</returns>
        public IList<AdornerProperty> GetAdornerProperties()
        {
            var list = new List<AdornerProperty>
            {
                new AdornerProperty("Category", Category, PropertyToString),
                new AdornerProperty("ImagePath", ImagePath, PropertyToString),
                new AdornerProperty("MarkAngle", MarkAngle, PropertyToString),
                new AdornerProperty("MarkX", MarkX, PropertyToString),
                new AdornerProperty("MarkY", MarkY, PropertyToString),
                new AdornerProperty("Name", Name, PropertyToString),
                new AdornerProperty("Version", Version, PropertyToString)
            };

            // Omitting the location when it is unset keeps InvalidLocation from being written out
            // and read back as a real position.
            if (CustomizedLocation != InvalidLocation)
                list.Add(new AdornerProperty("CustomizedLocation", CustomizedLocation, PropertyToString));

            return list;
        }

        /// <summary>
        /// Called to set adorner properties.
        /// </summary>
        /// <param name="adornerProperties">Adorner properties.</param>
        public void SetAdornerProperties(IList<AdornerProperty> adornerProperties)
        {
            foreach (var property in adornerProperties)
            {
                switch (property.Name)
                {
                    case "Category":
                        Category = property.Value.ToString();
                        break;
                    case "ImagePath":
                        ImagePath = property.Value.ToString();
                        break;
                    case "MarkAngle":
                        // Setting MarkAngle runs the wrap step again, and MarkX and MarkY are
                        // clamped. Unknown names are ignored, so older or newer property lists
                        // still load.
                        MarkAngle = Convert.ToDouble(property.Value);
                        break;
                    case "MarkX":
                        MarkX = Convert.ToDouble(property.Value);
                        break;
                    case "MarkY":
                        MarkY = Convert.ToDouble(property.Value);
                        break;
                    case "Name":
                        Name = property.Value.ToString();
                        break;
                    case "CustomizedLocation":
                        CustomizedLocation = (Point)property.Value;
                        break;
                    case "Version":
                        Version = Convert.ToInt32(property.Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Property to string convert.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <param name="propertyValue">Property value.</param>
        /// <returns>String.</returns>
        public static string PropertyToString(string propertyName, object propertyValue)
        {
            switch (propertyName)
            {
                case "Category":
                    return propertyValue.ToString();
                case "ImagePath":
                    return propertyValue.ToString();
                case "MarkAngle":
                    // Numbers are written in the invariant culture, like the location, so values
                    // read back on a machine with another decimal separator match.
                    return Convert.ToString((double)propertyValue, CultureInfo.InvariantCulture);
                case "MarkX":
                    return Convert.ToString((double)propertyValue, CultureInfo.InvariantCulture);
                case "MarkY":
                    return Convert.ToString((double)propertyValue, CultureInfo.InvariantCulture);
                case "Name":
                    return propertyValue.ToString();
                case "CustomizedLocation":
                    // Written in invariant culture to match Point.Parse in StringToProperty.
                    return Convert.ToString((Point) propertyValue, CultureInfo.InvariantCulture);
                case "Version":
                    return Convert.ToString((int)propertyValue);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// String to property convert.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <param name="propertyValue">Property value.</param>
        /// <returns>Property</returns>
        public static object StringToProperty(string propertyName, string propertyValue)
        {
            switch (propertyName)
            {
                case "Category":
                    return propertyValue;
                case "ImagePath":
                    return propertyValue;
                case "MarkAngle":
                    return Convert.ToDouble(propertyValue, CultureInfo.InvariantCulture);
                case "MarkX":
                    return Convert.ToDouble(propertyValue, CultureInfo.InvariantCulture);
                case "MarkY":
                    return Convert.ToDouble(propertyValue, CultureInfo.InvariantCulture);
                case "Name":
                    return propertyValue;
                case "CustomizedLocation":
                    return Point.Parse(propertyValue);
                case "Version":
                    return Convert.ToInt32(propertyValue);
                default:
                    return null;
            }
        }
    }
}
