/*
 * Models a text annotation whose Content raises the annotation-changed event only when the text
 * really changes. It saves and restores TopLeft and Content by name. GetAdornerProperties pairs
 * each value with PropertyToString, which encodes it as JSON. StringToProperty decodes the text
 * back to a Point or a string, and SetAdornerProperties assigns the result to the matching member.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.CommentModule
{
    public class TextAnnotation : Annotation, ISerializableAdorner
    {
        #region Properties
        public static readonly string TypeName = "TextAnnotation";

        private string _content;

        public string Content
        {
            get
            {
                return this._content;
            }
            set
            {
                // Uses string value equality, so assigning identical text raises no event.
                if (_content != value)
                {
                    this._content = value;
                    this.RaiseAnnotationChangedEvent();
                }
            }
        }
        #endregion

        #region Construct
        public TextAnnotation()
        {

        }
        #endregion

        #region ISerializableAdorner
        /// <summary>
        /// Implemented explicitly; it returns the shared static name, so every instance uses the
        /// same type key.
        /// </summary>
        string ISerializableAdorner.TypeName
        {
            get { return TypeName; }
        }
        /// <summary>
        /// Gets the serializable properties of the TextAnnotation.
        /// </summary>
        public IList<AdornerProperty> GetAdornerProperties()
        {
            // Properties are listed in a fixed order, TopLeft then Content; SetAdornerProperties
            // does not depend on this order.
            var properties = new List<AdornerProperty>() 
            { 
                new AdornerProperty("TopLeft", TopLeft, PropertyToString),
                new AdornerProperty("Content",Content, PropertyToString)
            };
            return properties;
        }

        /// <summary>
        /// Sets the serializable properties of the TextAnnotation.
        /// </summary>
        /// <param name="adornerProperties"></param>
        public void SetAdornerProperties(IList<AdornerProperty> adornerProperties)
        {
            foreach (var p in adornerProperties)
            {
                // Unknown names are ignored, and a repeated name keeps its last value.
                switch (p.Name)
                {
                    case "TopLeft":
                        // Expects a Point, as StringToProperty returns for "TopLeft".
                        TopLeft = (Point)p.Value;
                        break;
                    case "Content":
                        this.Content = p.Value.ToString();
                        break;
                    default:
                        break;
                }
            }
        }

        public static string PropertyToString(string propertyName, object propertyValue)
        {
            switch (propertyName)
            {
                case "TopLeft":
                    return SerializeHelper.JsonSerialize(propertyValue);
                case "Content":
                    // Content is JSON-encoded like TopLeft, so quotes and special characters
                    // survive the round trip.
                    return SerializeHelper.JsonSerialize(propertyValue);
                default:
                    return String.Empty;
            }
        }

        public static object StringToProperty(string propertyName, string propertyValue)
        {
            switch (propertyName)
            {
                case "TopLeft":
                    return SerializeHelper.JsonDeSerialize(typeof(Point), propertyValue);
                case "Content":
                    var value = SerializeHelper.JsonDeSerialize(typeof(string), propertyValue);
                    // A null decode result becomes an empty string, so Content gets an empty value
                    // rather than null.
                    if (value != null) return value;
                    return String.Empty;
                default:
                    return null;
            }
        }
        #endregion
    }
}
