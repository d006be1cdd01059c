/*
 * Compares values of T by one key taken from each through a selector, so two objects are equal,
 * and hash alike, exactly when their keys are equal.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Infrastructure.DataTypes
{
    public class PropertyDeterminedEqualityComparer<T,TKey> : IEqualityComparer<T>
    {
        private readonly Func<T, TKey> _primaryProperty;
        
        public PropertyDeterminedEqualityComparer(Func<T,TKey> propertySelector)
        {
            Validator.CheckArgumentNotNull(propertySelector, "propertySelector");
            _primaryProperty = propertySelector;
        }

        public bool Equals(T x, T y)
        {
            // Uses the key's own Equals, so the key selected from x must not be null.
            return _primaryProperty(x).Equals(_primaryProperty(y));
        }

        public int GetHashCode(T obj)
        {
            return _primaryProperty(obj).GetHashCode();
        }
    }
}
