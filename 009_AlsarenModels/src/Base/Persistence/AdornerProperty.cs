/*
 * Holds one named adorner value and renders it as text, using the supplied name-and-value
 * formatter when one was given and otherwise the value's own ToString, which then needs a non-null
 * value.
 */
using System;

namespace Alsaren.Models.Base.Persistence {
    public class AdornerProperty {
        private readonly Func<string, object, string> _propertyToString;

        public string Name { get; private set; }
        public object Value { get; protected set; }

        public AdornerProperty(string name, object value, Func<string, object, string> propertyToString) {
            this.Name = name;
            this._propertyToString = propertyToString;
            this.Value = value;
        }

        public override string ToString() {
            if (this._propertyToString != null)
            {
                return this._propertyToString(this.Name, this.Value);
            }
            else
                return this.Value.ToString();
        }
    }
}
