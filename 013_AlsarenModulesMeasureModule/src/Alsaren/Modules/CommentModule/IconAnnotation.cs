/*
 * Models an annotation drawn as an arrow, together with a separate numeric Orientation, and saves
 * and restores it through name-keyed properties. Setting ArrowOrientation rebuilds the drawing
 * Geometry, while changing Orientation raises the annotation-changed event. For saving,
 * GetAdornerProperties pairs TopLeft, Orientation and ArrowOrientation with PropertyToString,
 * which encodes each one as JSON. For loading, StringToProperty decodes the JSON text back into
 * typed values, and SetAdornerProperties then assigns them by name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.CommentModule
{
    public class IconAnnotation : Annotation, ISerializableAdorner
    {
        #region Fields
        public static readonly string TypeName = "IconAnnotation"; 
        private ArrowOrientation _arrowOrientation;
        private double _orientation;

        /// <summary>
        /// Returns the shared static name, so every instance reports the same type key to the
        /// persistence layer.
        /// </summary>
        string ISerializableAdorner.TypeName
        {
            get { return IconAnnotation.TypeName; }
        }
        #endregion

        #region Constructors


        /// <summary>
        /// Initialize a instance of the <see cref="IconAnnotation"/> based on the specified arrow orientation.
        /// </summary>
        /// <param name="arrowOrientation">
        ///     The orientation of the arrow.
        /// </param>
        public IconAnnotation(ArrowOrientation arrowOrientation)
        {
            // Goes through the private setter so that Geometry is already built when construction
            // finishes.
            this.ArrowOrientation = arrowOrientation;
        }

        /// <summary>
        /// For persistence purpose
        /// </summary>
        private IconAnnotation() { }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the geometry for drawing the arrow adorner.
        /// </summary>
        /// <remarks>
        /// It's VERY important to not make a change notification on this property since it's a high-frequency accessed property.
        /// </remarks>
        public Geometry Geometry { get; private set; }

        /// <summary>
        /// Gets the orientation of the arrow.
        /// </summary>
        public ArrowOrientation ArrowOrientation
        {
            get { return _arrowOrientation; }
            private set
            {
                _arrowOrientation = value;
                // Every assignment builds a new Arrow and replaces Geometry, even if the value has
                // not changed; this setter raises no change event.
                Geometry = new Arrow(_arrowOrientation).Geometry;
            }
        }

        public Uri Uri { get; private set; }

        public double Orientation
        {
            get { return _orientation; }
            set
            {
                // Assigning the current value again does nothing, so it raises no redundant change
                // notification.
                if (_orientation != value)
                {
                    _orientation = value;
                    RaiseAnnotationChangedEvent();
                }
            }
        }

        #endregion

        #region ISerializableAdorner
        /// <summary>
        /// Gets the serializable properties of the IconAnnotation.
        /// </summary>
        public IList<AdornerProperty> GetAdornerProperties()
        {
            // ArrowOrientation is stored as an int, which is why StringToProperty decodes it as
            // int and SetAdornerProperties converts it back with Enum.ToObject.
            var adornerProperties = new List<AdornerProperty> { 
                new AdornerProperty("TopLeft", TopLeft, PropertyToString),
                new AdornerProperty("Orientation", Orientation, PropertyToString),
                new AdornerProperty("ArrowOrientation", (int)ArrowOrientation, PropertyToString)
            };
            return adornerProperties;
        }

        /// <summary>
        /// Sets the serializable properties of the IconAnnotation.
        /// </summary>
        /// <param name="adornerProperties"></param>
        public void SetAdornerProperties(IList<AdornerProperty> adornerProperties)
        {
            // Properties are applied in list order, so a later entry with the same name overwrites
            // an earlier one; unknown names are skipped.
            foreach (var p in adornerProperties)
            {
                switch (p.Name)
                {
                    case "TopLeft":
                        // The value must already be a Point, as StringToProperty returns for
                        // "TopLeft".
                        TopLeft = (Point)p.Value;
                        break;
                    case "Uri":
                        var current = (Uri)p.Value;
                        var baseUri = IconRepository.GetIconImage(IconEnum.AnnoteIcon);
                        // A "Uri" entry, which GetAdornerProperties never writes, is turned into
                        // an arrow orientation: it gives Top only when its absolute URI equals the
                        // repository's annotate icon value, and BottomRight otherwise.
                        if (current.AbsoluteUri != baseUri)
                            ArrowOrientation = ArrowOrientation.BottomRight;
                        else
                        {
                            ArrowOrientation = ArrowOrientation.Top;
                        }
                        break;
                    case "Orientation":
                        Orientation = (double) p.Value;
                        break;
                    case "ArrowOrientation":
                        // Enum.ToObject converts any int, including one with no named
                        // ArrowOrientation member.
                        ArrowOrientation = (ArrowOrientation) Enum.ToObject(typeof (ArrowOrientation), (int) p.Value);
                        break;
                    default:
                        break;
                }
            }

        }

        /// <summary>
        /// Each of the four known names is encoded with the same JSON call; any other name yields
        /// an empty string.
        /// </summary>
        public static string PropertyToString(string propertyName, object propertyValue)
        {
            switch (propertyName)
            {
                case "TopLeft":
                    return SerializeHelper.JsonSerialize(propertyValue);
                case "Uri":
                    return SerializeHelper.JsonSerialize(propertyValue);
                case "Orientation":
                    return SerializeHelper.JsonSerialize(propertyValue);
                case "ArrowOrientation":
                    return SerializeHelper.JsonSerialize(propertyValue);
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// This reverses PropertyToString, choosing the target type by property name; unknown names
        /// return null.
        /// </summary>
        public static object StringToProperty(string propertyName, string propertyValue)
        {
            switch (propertyName)
            {
                case "TopLeft":
                    return SerializeHelper.JsonDeSerialize(typeof(Point), propertyValue);
                case "Uri":
                   return SerializeHelper.JsonDeSerialize(typeof(Uri), propertyValue);
                case "Orientation":
                    return SerializeHelper.JsonDeSerialize(typeof(double), propertyValue);
                case "ArrowOrientation":
                    return SerializeHelper.JsonDeSerialize(typeof(int), propertyValue);
                default:
                    return null;
            }
        }
        #endregion
    }
}
