/*
 * Holds an adorner that places an image at a start point, carries a path and a name, and turns
 * those values to and from strings for persistence. GetAdornerProperties hands out ImagePath, Name
 * and StartPoint with PropertyToString as their converter. StringToProperty turns the stored
 * strings back into values, which SetAdornerProperties then assigns by name. Changes to Image and
 * StartPoint raise ImageChanged and StartPointChanged. Image, Guid and IsReplayed are not among
 * the persisted properties.
 */
using System;
using System.Collections.Generic;
using Alsaren.DataTypes;
using Alsaren.Models.Base.Persistence;
namespace Alsaren.Models.Base.Visuals
{
    public class PerfusionImage : IAdornerEntry, IAdorner, ISerializableAdorner
    {
        #region Events and Fields
        public static readonly string TypeName = "PerfusionImage";
        private IImageSource _image;
        private DPoint _startPoint;
        string ISerializableAdorner.TypeName
        {
            get { return TypeName; }
        }
        public event EventHandler StartPointChanged;
        public event EventHandler ImageChanged;
        #endregion
        #region Properties
        public bool IsReplayed { get; set; }
        public string ImagePath { get; private set; }
        public IImageSource Image
        {
            get { return _image; }
            set
            {
                // Change is detected by reference, so assigning the same source object again
                // raises no event.
                if (!ReferenceEquals(_image, value))
                {
                    _image = value;
                    OnImageChanged(EventArgs.Empty);
                }
            }
        }

        public DPoint StartPoint
        {
            get { return _startPoint; }
            set
            {
                if (_startPoint != value)
                {
                    _startPoint = value;
                    OnStartPointChanged(EventArgs.Empty);
                }
            }
        }
        #endregion
        /// <summary>
        /// Used when restoring from a path; Image stays null and StartPoint stays default until
        /// they are set.
        /// </summary>
        public PerfusionImage(string imagePath, string name)
        {
            ImagePath = imagePath;
            Name = name;
        }


        /// <summary>
        /// Image and StartPoint go through their setters, but no handler can be attached yet, so
        /// their events reach no one here; ImagePath and Name stay null.
        /// </summary>
        public PerfusionImage(IImageSource image, DPoint startPoint, Guid guid)
        {
            Image = image;
            StartPoint = startPoint;
            Guid = guid;
        }
        public string Name { get; set; }
        public Guid Guid { get; set; }
        private void OnImageChanged(EventArgs e)
        {
            var handler = ImageChanged;
            if (handler != null) handler(this, e);
        }
        private void OnStartPointChanged(EventArgs e)
        {
            var handler = StartPointChanged;
            if (handler != null) handler(this, e);
        }

        #region ISerializableAdorner 成员

        public IList<AdornerProperty> GetAdornerProperties()
        {
            return new List<AdornerProperty>
                {
                    new AdornerProperty("ImagePath", ImagePath, PropertyToString),
                    new AdornerProperty("Name", Name, PropertyToString),
                    new AdornerProperty("StartPoint", StartPoint, PropertyToString),
                };
        }

        /// <summary>
        /// Entries with any other name are skipped. The StartPoint value is unboxed, so it must
        /// already be a DPoint, as StringToProperty returns, and not the stored string.
        /// </summary>
        public void SetAdornerProperties(IList<AdornerProperty> adornerProperties)
        {
            foreach (AdornerProperty adornerProperty in adornerProperties)
            {
                switch (adornerProperty.Name)
                {
                    case "ImagePath":
                        ImagePath = adornerProperty.Value.ToString();
                        break;
                    case "Name":
                        Name = adornerProperty.Value.ToString();
                        break;
                    case "StartPoint":
                        StartPoint = (DPoint)adornerProperty.Value;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Serializer for the three persisted names; any other name yields an empty string.
        /// </summary>
        public static string PropertyToString(string propertyName, object propertyValue)
        {
            switch (propertyName)
            {
                case "ImagePath":
                    return propertyValue.ToString();
                case "Name":
                    return propertyValue.ToString();
                case "StartPoint":
                    return ((DPoint)propertyValue).ToString();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Inverse of PropertyToString: the two string properties pass through unchanged and
        /// StartPoint is parsed with DPoint.Parse; an unknown name yields null.
        /// </summary>
        public static object StringToProperty(string propertyName, string propertyValue)
        {
            switch (propertyName)
            {
                case "ImagePath":
                    return propertyValue;
                case "Name":
                    return propertyValue;
                case "StartPoint":
                    return DPoint.Parse(propertyValue);
                default:
                    return null;
            }
        }

        #endregion ISerializableAdorner 成员
    }

}
