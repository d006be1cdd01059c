/*
 * Body-mark adorner: an image placed at a clamped X/Y offset, rotated by a wrapped angle, and
 * aligned to a corner or pinned at a customized location. Every setter raises its own change
 * event, so changes from code, cloning, flipping or restoring all reach listeners. Persistence
 * goes through named AdornerProperty entries. GetAdornerProperties captures typed values,
 * PropertyToString and StringToProperty convert them to and from invariant-culture text, and
 * SetAdornerProperties writes them back through the setters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Models.Base.Visuals
{
    public class BodyPattern : IAdornerEntry, IAdorner, ISerializableAdorner
    {
        public event EventHandler MarkAngleChanged;
        public event EventHandler MarkXChanged;
        public event EventHandler MarkYChanged;
        public event EventHandler AlignmentChanged;

        /// <summary>
        /// Sentinel meaning no customized location; it is left out of saved properties.
        /// </summary>
        public static readonly DPoint InvalidLocation = new DPoint(-100000, -100000);

        public event EventHandler CustomizedLocationChanged;

        /// <summary>
        /// Setting an equal value raises no CustomizedLocationChanged.
        /// </summary>
        public DPoint CustomizedLocation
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

        public bool IsReplayed { get; set; }

        public string Category { get; private set; }

        public string ImagePath { get; private set; }

        public double MarkAngle
        {
            get { return _markAngle; }
            set
            {
                // An unchanged value raises no event; the comparison uses the incoming value
                // before wrapping.
                if (Math.Abs(_markAngle - value) > 0)
                {
                    _markAngle = value;

                    // Wraps once: 370 becomes 10 and -30 becomes 330, while exactly 0 or 360 is
                    // kept as given.
                    if (_markAngle > 360)
                    {
                        _markAngle -= 360;
                    }
                    else if (_markAngle < 0)
                    {
                        _markAngle += 360;
                    }
                    OnMarkAngleChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Unlike MarkAngle, the X and Y setters raise their event on every assignment, even when
        /// the clamped value is unchanged.
        /// </summary>
        public double MarkX
        {
            get { return _markX; }
            set
            {
                _markX = VerifyMarkPosition(value);
                OnMarkXChanged(EventArgs.Empty);
            }
        }

        public double MarkY
        {
            get { return _markY; }
            set
            {
                _markY = VerifyMarkPosition(value);
                OnMarkYChanged(EventArgs.Empty);
            }
        }
        
        public AlignmentEnum Alignment
        {
            get { return _alignment; }
            set
            {
                if (_alignment != value)
                {
                    _alignment = value;
                    OnAlignmentChanged(EventArgs.Empty);
                }
            }
        }

        public string Name { get; set; }

        public int Version { get; set; }

        /// <summary>
        /// Explicit implementation returning the static TypeName, so every instance reports
        /// "BodyPattern".
        /// </summary>
        string ISerializableAdorner.TypeName => TypeName;

        public SymmetricalType SupportSymmetricalType { get; private set; }

        public bool IsUserDefined { get; private set; }

        private double _markAngle;
        private double _markX;
        private double _markY;
        /// <summary>
        /// New instances start top-left aligned.
        /// </summary>
        private AlignmentEnum _alignment = AlignmentEnum.TopLeft;
        private DPoint _customizedLocation;

        /// <summary>
        /// Current body-mark version, stamped onto new patterns and saved as the Version property.
        /// </summary>
        public static readonly int BodyMarkVersion = 1;
        public static readonly string TypeName = "BodyPattern";

        public BodyPattern(string imagePath, string name, string category = "", bool userDefined = false, SymmetricalType supportSymmetricalType = SymmetricalType.None)
        {
            _customizedLocation = InvalidLocation;
            ImagePath = imagePath;
            Name = name;
            Category = category;
            Version = BodyMarkVersion;
            IsUserDefined = userDefined;
            SupportSymmetricalType = supportSymmetricalType;

            // Version was just set to BodyMarkVersion, which is 1, so this always runs here and
            // turns the angle from 0 to 180.
            if (Version == 1)
            {
                MarkAngle += 180;
            }
        }

        /// <summary>
        /// Used by Clone; it skips the 180-degree starting angle because Clone copies the angle
        /// itself.
        /// </summary>
        private BodyPattern()
        {
            _customizedLocation = InvalidLocation;
        }

        protected virtual void OnCustomizedLocationChanged()
        {
            CustomizedLocationChanged?.Invoke(this, EventArgs.Empty);
        }

        public void OnMarkAngleChanged(EventArgs e)
        {
            MarkAngleChanged?.Invoke(this, e);
        }

        public void OnMarkXChanged(EventArgs e)
        {
            MarkXChanged?.Invoke(this, e);
        }

        public void OnMarkYChanged(EventArgs e)
        {
            MarkYChanged?.Invoke(this, e);
        }

        private void OnAlignmentChanged(EventArgs e)
        {
            AlignmentChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Clamps an offset to [-0.45, 0.45]: 0.6 becomes 0.45, -1 becomes -0.45, and 0.2 is
        /// unchanged.
        /// </summary>
        private double VerifyMarkPosition(double value)
        {
            if (value > 0.45)
            {
                value = 0.45;
            }
            else if (value < -0.45)
            {
                value = -0.45;
            }
            return value;
        }

        /// <summary>
        /// The customized location is copied through the field, so no event fires for it; the other
        /// values go through their setters. The copy never has IsReplayed set and starts with no
        /// event subscribers.
        /// </summary>
        public BodyPattern Clone()
        {
            return new BodyPattern
            {
                _customizedLocation = CustomizedLocation,
                Name = Name,
                ImagePath = ImagePath,
                IsUserDefined = IsUserDefined,
                SupportSymmetricalType = SupportSymmetricalType,
                MarkX = MarkX,
                MarkY = MarkY,
                MarkAngle = MarkAngle,
                Category = Category,
                Alignment = Alignment,
                IsReplayed = false,
                Version = Version
            };
        }

        /// <summary>
        /// IsReplayed, IsUserDefined and SupportSymmetricalType are not included, so
        /// SetAdornerProperties never restores them.
        /// </summary>
        public IList<AdornerProperty> GetAdornerProperties()
        {
            var ret = new List<AdornerProperty>
            {
                new AdornerProperty("Category", Category, PropertyToString),
                new AdornerProperty("ImagePath", ImagePath, PropertyToString),
                new AdornerProperty("MarkAngle", MarkAngle, PropertyToString),
                new AdornerProperty("MarkX", MarkX, PropertyToString),
                new AdornerProperty("MarkY", MarkY, PropertyToString),
                new AdornerProperty("Alignment", Alignment, PropertyToString),
                new AdornerProperty("Name", Name, PropertyToString),
                new AdornerProperty("Version",Version,PropertyToString),
            };

            if (CustomizedLocation != InvalidLocation)
            {
                ret.Add(new AdornerProperty("CustomizedLocation", CustomizedLocation, PropertyToString));
            }

            return ret;
        }

        /// <summary>
        /// Values must already be typed, as StringToProperty returns them, and unknown names are
        /// ignored. Each value passes through its setter, so clamping, wrapping and change events
        /// all apply.
        /// </summary>
        public void SetAdornerProperties(IList<AdornerProperty> adornerProperties)
        {
            foreach (var adornerProperty in adornerProperties)
            {
                switch (adornerProperty.Name)
                {
                    case "Category":
                        Category = adornerProperty.Value.ToString();
                        break;
                    case "ImagePath":
                        ImagePath = adornerProperty.Value.ToString();
                        break;
                    case "MarkAngle":
                        MarkAngle = Convert.ToDouble(adornerProperty.Value);
                        break;
                    case "MarkX":
                        MarkX = Convert.ToDouble(adornerProperty.Value);
                        break;
                    case "MarkY":
                        MarkY = Convert.ToDouble(adornerProperty.Value);
                        break;
                    case "Name":
                        Name = adornerProperty.Value.ToString();
                        break;
                    case "Alignment":
                        // A direct cast, so this needs an AlignmentEnum value, not its integer
                        // text.
                        Alignment = (AlignmentEnum)adornerProperty.Value;
                        break;
                    case "CustomizedLocation":
                        CustomizedLocation = (DPoint)adornerProperty.Value;
                        break;
                    case "Version":
                        Version = Convert.ToInt32(adornerProperty.Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Numbers use the invariant culture, so saved text such as "0.25" reads back the same
        /// under any locale. Alignment is saved as its integer value, and unknown names give an
        /// empty string.
        /// </summary>
        public static string PropertyToString(string propertyName, object propertyValue)
        {
            switch (propertyName)
            {
                case "Category":
                    return propertyValue.ToString();
                case "ImagePath":
                    return propertyValue.ToString();
                    
                case "MarkAngle":
                    return Convert.ToString((double) propertyValue, CultureInfo.InvariantCulture);
                case "MarkX":
                    return Convert.ToString((double) propertyValue, CultureInfo.InvariantCulture);
                case "MarkY":
                    return Convert.ToString((double) propertyValue, CultureInfo.InvariantCulture);
                case "Name":
                    return propertyValue.ToString();
                case "Alignment":
                    return Convert.ToString((int)propertyValue);
                case "CustomizedLocation":
                    return ((DPoint)propertyValue).ToString();
                case "Version":
                    return Convert.ToString((int) propertyValue);
                default:
                    return string.Empty;
            }
        }
        

        /// <summary>
        /// Inverse of PropertyToString, returning null for unknown names; malformed numeric text
        /// makes Convert throw FormatException.
        /// </summary>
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
                case "Alignment":
                    return  (AlignmentEnum) Convert.ToInt32(propertyValue);
                case "CustomizedLocation":
                    return DPoint.Parse( propertyValue);
                case "Version":
                    return Convert.ToInt32(propertyValue);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only Horizontal and Vertical change anything, and SupportSymmetricalType is not
        /// consulted.
        /// </summary>
        public void FlipMark(SymmetricalType flipType)
        {
            if (flipType == SymmetricalType.Horizontal)
            {
                // Mirrors across the vertical axis: angle 30 with X 0.2 becomes 150 with X -0.2.
                // Angle 270 gives -90, which the setter wraps back to 270.
                MarkAngle = 180 - MarkAngle;

                MarkX = -MarkX;
            }
            else if (flipType == SymmetricalType.Vertical)
            {
                // Mirrors across the horizontal axis: angle 30 becomes 330 and Y is negated.
                MarkAngle = 360 - MarkAngle;

                MarkY = -MarkY;
            }
        }
    }
}
